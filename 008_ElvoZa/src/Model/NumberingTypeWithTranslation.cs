/*
 * Pairs each numbering type with its localized label from the resource strings, so a list can show
 * translated names while code reads the numbering value.
 */
using System.Collections.ObjectModel;

namespace ElvoZa.Model
{
    public class NumberingTypeWithTranslation
    {
        public NumberingTypeWithTranslation(NumberingType pNumberingType, string pTranslation)
        {
            this.NumberingType = pNumberingType;
            Translation = pTranslation;
        }

        public NumberingType NumberingType { get; set; }
        public string Translation { get; set; }

        /// <summary>
        /// Builds a fresh collection with three entries on every call: plain numbers, then small
        /// and large Roman numerals.
        /// </summary>
        public static ObservableCollection<NumberingTypeWithTranslation> GetAllValues()
        {
            return new ObservableCollection<NumberingTypeWithTranslation>()
            {
                new NumberingTypeWithTranslation(NumberingType.Numbers, ElvoZa.Resources.Strings.NumberingTypeNumber),
                new NumberingTypeWithTranslation(NumberingType.RomanNumbersSmall, ElvoZa.Resources.Strings.NumberingTypeRomanNumbersSmall),
                new NumberingTypeWithTranslation(NumberingType.RomanNumbersLarge, ElvoZa.Resources.Strings.NumberingTypeRomanNumbersLarge)
            };
        }
    }
}
