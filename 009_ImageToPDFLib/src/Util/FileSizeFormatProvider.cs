/*
 * Formats numbers as whole kilobytes when the format string starts with "fs", as in
 * string.Format(new FileSizeFormatProvider(), "{0:fs}", 2048). Every other format or argument is
 * formatted the way the value itself would format it.
 */
using System;

namespace ImageToPDFLib.Util
{
    public class FileSizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        private const string fileSizeFormat = "fs";
        private const decimal OneKiloByte = 1024M;
        private const decimal OneMegaByte = OneKiloByte * 1024M;
        private const decimal OneGigaByte = OneMegaByte * 1024M;

        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
                return this;

            return null;
        }

        /// <summary>
        /// The value is divided by 1024 and printed in the current culture with no decimals and
        /// with group separators. 1536000 gives "1,500 KB" in English cultures, and 1500 bytes
        /// rounds to "1 KB".
        /// </summary>
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (format == null || !format.StartsWith(fileSizeFormat))
            {
                return defaultFormat(format, arg, formatProvider);
            }

            // Strings are never parsed, even when they hold digits, and go to the default path.
            if (arg is string)
            {
                return defaultFormat(format, arg, formatProvider);
            }

            decimal size;

            try
            {
                size = Convert.ToDecimal(arg);
            }
            catch (InvalidCastException)
            {
                // Only InvalidCastException falls back to default formatting here.
                return defaultFormat(format, arg, formatProvider);
            }

                size /= OneKiloByte;
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:n0} KB", size);
        }

        private static string defaultFormat(string format, object arg, IFormatProvider formatProvider)
        {
            IFormattable formattableArg = arg as IFormattable;
            if (formattableArg != null)
            {
                return formattableArg.ToString(format, formatProvider);
            }
            // Values that are not IFormattable fall back to ToString, ignoring the format.
            return arg.ToString();
        }
    }
}
