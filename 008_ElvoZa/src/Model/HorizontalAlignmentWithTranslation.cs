/*
 * Pairs each WPF horizontal alignment with its localized label from the resource strings, so a
 * selection list can show translated names while code reads the alignment value.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace ElvoZa.Model
{
    public class HorizontalAlignmentWithTranslation
    {
        public HorizontalAlignmentWithTranslation(HorizontalAlignment pHorizontalAlignment, string pTranslation)
        {
            HorizontalAlignment = pHorizontalAlignment;
            Translation = pTranslation;
        }

        public HorizontalAlignment HorizontalAlignment { get; set; }
        public string Translation { get; set; }

        /// <summary>
        /// Builds a fresh collection with three entries on every call: Left, Center and Right, in
        /// that order. Stretch is not offered.
        /// </summary>
        public static ObservableCollection<HorizontalAlignmentWithTranslation> GetAllValues()
        {
            return new ObservableCollection<HorizontalAlignmentWithTranslation>()
            {
                new HorizontalAlignmentWithTranslation(HorizontalAlignment.Left, ElvoZa.Resources.Strings.HorizontalAlignmentLeft),
                new HorizontalAlignmentWithTranslation(HorizontalAlignment.Center, ElvoZa.Resources.Strings.HorizontalAlignmentCenter),
                new HorizontalAlignmentWithTranslation(HorizontalAlignment.Right, ElvoZa.Resources.Strings.HorizontalAlignmentRight)
            };
        }
    }
}
