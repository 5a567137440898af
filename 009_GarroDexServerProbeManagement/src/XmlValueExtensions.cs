/*
 * Turns the laser line enums into the exact text stored in the legacy XML files. LaserLineProbe
 * and LaserLineProbeProfile use these mappings when writing. Density and rate become fractions
 * computed from the enum's numeric value. Model, algorithm and mode use fixed strings, and the
 * algorithm and mode mappings fall back to a default text for any member not listed.
 */
using System;

namespace GarroDex.Server.ProbeManagement
{
    /// <summary>
    /// The texts the legacy XML files hold for the laser line enums: the reverse of the readers in
    /// XPathNavigatorExtensions.
    /// </summary>
    internal static class XmlValueExtensions
    {
        public static string ToXmlValue(this LaserLineProbeModel model)
        {
            switch (model)
            {
                // Only this model has a special spelling; every other defined model is written as
                // its enum name.
                case LaserLineProbeModel.V6Color:
                    return "V6COLOR";
                case LaserLineProbeModel.Undefined:
                    // An unset model cannot be written; the exception propagates out of the XML
                    // writers above.
                    throw new InvalidCastException();
                default:
                    return model.ToString();
            }
        }

        public static string ToXmlValue(this ScanArmDensity density)
        {
            // The denominator is 2 raised to the enum value: a member with value 2 gives 1 << 2 =
            // 4, so "1/4", and value 0 gives "1/1".
            return "1/" + (1 << (int)density);
        }

        public static string ToXmlValue(this ScanArmRate rate)
        {
            // Uses the same power-of-two fraction as density; a member with value 3 gives "1/8".
            return "1/" + (1 << (int)rate);
        }

        public static string ToXmlValue(this ScanArmAlgorithm algorithm)
        {
            switch (algorithm)
            {
                case ScanArmAlgorithm.AutomaticHigh:
                    return "Automatic Exposure - High Quality";
                case ScanArmAlgorithm.AutomaticMid:
                    return "Automatic Exposure - Mid Quality";
                case ScanArmAlgorithm.AutomaticLow:
                    return "Automatic Exposure - Low Quality";
                case ScanArmAlgorithm.AutomaticFull:
                    return "Automatic - Full";
                case ScanArmAlgorithm.AutomaticNormal:
                    return "Automatic - Normal";
                case ScanArmAlgorithm.AutomaticHighlyReflective:
                    return "Automatic - Highly Reflective";
                case ScanArmAlgorithm.AutomaticPlasticReflective:
                    return "Automatic - Plastic Reflective";
                case ScanArmAlgorithm.AutomaticMetalReflective:
                    return "Automatic - Metal Reflective";
                case ScanArmAlgorithm.AutomaticHighContrast:
                    return "Automatic - High Contrast(HDR)";
                case ScanArmAlgorithm.AutomaticHdr:
                    return "Automatic - HDR";
                default:
                    // Any member not listed above is written as fixed exposure.
                    return "Fixed Exposure";
            }
        }

        public static string ToXmlValue(this LaserLineProbeMode mode)
        {
            switch (mode)
            {
                case LaserLineProbeMode.GrayscaleLuminance:
                    return "GRAYSCALE_LUMINANCE_MODE";
                case LaserLineProbeMode.GrayscaleLuma:
                    return "GRAYSCALE_LUMA_MODE";
                case LaserLineProbeMode.Color:
                    return "COLOR_MODE";
                default:
                    // Any mode other than the three above is written as metrology mode.
                    return "METROLOGY_MODE";
            }
        }
    }
}
