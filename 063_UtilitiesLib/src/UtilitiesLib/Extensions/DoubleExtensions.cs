using MathsLib;
using System;
using System.Linq;
using Utilities.Conversions;

namespace UtilitiesLib.Extensions
{
    /// <summary>
    /// Extension class that provies addional functionality to the <see cref="double"/> type.
    /// </summary>
    public static class DoubleExtensions
    {
        /// <summary>
        /// Rounds this value to the specified number of decimal places.
        /// </summary>
        /// <param name="d">Value to round.</param>
        /// <param name="decimalplaces">Number of decimal places to leave present..</param>
        /// <returns>Rounded value.</returns>
        public static double Round(this double d, int decimalplaces)
        {
            // Midpoints use Math.Round's default, which sends ties to the even neighbour, so 2.5
            // with 0 places gives 2.
            return Math.Round(d, decimalplaces);
        }

        /// <summary>
        /// Rounds this value, away from zero, to the nearest increment.
        /// </summary>
        /// <param name="d">Value to round.</param>
        /// <param name="increment">The increment to round towards.</param>
        /// <returns>Rounded value.</returns>
        public static double RoundToNearestIncrement(this double d, uint increment)
        {
            // This is the remainder of the magnitude, so the tie rule below works the same on both
            // sides of zero. An increment of 0 makes this NaN, and the NaN carries through to the
            // result.
            var diff = Math.Abs(d) % increment; //How far is our number from being rounded to the increment (away from 0)

            if (diff == 0)  //no rounding to do as it's already on the increment
                return d;

            //We need to round!
            if (d < 0)
            {
                // A negative value moves by diff to the nearer multiple, and ties go away from
                // zero. With increment 5, -18 gives diff 3, so (3 - 5) + -18 = -20; -17 gives diff
                // 2, so -15.
                if (diff >= (increment / 2.0))
                    return (diff - increment) + d;
                else
                    return d + diff;
            }
            else
            {
                // With increment 5, 18 gives diff 3, so (5 - 3) + 18 = 20; 17 gives 15; 17.5 is a
                // tie and goes to 20.
                if (diff >= (increment / 2.0))
                    return (increment - diff) + d;
                else
                    return d - diff;
            }
        }

