/*
 * Turns a page-selection string into a lazily produced sequence of page numbers. The string is
 * split on spaces, semicolons and commas, and each piece is matched on its own as a single number,
 * a closed range, or an open range whose missing end takes firstPage or lastPage; pieces that
 * don't match are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ImageToPDFLib.Misc
{
    /// <summary>
    /// http://stackoverflow.com/a/2637784
    /// </summary>
    public class RangeParser
    {
        public static IEnumerable<int> Parse(string s, int firstPage, int lastPage)
        {
            var parts = s.Split(new[] { ' ', ';', ',' });

            var expr = new Regex(@"^\s*((?<from>\d+)|(?<from>\d+)(?<sep>(-|\.\.))(?<to>\d+)|(?<sep>(-|\.\.))(?<to>\d+)|(?<from>\d+)(?<sep>(-|\.\.)))\s*$");

            foreach (var p in parts)
            {
                var m = expr.Match(p);
                if (!m.Success)
                {
                    continue;
                }

                var gfrom = m.Groups["from"];
                var gto = m.Groups["to"];
                var gsep = m.Groups["sep"];

                // Without a separator the piece is one page number, returned without checking it
                // against firstPage or lastPage.
                if (!gsep.Success)
                {
                    yield return int.Parse(gfrom.Value);
                    continue;
                }

                int from = firstPage;
                int to = lastPage;

                if (gfrom.Success)
                {
                    from = int.Parse(gfrom.Value);
                }

                if (gto.Success)
                {
                    to = int.Parse(gto.Value);
                }

                // For example, "-3" with firstPage 1 yields 1, 2, 3, while "5-2" yields nothing.
                for (var i = from; i <= to; i++)
                {
                    yield return i;
                }
            }
        }
    }
}
