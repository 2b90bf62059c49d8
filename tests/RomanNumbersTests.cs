/*
 * Checks RomanNumbersUtil's conversion of page numbers: subtractive pairs such as IV and CM up to
 * 3999, lower case through ToRomanSmall, and zero returned as the digit "0".
 */
using System.Linq;
using RennoVo.Util;
using Xunit;

namespace Enterprise.Tests
{
    public class RomanNumbersTests
    {
        [Fact]
        public void PageNumbersBecomeRomanNumeralsInBothCases()
        {
            Assert.Equal(new[] { "I", "IV", "IX", "XIV", "XL", "XC", "CD", "MCMXCIV", "MMMCMXCIX" },
                new[] { 1, 4, 9, 14, 40, 90, 400, 1994, 3999 }.Select(RomanNumbersUtil.ToRoman));
            Assert.Equal("xiv", RomanNumbersUtil.ToRomanSmall(14));
            Assert.Equal("0", RomanNumbersUtil.ToRoman(0));
        }
    }
}
