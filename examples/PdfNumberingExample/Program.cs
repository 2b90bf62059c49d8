using System;
using System.Windows;
using System.Windows.Media;
using RennoVo.BL;
using WatermarkCreator.Model;

namespace PdfNumberingExample
{
    /// <summary>
    /// Example caller: numbers the pages of a PDF.
    /// Usage: PdfNumberingExample IN.pdf OUT.pdf [FORMAT] [roman|roman-small] [START] [END]
    /// FORMAT may use {pagenumber}, {pagecount}, {lastpage}, {title}, {filename}, ... (default "Page {pagenumber} of {pagecount}");
    /// END 0 (the default) means the last page.
    /// </summary>
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: PdfNumberingExample IN.pdf OUT.pdf [FORMAT] [roman|roman-small] [START] [END]");
                return 1;
            }
            RallavexFormattedText text = new RallavexFormattedText
            {
                Text = args.Length > 2 ? args[2] : "Page {pagenumber} of {pagecount}",
                FontFamily = "Helvetica",
                FontSize = 10,
                ForegroundColor = Colors.Black
            };
            string roman = args.Length > 3 ? args[3] : string.Empty;
            int start = args.Length > 4 ? int.Parse(args[4]) : 1;
            int end = args.Length > 5 ? int.Parse(args[5]) : 0;
            PdfNumbering numbering = new PdfNumbering(text, HorizontalAlignment.Center, VerticalAlignment.Bottom, 20, 20,
                start, end, 0, 1, roman.StartsWith("roman"), roman == "roman-small");
            numbering.InsertNumbering(args[0], args[1], null);
            return 0;
        }
    }
}
