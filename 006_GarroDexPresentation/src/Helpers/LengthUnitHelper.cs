using System;
using GarroDex.Presentation.DataModels;

namespace GarroDex.Presentation.Helpers
{
    /// <summary>
    /// Converts lengths between millimetres, microns, inches and thousandths of an inch, and
    /// formats them with the decimals of the unit.
    /// </summary>
    public static class LengthUnitHelper
    {
        public static double Convert(LengthUnitEnum from, LengthUnitEnum to, double value)
        {
            return value * MillimetersPer(from) / MillimetersPer(to);
        }

        /// <summary>
        /// Four decimals for millimetres, one for microns and thou, five for inches.
        /// </summary>
        public static string GetUnitStringFormat(LengthUnitEnum unit)
        {
            switch (unit)
            {
                case LengthUnitEnum.Microns:
                case LengthUnitEnum.Thou:
                    return "0.0";
                case LengthUnitEnum.Inch:
                    return "0.00000";
                default:
                    return "0.0000";
            }
        }

        public static string ConvertAndReturnFormatedString(LengthUnitEnum from, LengthUnitEnum to, double value)
        {
            return Convert(from, to, value).ToString(GetUnitStringFormat(to));
        }

        private static double MillimetersPer(LengthUnitEnum unit)
        {
            switch (unit)
            {
                case LengthUnitEnum.Microns:
                    return 0.001;
                case LengthUnitEnum.Inch:
                    return 25.4;
                case LengthUnitEnum.Thou:
                    return 0.0254;
                default:
                    return 1;
            }
        }
    }
}
