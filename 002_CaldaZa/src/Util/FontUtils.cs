/*
 * Supplies WPF font lists for pickers. Every property builds a new list or sequence on each read,
 * so callers never share or change a cached collection.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;

namespace Util
{
    public class FontUtils
    {
        /// <summary>
        /// A system font whose FamilyNames getter throws is skipped, so only families whose names
        /// can be read are listed. The list comes back in system order; FormattedTextBox sorts it
        /// by Source.
        /// </summary>
        public static IEnumerable<FontFamily> Families
        {
            get
            {
                List<FontFamily> list = new List<FontFamily>();
                foreach (FontFamily font in Fonts.SystemFontFamilies)
                {
                    try
                    {
                        IDictionary<XmlLanguage, string> names = font.FamilyNames;
                    }
                    catch
                    {
                        continue;
                    }
                    list.Add(font);
                }

                return list;
            }
        }

        /// <summary>
        /// Ten weights in the listed order, which is not sorted by heaviness.
        /// </summary>
        public static IEnumerable<FontWeight> Weights
        {
            get
            {
                List<FontWeight> list = new List<FontWeight>()
                {
                    FontWeights.Black,
                    FontWeights.Bold,
                    FontWeights.ExtraBlack,
                    FontWeights.ExtraBold,
                    FontWeights.ExtraLight,
                    FontWeights.Light,
                    FontWeights.Medium,
                    FontWeights.Normal,
                    FontWeights.SemiBold,
                    FontWeights.Thin                    
                };

                return list;
            }
        }

        /// <summary>
        /// Two styles are yielded lazily, so each enumeration runs this getter again.
        /// </summary>
        public static IEnumerable<FontStyle> Styles
        {
            get
            {
                yield return FontStyles.Italic;
                yield return FontStyles.Normal;
            }
        }

        /// <summary>
        /// Nine stretches, visible only inside this assembly.
        /// </summary>
        internal static IEnumerable<FontStretch> Stretches
        {
            get
            {
                yield return FontStretches.Condensed;
                yield return FontStretches.Expanded;
                yield return FontStretches.ExtraCondensed;
                yield return FontStretches.ExtraExpanded;
                yield return FontStretches.Normal;
                yield return FontStretches.SemiCondensed;
                yield return FontStretches.SemiExpanded;
                yield return FontStretches.UltraCondensed;
                yield return FontStretches.UltraExpanded;
            }
        }

        /// <summary>
        /// The three standard PDF family names are created by name and not checked against
        /// installed fonts. FormattedTextBox maps each one to an installed look-alike and stores
        /// the name itself in the model.
        /// </summary>
        public static IEnumerable<FontFamily> PDF14Families
        {
            get
            {
                List<FontFamily> list = new List<FontFamily>();
                list.Add(new FontFamily("Helvetica"));
                list.Add(new FontFamily("Courier"));
                list.Add(new FontFamily("Times"));
                return list;
            }
        }

    }
}
