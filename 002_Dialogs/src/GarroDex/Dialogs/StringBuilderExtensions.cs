/*
 * Appends named switches to a dialog host command line, quoting the serial number so that it
 * survives Windows command-line parsing.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace GarroDex.Dialogs
{
    internal static class StringBuilderExtensions
    {
        public static StringBuilder AppendDeviceSerialNumber(this StringBuilder builder, string deviceSerialNumber)
        {
            builder.Append(" -DeviceSerialNumber " + QuoteArgument(deviceSerialNumber));
            return builder;
        }

        public static StringBuilder AppendScaleInMillimeters(this StringBuilder builder, double scaleInMillimeters)
        {
            builder.Append($" -ScaleInMillimeters {scaleInMillimeters}");
            return builder;
        }

        /// <summary>
        /// Wraps the value in quotes, doubling backslashes that precede a quote and escaping the
        /// quote, and doubling any trailing backslashes. So ab\ becomes "ab\\" and a"b becomes
        /// "a\"b". Null or empty input passes through unquoted.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }
    }
}
