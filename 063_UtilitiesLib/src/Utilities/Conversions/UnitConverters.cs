/*
 * Converts distances, areas, volumes, masses, tonnages and bulk densities between metric units and
 * the Imperial or U.S. Survey unit groups, using fixed factors. Each grouped method branches on
 * UnitGroups: USSurvey and Imperial apply their own factor, and any other value, including Metric,
 * returns the input unchanged. Conversions from metric divide by the length factor (or its square
 * or cube), and the reverse multiplies, so a round trip with the same group returns the input up
 * to floating-point rounding. Most group parameters default to Imperial.
 */
using System;

namespace Utilities.Conversions
{
    public static class UnitConverters
    {
        /// <summary>
        /// Meters per U.S. survey foot; dividing a length in meters by it gives survey feet.
        /// </summary>
        const double s_MetersToUSFeet = 0.3048006096012192;
        /// <summary>
        /// Meters per international foot: 100 m / 0.3048 ≈ 328.084 ft, against ≈ 328.083 survey
        /// feet from the constant above.
        /// </summary>
        const double s_MetersToFeet = 0.3048;
        /// <summary>
        /// Meters per U.S. survey yard, three times the survey foot.
        /// </summary>
        const double s_MetersToUSYards = 0.9144018288036576;
        /// <summary>
        /// Meters per international yard.
        /// </summary>
        const double s_MetersToYards = 0.9144;
        /// <summary>
        /// Holds kilograms per pound. KilogramsToPounds divides by it, so 1 kg ≈ 2.2046 lbs, and
        /// PoundsToKilograms multiplies by it.
        /// </summary>
        const double s_KilosToPounds = .4536;
        /// <summary>
        /// Short tons per metric tonne, used for USSurvey tonnage.
        /// </summary>
        const double s_MetricTonnesToShortTons = 1.1023;
        /// <summary>
        /// Long tons per metric tonne, used for Imperial tonnage.
        /// </summary>
        const double s_MetricTonnesToLongTons = 0.9842;
        /// <summary>
        /// The single Imperial density factor. Converting to metric multiplies by it and converting
        /// back divides, so 100 becomes 59.32 and returns to 100.
        /// </summary>
        const double s_MetricDensityToImperialDensity = 0.5932;
 
        public static double MetersToFeet(double meters, UnitGroups unitGroup = UnitGroups.Imperial)
        {
            if (unitGroup == UnitGroups.USSurvey)
            {
                return meters / s_MetersToUSFeet;
            }
            else if (unitGroup == UnitGroups.Imperial)
            {
                return meters / s_MetersToFeet;
            }
            else
            {
                return meters;
            }
        }

        public static double FeetToMeters(double feet, UnitGroups unitGroup = UnitGroups.Imperial)
        {
            if (unitGroup == UnitGroups.USSurvey)
            {
                return feet * s_MetersToUSFeet;
            }
            else if (unitGroup == UnitGroups.Imperial)
            {
                return feet * s_MetersToFeet;
            }
            else
            {
                return feet;
            }
        }

        public static double MetersToYards(double meters, UnitGroups unitGroup = UnitGroups.Imperial)
        {
            if (unitGroup == UnitGroups.USSurvey)
            {
                return meters / s_MetersToUSYards;
            }
            else if (unitGroup == UnitGroups.Imperial)
            {
                return meters / s_MetersToYards;
            }
            else
            {
                return meters;
            }
        }

        public static double YardsToMeters(double yards, UnitGroups unitGroup = UnitGroups.Imperial)
        {
            if (unitGroup == UnitGroups.USSurvey)
            {
                return yards * s_MetersToUSYards;
            }
            else if (unitGroup == UnitGroups.Imperial)
            {
                return yards * s_MetersToYards;
            }
            else
            {
                return yards;
            }
        }

        public static double MetersSquaredToYardsSquared(double metersSquared, UnitGroups unitGroup = UnitGroups.Imperial)
        {
            if (unitGroup == UnitGroups.USSurvey)
            {
                // The area factor is the yard length squared: 0.9144² = 0.83612736, so 1 m² ≈
                // 1.19599 yd².
                return metersSquared / Math.Pow(s_MetersToUSYards, 2);
            }
            else if (unitGroup == UnitGroups.Imperial)
            {
                return metersSquared / Math.Pow(s_MetersToYards, 2);
            }
            else
            {
                return metersSquared;
            }
        }

