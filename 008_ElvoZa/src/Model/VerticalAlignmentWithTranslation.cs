/*
 * Pairs each WPF vertical alignment with its localized label from the resource strings, so a
 * selection list can show translated names while code reads the alignment value.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace ElvoZa.Model
{
    public class VerticalAlignmentWithTranslation
    {
        public VerticalAlignmentWithTranslation(VerticalAlignment pVerticalAlignment, string pTranslation)
        {
            VerticalAlignment = pVerticalAlignment;
            Translation = pTranslation;
        }

        public VerticalAlignment VerticalAlignment { get; set; }
        public string Translation { get; set; }

        /// <summary>
        /// Builds a fresh collection with three entries on every call: Top, Center and Bottom, in
        /// that order. Stretch is not offered.
        /// </summary>
        public static ObservableCollection<VerticalAlignmentWithTranslation> GetAllValues()
        {
            return new ObservableCollection<VerticalAlignmentWithTranslation>()
            {
                new VerticalAlignmentWithTranslation(VerticalAlignment.Top, ElvoZa.Resources.Strings.VerticalAlignmentTop),
                new VerticalAlignmentWithTranslation(VerticalAlignment.Center, ElvoZa.Resources.Strings.VerticalAlignmentCenter),
                new VerticalAlignmentWithTranslation(VerticalAlignment.Bottom, ElvoZa.Resources.Strings.VerticalAlignmentBottom)
            };
        }
    }
}