        /// <summary>
        /// Rounds this value to a number of significant digits.
        /// <br></br>
        /// see: https://stackoverflow.com/a/374470
        /// <br></br>
        /// Rounding to significant digits in C#
        /// </summary>
        /// <param name="d">Value to round.</param>
        /// <param name="digits">Number of significant digits.</param>
        /// <returns>Rounded value.</returns>
        public static double RoundToSignificantDigits(this double d, int digits)
        {
            // Log10(0) is negative infinity, so zero has to return before the scale is computed.
            if (d == 0.0)
                return 0;

            // scale is the power of ten just above the magnitude, so |d / scale| falls in [0.1, 1)
            // and rounding its fraction keeps that many significant digits. For example 1234.5
            // with 2 digits gives scale 10000; 0.12345 rounds to 0.12, and the result is 1200.
            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))) + 1);
            return scale * Math.Round(d / scale, digits);
        }

        /// <summary>
        /// Always rounds up a double d to the provided decimalplaces.
        /// </summary>
        /// <param name="d">The double to round up.</param>
        /// <param name="decimalplaces">The number of decimal places to round up to.</param>
        /// <returns>The rounded up double.</returns>
        public static double Ceiling(this double d, int decimalplaces)
        {
            // This rounds toward positive infinity, not away from zero. For example 1.231 with 2
            // places gives 124 / 100 = 1.24, while -1.239 gives -123 / 100 = -1.23.
            var scale = Math.Pow(10, decimalplaces);
            return Math.Ceiling(d * scale) / scale;
        }

        /// <summary>
        /// Extension method that will work out the LEFT of the decimal place only. 
        /// </summary>
        /// <remarks>This method removes any '-' chars before getting the number of digits.</remarks>
        /// <param name="d">The double value to count.</param>
        public static int CountDigitsLeftOfDecimalPlace(this double d)
        {
            // Values strictly between -1 and 1 have no integer digits.
            if (d > -1 && d < 1)
                return 0; //don't bother doing work its Zero

            // The default ToString follows the current culture, which is why the split below
            // accepts both '.' and ','. ToUpper makes the exponent marker match whatever its case.
            string doubleValue = d.ToString().Replace("-", "").ToUpper();

            if (doubleValue.Contains("E"))
            {
                //This is E Notation
                string exp = doubleValue.Split('E')[1].Replace("+", ""); //THis removes any '+' chars.
                var expValue = 1;
                if (int.TryParse(exp, out expValue))
                {
                    // One mantissa digit before the point plus the exponent gives the count, so
                    // "1E+20" gives 20 + 1 = 21.
                    return (expValue + 1);
                }
            }
            else
            {
                //This is NOT E Notation

                string[] split = doubleValue.Split(new[] { '.', ',' });
                if (split != null && split.Count() > 0)
                {
                    return split[0].Count();
                }
            }

            // Also reached when the exponent does not parse.
            return 0;
        }

        /// <summary>
        /// Gets the upper bound for use in Graphing.
        /// </summary>
        /// <param name="d">The Double that derives the value.</param>
        public static double GetUpperGraphBound(this double d)
        {
            var ceiling = Math.Ceiling(d);

            // Zero and negative inputs return 0, because Log10 below needs a positive value.
            if (ceiling <= 0)
                return 0;

            // For example 347.2 gives ceiling 348 and factor 100. 348 / 100 truncates to 3, plus 1
            // is 4, times 10^(3 - 1) gives 400. A value already on a boundary still moves up: 1000
            // gives 2000.
            var factor = Math.Pow(10, (int)Math.Floor(Math.Log10(ceiling)));
            return ((int)(ceiling / factor) + 1) * Math.Pow(10, Math.Abs(ceiling).ToString().Length - 1);
        }

        /// <summary>
        /// Gets the lower bound for use in graphing.
        /// </summary>
        /// <param name="d">The Double that derives the value.</param>
        public static double GetLowerGraphBound(this double d)
        {
            var floor = Math.Floor(d);

            // Inputs in [0, 1) floor to 0, whose Log10 is negative infinity, so they return 0
            // here.
            if (floor == 0)
                return 0;

            var log = Math.Log10(Math.Abs(floor));
            // Only the leading digit is kept. For example 347.8 floors to 347; 347 / 100 truncates
            // to 3, and 3 times 100 gives 300.
            return Math.Floor(floor / (Math.Pow(10, (int)Math.Floor(log)))) * Math.Pow(10, Math.Abs(floor).ToString().Length - 1);
        }

        /// <summary>
        /// Converts this value from Radians to Degrees.
        /// </summary>
        /// <param name="d">The value to convert.</param>
        public static double ToDegrees(this double d) => (d * 180) / Math.PI;

        /// <summary>
        /// Calculates the median of these values.
        /// </summary>
        /// <param name="values">The values to take the median of.</param>
        public static double Median(this double[] values)
        {
            // An empty array gives 0 instead of throwing.
            if (values.Count() == 0)
                return 0;

            var count = values.Count();
            var halfIndex = values.Count() / 2;
            // OrderBy sorts a copy, so the caller's array keeps its order.
            var sortedNumbers = values.OrderBy(n => n).ToList();
            double medianValue;
            if ((count % 2) == 0)
            {
                // An even count takes the mean of the two middle values. {4, 1, 3, 2} sorts to 1,
                // 2, 3, 4, and halfIndex 2 gives (3 + 2) / 2 = 2.5.
                medianValue = ((sortedNumbers[halfIndex] +
                    sortedNumbers[(halfIndex - 1)]) / 2);
            }
            else
            {
                // An odd count takes the middle value, so {5, 1, 3} gives 3.
                medianValue = sortedNumbers[halfIndex];
            }
            return medianValue;
        }
        public static double Median(this System.Collections.Generic.IEnumerable<double> values)
        {
            return values.ToArray().Median();
        }

        /// <summary>
        /// Converts this value from Meters to Feet.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="unitGroup">
        /// If <see cref="UnitGroups.UnitedStates"/> - US Survey Foot value is returned.
        /// <br></br>
        /// If <see cref="UnitGroups.Metric"/> - Metric Foot value is returned. 
        /// </param>
        /// <returns></returns>
        public static double MetersToFeet(this double value, UnitGroups unitGroup) =>
            UnitConverters.MetersToFeet(value, unitGroup);

        /// <summary>
        /// Converts this value from Meters Cubed to Yards Cubed.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="unitGroup">
        /// If <see cref="UnitGroups.UnitedStates"/> the value is returned in US units.
        /// <br></br>
        /// If <see cref="UnitGroups.Metric"/> the value is returned in UK/ EU units.
        /// </param>
        /// <returns></returns>
        public static double MetersCubedToYardsCubed(this double value, UnitGroups unitGroup) =>
            UnitConverters.MetersCubedToYardsCubed(value, unitGroup);

        /// <summary>
        /// Converts this value from Metric Tonnes to Tons.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="unitGroup">
        /// If the <paramref name="unitGroup"/> is set to <see cref="UnitGroups.UnitedStates"/>
        /// that means we are converting to <b>US tons</b>.
        /// <br></br>
        /// If the <paramref name="unitGroup"/> is set to <see cref="UnitGroups.Metric"/>
        /// that means we are converting to <b>Metric Short Tons</b>.
        /// </param>
        /// <returns></returns>
        public static double MetricTonnesToTons(this double value, UnitGroups unitGroup) =>
            UnitConverters.MetricTonnesToTons(value, unitGroup);

        /// <summary>
        /// Converts this value from Metric (Kg/m3) density to Imperial (Lb/yd3) density.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="unitGroup">
        /// If the <paramref name="unitGroup"/> is set to <see cref="UnitGroups.UnitedStates"/>
        /// that means we are converting to <b>US imperial density (Lb/us_yds3)</b>.
        /// <br></br>
        /// If the <paramref name="unitGroup"/> is set to <see cref="UnitGroups.Metric"/>
        /// that means we are converting to <b>UK imperial density (Lb/uk_yds3)</b>.
        /// </param>
        /// <returns></returns>
        public static double MetricDensityToImperialDensity(this double value, UnitGroups unitGroup) =>
            UnitConverters.MetricDensityToImperialDensity(value, unitGroup);

        /// <summary>
        /// This method takes a <b>double</b> <b>array</b> of size 16 (4x4 Matrix) and converts
        /// it into a <see cref="RealMatrix"/> in a column major order.
        /// <br></br>
        /// [Matrix convention: B(rows, columns)]
        /// <br></br>
        /// [B(0,0), B(1,0), B(2,0), B(3,0);
        /// <br></br>
        /// B(0,1), B(1,1), B(2,1), B(3,1);
        /// <br></br>
        /// B(0,2), B(1,2), B(2,2), B(3,2);
        /// <br></br>
        /// B(0,3), B(1,3), B(2,3), B(3,3)]
        /// </summary>
        /// <param name="value">The array to convert.</param>
        public static RealMatrix DoubleArrayTo4x4RealMatrix(this double[] value)
        {
            if (value.Count() != 16)
                throw new ArgumentException("Double array must be of size 16.", nameof(value));

            double[,] newMatrix = new double[4, 4];
            for (var i = 0; i <= 3; i++)
            {
                for (var e = 0; e <= 3; e++)
                {
                    var indx = (i * 4) + e;
                    // Each run of four input values fills one column. value[0..3] becomes column
                    // 0, so value[4] lands at [0, 1] and value[5] at [1, 1].
                    newMatrix[e, i] = value[indx];
                }
            }
            return new RealMatrix(ref newMatrix);
        }

        /// <summary>
        /// This method takes a <b>double</b> <b>2D-array</b> and converts
        /// it into a <b>byte</b> 2D-array of the same size. 
        /// <br></br>
        /// Any values grater than 255 are clamped at 255.
        /// </summary>
        /// <param name="value">The array to convert.</param>
        public static byte[,] DoubleToByte(this double[,] value)
        {
            var resultArray = new byte[value.GetLength(0), value.GetLength(1)];
            for (int i = 0; i <= value.GetLength(0) - 1; i++)
            {
                for (int e = 0; e <= value.GetLength(1) - 1; e++)
                {
                    resultArray[i, e] = DoubleToByte(value[i, e]);
                }
            }
            return resultArray;
        }

        /// <summary>
        /// This method takes a <b>double</b> value and converts
        /// it into a <b>byte</b> value.
        /// <br></br>
        /// Any values grater than 255 are clamped at 255.
        /// </summary>
        /// <param name="value">The array to convert.</param>
        public static byte DoubleToByte(this double value)
        {
            // Values above 255 or below 0 are clamped. The cast truncates anything in range, so
            // 12.9 becomes 12.
            if (value > 255)
                return 255;
            if (value < 0)
                return 0;

            return (byte)value;
        }
    }
}
