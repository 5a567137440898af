/*
 * Extension methods that turn the text of an XPathNavigator's current node into the typed values
 * used for probe settings read from XML. Each method reads the node once, through Value or
 * ValueAsLong, and maps it by exact, case-sensitive string comparison. There are two levels of
 * strictness: model, density and rate throw InvalidCastException on unmatched text, while
 * algorithm, compensation method and probe mode fall back to a default member. Callers reading
 * values that may be absent or unfamiliar must therefore catch the exception or check the text for
 * the strict three.
 */
using System;
using System.Xml.XPath;

namespace GarroDex.Server.ProbeManagement
{

    internal static class XPathNavigatorExtensions
    {

        /// <summary>
        /// Reads the node as whole seconds since the Unix epoch and returns a DateTime of kind Utc;
        /// text 86400 gives exactly one day after the epoch. Fractional or non-numeric text makes
        /// ValueAsLong throw, and values outside the DateTimeOffset range make FromUnixTimeSeconds
        /// throw.
        /// </summary>
        public static DateTime ValueAsUnixDateTime(this XPathNavigator navigator)
        {
            return DateTimeOffset.FromUnixTimeSeconds(navigator.ValueAsLong).UtcDateTime;
        }

        /// <summary>
        /// Expects upper-case model text; "V6COLOR" becomes V6Color, and because Undefined has no
        /// label here, this method never returns it.
        /// </summary>
        public static LaserLineProbeModel ValueAsLaserLineModel(this XPathNavigator navigator)
        {
            switch (navigator.Value)
            {
                case "V1":
                    return LaserLineProbeModel.V1;
                case "V2":
                    return LaserLineProbeModel.V2;
                case "V3":
                    return LaserLineProbeModel.V3;
                case "V4":
                    return LaserLineProbeModel.V4;
                case "V5":
                    return LaserLineProbeModel.V5;
                case "V6":
                    return LaserLineProbeModel.V6;
                case "V6DS":
                    return LaserLineProbeModel.V6DS;
                case "V6SD":
                    return LaserLineProbeModel.V6SD;
                case "V6COLOR":
                    return LaserLineProbeModel.V6Color;
                case "V7R":
                    return LaserLineProbeModel.V7R;
                case "V7P":
                    return LaserLineProbeModel.V7P;
                case "V7S":
                    return LaserLineProbeModel.V7S;
                case "V7E":
                    return LaserLineProbeModel.V7E;
                default:
                    // Any other text, empty or lower-case included, throws instead of giving
                    // Undefined.
                    throw new InvalidCastException();
            }
        }

        /// <summary>
        /// Maps fraction text to ScanArmDensity; "1/8" gives OneEighth, ordinal 3. Forms such as "1
        /// / 8" or "2/16" do not match.
        /// </summary>
        public static ScanArmDensity ValueAsScanArmDensity(this XPathNavigator navigator)
        {
            switch (navigator.Value)
            {
                case "1/1":
                    return ScanArmDensity.One;
                case "1/2":
                    return ScanArmDensity.OneHalf;
                case "1/4":
                    return ScanArmDensity.OneFourth;
                case "1/8":
                    return ScanArmDensity.OneEighth;
                case "1/16":
                    return ScanArmDensity.OneSixteenth;
                default:
                    // Unlisted text throws, so a missing or malformed density reaches the caller
                    // as an exception.
                    throw new InvalidCastException();
            }
        }

        /// <summary>
        /// Uses the same fraction table as density but yields ScanArmRate; both enums share
        /// ordinals, so "1/4" gives 2 in either.
        /// </summary>
        public static ScanArmRate ValueAsScanArmRate(this XPathNavigator navigator)
        {
            switch (navigator.Value)
            {
                case "1/1":
                    return ScanArmRate.One;
                case "1/2":
                    return ScanArmRate.OneHalf;
                case "1/4":
                    return ScanArmRate.OneFourth;
                case "1/8":
                    return ScanArmRate.OneEighth;
                case "1/16":
                    return ScanArmRate.OneSixteenth;
                default:
                    throw new InvalidCastException();
            }
        }

        /// <summary>
        /// Labels must match spacing, dashes and capitals exactly.
        /// </summary>
        public static ScanArmAlgorithm ValueAsScanArmAlgorithm(this XPathNavigator navigator)
        {
            switch (navigator.Value)
            {
                case "Fixed Exposure":
                    return ScanArmAlgorithm.FixedExposure;
                case "Automatic Exposure - High Quality":
                    return ScanArmAlgorithm.AutomaticHigh;
                case "Automatic Exposure - Mid Quality":
                    return ScanArmAlgorithm.AutomaticMid;
                case "Automatic Exposure - Low Quality":
                    return ScanArmAlgorithm.AutomaticLow;
                case "Automatic - Full":
                    return ScanArmAlgorithm.AutomaticFull;
                case "Automatic - Normal":
                    return ScanArmAlgorithm.AutomaticNormal;
                case "Automatic - Highly Reflective":
                    return ScanArmAlgorithm.AutomaticHighlyReflective;
                case "Automatic - Plastic Reflective":
                    return ScanArmAlgorithm.AutomaticPlasticReflective;
                case "Automatic - Metal Reflective":
                    return ScanArmAlgorithm.AutomaticMetalReflective;
                // Two separate labels: "Automatic - High Contrast(HDR)", with no space before the
                // parenthesis, gives AutomaticHighContrast, whereas "Automatic - HDR" gives
                // AutomaticHdr.
                case "Automatic - High Contrast(HDR)":
                    return ScanArmAlgorithm.AutomaticHighContrast;
                case "Automatic - HDR":
                    return ScanArmAlgorithm.AutomaticHdr;
                default:
                    // Unmatched or empty text becomes FixedExposure, the same result as the
                    // explicit "Fixed Exposure" label, so the two cases cannot be told apart
                    // afterwards.
                    return ScanArmAlgorithm.FixedExposure;
            }
        }

        /// <summary>
        /// The three "LLP" labels select the laser line probe members; the remaining two select
        /// Hole and Sphere.
        /// </summary>
        public static CompensationMethod ValueAsCompensationMethod(this XPathNavigator navigator)
        {
            switch (navigator.Value)
            {
                case "LLP Plane Compensation":
                    return CompensationMethod.LaserLineProbePlane;
                case "LLP Plane Compensation Guided":
                    return CompensationMethod.LaserLineProbePlaneGuided;
                case "LLP Sphere Compensation":
                    return CompensationMethod.LaserLineProbeSphere;
                case "Hole Compensation":
                    return CompensationMethod.Hole;
                case "Sphere Compensation":
                    return CompensationMethod.Sphere;
                default:
                    // Unmatched text gives Unknown, the enum's zero member, instead of throwing.
                    return CompensationMethod.Unknown;
            }
        }

        /// <summary>
        /// Mode constants are matched in upper snake case.
        /// </summary>
        public static LaserLineProbeMode ValueAsLaserLineProbeMode(this XPathNavigator navigator)
        {
            switch (navigator.Value)
            {
                case "GRAYSCALE_LUMINANCE_MODE":
                    return LaserLineProbeMode.GrayscaleLuminance;
                case "GRAYSCALE_LUMA_MODE":
                    return LaserLineProbeMode.GrayscaleLuma;
                case "COLOR_MODE":
                    return LaserLineProbeMode.Color;
                default:
                    // Any other text, empty included, gives Metrology, so Metrology needs no label
                    // of its own.
                    return LaserLineProbeMode.Metrology;
            }
        }
    }

}
