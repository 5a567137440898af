/*
 * Turns an angle typed as decimal degrees, or as degrees, minutes and seconds, into signed decimal
 * degrees. A plain invariant-culture number is tried first, and only if that fails does a regular
 * expression whose named groups hold the sign, each part and the hemisphere letter do the work.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace GarviTor.Utilities.DataProcessing
{
    public static class Angles
    {
        /// <summary>
        /// A separator after the degrees is required: °, colon, d/D or whitespace. Minutes and
        /// seconds are optional, so "12 30" gives 12.5.
        /// </summary>
        private static readonly Regex s_DegMinSec = new Regex(
            @"^\s*(?<sign>[-+])?(?<deg>\d+(?:\.\d+)?)\s*[°:dD\s]\s*(?:(?<min>\d+(?:\.\d+)?)\s*['′:mM\s]?\s*(?:(?<sec>\d+(?:\.\d+)?)\s*(?:""|″|'')?)?)?\s*(?<hem>[NSEWnsew])?\s*$");

        /// <summary>
        /// Converts "ddd°mm'ss.ss\"" (also written with ':' or spaces, an optional sign or N/S/E/W)
        /// or a plain decimal number into decimal degrees. South and west are negative.
        /// </summary>
        public static bool DegMinSecToDecimalDegrees(string text, out double decimalDegrees)
        {
            decimalDegrees = 0;

            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            // Plain numbers are handled here with a dot as the decimal separator, whatever the
            // current culture; "-12.5" returns -12.5 without the regex.
            if (double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out decimalDegrees))
            {
                return true;
            }

            var match = s_DegMinSec.Match(text);
            if (!match.Success)
            {
                return false;
            }

            double degrees = double.Parse(match.Groups["deg"].Value, CultureInfo.InvariantCulture);
            double minutes = match.Groups["min"].Success ? double.Parse(match.Groups["min"].Value, CultureInfo.InvariantCulture) : 0;
            double seconds = match.Groups["sec"].Success ? double.Parse(match.Groups["sec"].Value, CultureInfo.InvariantCulture) : 0;

            // Only minutes and seconds are range-checked; degrees are not.
            if (minutes >= 60 || seconds >= 60)
            {
                return false;
            }

            // Example: 12°30'36" S gives 12 + 0.5 + 0.01 = 12.51, which is negated below to
            // -12.51.
            decimalDegrees = degrees + minutes / 60.0 + seconds / 3600.0;

            string hemisphere = match.Groups["hem"].Value.ToUpperInvariant();
            // A minus sign and S/W are not combined: either one, or both, negates the value once.
            if (match.Groups["sign"].Value == "-" || hemisphere == "S" || hemisphere == "W")
            {
                decimalDegrees = -decimalDegrees;
            }

            return true;
        }
    }
}