        public static double YardsSquaredToMetersSquared(double yardsSquared, UnitGroups unitGroup = UnitGroups.Imperial)
        {
            if (unitGroup == UnitGroups.USSurvey)
            {
                return yardsSquared * Math.Pow(s_MetersToUSYards, 2);
            }
            else if (unitGroup == UnitGroups.Imperial)
            {
                return yardsSquared * Math.Pow(s_MetersToYards, 2);
            }
            else
            {
                return yardsSquared;
            }
        }

        public static double MetersCubedToYardsCubed(double metersCubed, UnitGroups unitGroup = UnitGroups.Imperial)
        {
            if (unitGroup == UnitGroups.USSurvey)
            {
                // Volume uses the cube: 0.9144³ ≈ 0.764555, so 1 m³ ≈ 1.30795 yd³.
                return metersCubed / Math.Pow(s_MetersToUSYards, 3);
            }
            else if (unitGroup == UnitGroups.Imperial)
            {
                return metersCubed / Math.Pow(s_MetersToYards, 3);
            }
            else
            {
                return metersCubed;
            }
        }

        public static double YardsCubedToMetersCubed(double yardsCubed, UnitGroups unitGroup = UnitGroups.Imperial)
        {
            if (unitGroup == UnitGroups.USSurvey)
            {
                return yardsCubed * Math.Pow(s_MetersToUSYards, 3);
            }
            else if (unitGroup == UnitGroups.Imperial)
            {
                return yardsCubed * Math.Pow(s_MetersToYards, 3);
            }
            else
            {
                return yardsCubed;
            }
        }

        /// <summary>
        /// No unit group is taken, so Imperial and USSurvey share one pound factor.
        /// </summary>
        public static double KilogramsToPounds(double kilograms)
        {
            return kilograms / s_KilosToPounds;
        }

        public static double PoundsToKilograms(double pounds)
        {
            return pounds * s_KilosToPounds;
        }

        /// <summary>
        /// Example: 10 tonnes gives 11.023 short tons for USSurvey and 9.842 long tons for
        /// Imperial. TonsToMetricTonnes divides by the same factors.
        /// </summary>
        public static double MetricTonnesToTons(double tonnes, UnitGroups unitGroup = UnitGroups.Imperial)
        {
            if (unitGroup == UnitGroups.USSurvey)
            {
                return tonnes * s_MetricTonnesToShortTons;
            }
            else if (unitGroup == UnitGroups.Imperial)
            {
                return tonnes * s_MetricTonnesToLongTons;
            }
            else
            {
                return tonnes;
            }
        }

        public static double TonsToMetricTonnes(double tons, UnitGroups unitGroup = UnitGroups.Imperial)
        {
            if (unitGroup == UnitGroups.USSurvey)
            {
                return tons / s_MetricTonnesToShortTons;
            }
            else if (unitGroup == UnitGroups.Imperial)
            {
                return tons / s_MetricTonnesToLongTons;
            }
            else
            {
                return tons;
            }
        }

        /// <summary>
        /// Unlike the other grouped methods, this one has no default group and must be given one.
        /// </summary>
        public static double ImperialDensityToMetricDensity(double density, UnitGroups unitGroup)
        {
            if (unitGroup == UnitGroups.USSurvey)
            {
                // USSurvey derives its factor from the pound and the cubed survey yard instead of
                // the fixed Imperial factor: 0.4536 / 0.9144018288³ ≈ 0.5933, so 100 gives about
                // 59.33.
                return density * (s_KilosToPounds / Math.Pow(s_MetersToUSYards, 3));
            }
            else if (unitGroup == UnitGroups.Imperial)
            {
                return density * s_MetricDensityToImperialDensity;
            }
            else
            {
                return density;
            }
        }

        public static double MetricDensityToImperialDensity(double density, UnitGroups unitGroup = UnitGroups.Imperial)
        {
            if (unitGroup == UnitGroups.USSurvey)
            {
                // Divides by the same derived factor as ImperialDensityToMetricDensity, so the two
                // methods are inverses for USSurvey.
                return density / (s_KilosToPounds / Math.Pow(s_MetersToUSYards, 3));
            }
            else if (unitGroup == UnitGroups.Imperial)
            {
                return density / s_MetricDensityToImperialDensity;
            }
            else
            {
                return density;
            }
        }
    }
}
