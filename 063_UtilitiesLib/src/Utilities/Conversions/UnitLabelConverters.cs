/*
 * Builds unit label strings for display that match the unit group used by UnitConverters. Distance
 * labels pick feet or yards by a flag, while area and volume labels append a superscript to a
 * distance label. Tonnage, mass and density pick their own labels, and any group other than
 * Imperial or USSurvey falls back to metric labels.
 */
namespace Utilities.Conversions
{
    public static class UnitLabelConverters
    {
        const string s_MetersUnits = "m";
        const string s_YardUnits = "yd";
        const string s_USSurveyYardUnits = "USyd";
        const string s_FootUnits = "ft";
        const string s_USFootUnits = "USft";
        const string s_MetricTonnesUnits = "MT";
        const string s_ShortTonsUnits = "ST";
        const string s_LongTonsUnits = "LT";
        const string s_KilogramsUnits = "kg";
        const string s_PoundsUnits = "lbs";

        /// <summary>
        /// isFeet defaults to true here but to false in GetAreaUnits and GetVolumeUnits, so areas
        /// and volumes are labelled in yards unless asked otherwise. Metric ignores the flag and
        /// always gives "m".
        /// </summary>
        public static string GetDistanceUnits(UnitGroups unitGroup, bool isFeet = true)
        {
            switch (unitGroup)
            {
                case UnitGroups.Imperial:
                    if (isFeet)
                    {
                        return s_FootUnits;
                    }
                    else
                    {
                        return s_YardUnits;
                    }
                case UnitGroups.USSurvey:
                    if (isFeet)
                    {
                        return s_USFootUnits;
                    }
                    else
                    {
                        return s_USSurveyYardUnits;
                    }
                default:
                    return s_MetersUnits;
            }
        }

        public static string GetAreaUnits(UnitGroups unitGroup, bool isFeet = false)
        {
            // Example: GetAreaUnits(UnitGroups.USSurvey) gives "USyd²", and Metric gives "m²".
            return GetDistanceUnits(unitGroup, isFeet) + "²";
        }

        public static string GetVolumeUnits(UnitGroups unitGroup, bool isFeet = false)
        {
            return GetDistanceUnits(unitGroup, isFeet) + "³";
        }

        /// <summary>
        /// Imperial maps to long tons and USSurvey to short tons, the same pairing
        /// MetricTonnesToTons uses for its factors.
        /// </summary>
        public static string GetTonnageUnits(UnitGroups unitGroup)
        {
            switch (unitGroup)
            {
                case UnitGroups.Imperial:
                    return s_LongTonsUnits;
                case UnitGroups.USSurvey:
                    return s_ShortTonsUnits;
                default:
                    return s_MetricTonnesUnits;
            }
        }

        /// <summary>
        /// Both non-metric groups share the pounds label, matching the single pound factor in
        /// UnitConverters.
        /// </summary>
        public static string GetMassUnits(UnitGroups unitGroup)
        {
            switch (unitGroup)
            {
                case UnitGroups.Imperial:
                case UnitGroups.USSurvey:
                    return s_PoundsUnits;
                default:
                    return s_KilogramsUnits;
            }
        }

        /// <summary>
        /// The volume part comes from GetVolumeUnits with its yard default, giving "lbs/yd³",
        /// "lbs/USyd³" or "kg/m³", which matches the cubic-yard basis of the density conversions.
        /// </summary>
        public static string GetDensityUnits(UnitGroups unitGroup)
        {
            switch(unitGroup)
            {
                case UnitGroups.Imperial:
                    return $"{s_PoundsUnits}/{GetVolumeUnits(unitGroup)}";
                case UnitGroups.USSurvey:
                    return $"{s_PoundsUnits}/{GetVolumeUnits(unitGroup)}";
                default:
                    return $"{s_KilogramsUnits}/{GetVolumeUnits(unitGroup)}";
            }
        }
    }
}
