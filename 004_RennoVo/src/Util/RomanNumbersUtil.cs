using System.Text;

namespace RennoVo.Util
{
    /// <summary>Page numbers as Roman numerals.</summary>
    public static class RomanNumbersUtil
    {
        private static readonly int[] Values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        private static readonly string[] Numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

        /// <summary>Upper-case Roman numeral, e.g. 14 gives "XIV"; numbers below 1, which Roman numerals lack, stay digits.</summary>
        public static string ToRoman(int number)
        {
            if (number < 1)
            {
                return number.ToString();
            }
            StringBuilder roman = new StringBuilder();
            for (int i = 0; i < Values.Length; i++)
            {
                while (number >= Values[i])
                {
                    roman.Append(Numerals[i]);
                    number -= Values[i];
                }
            }
            return roman.ToString();
        }

        /// <summary>Lower-case Roman numeral, e.g. 14 gives "xiv".</summary>
        public static string ToRomanSmall(int number)
        {
            return ToRoman(number).ToLowerInvariant();
        }
    }
}
