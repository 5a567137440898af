/*
 * Provides float helpers that bump a value by one unit of its last printed decimal digit and that
 * round up to a set number of places. The increment works on the float's invariant-culture text,
 * separating any exponent from the significand before stepping.
 */
using System;
using System.Globalization;
using Utilities.Helpers;

namespace Utilities.Extensions
{
  public static class FloatExtensions
  {
    public static float IncrementByLeastSignificantValue(this float theFloat)
    {
      if (theFloat == Single.MaxValue)
      {
        throw new ArgumentException("Number is maximum value for a float and cannot be incremented.");
      }
      var floatString = theFloat.ToString(CultureInfo.InvariantCulture).ToUpper();

      // Values printed without a decimal point, such as 42, step by a whole unit.
      if (!floatString.Contains('.')) return theFloat + 1;

      var significantDigitsString = string.Empty;
      if (floatString.Contains('E'))
      {
        // Floats in "42E-05" format, ignore the exponent
        significantDigitsString = floatString.Substring(0, floatString.IndexOf('E'));
      }
      else
      {
        significantDigitsString = floatString;
      }
      string sd_digits = StringHelper.DigitsAfterDecimalPoint(significantDigitsString);
      // For example, "1.25" gives digits "25", which plus 1 is "26"; "1.99" becomes "2.00".
      var significand = decimal.Parse(significantDigitsString, CultureInfo.InvariantCulture);
      // The step is 1 scaled down by the digit count. For "1.5E-05" the significand "1.5" has one
      // decimal digit, giving a step of 0.1, so the text parsed back is "1.6E-05".
      var step = new decimal(1, 0, 0, false, (byte)sd_digits.Length);
      // A negative significand moves further from zero, so -1.25 becomes -1.26.
      var newSignificand = significand < 0 ? significand - step : significand + step;
      return Single.Parse(newSignificand.ToString(CultureInfo.InvariantCulture) + floatString.Substring(significantDigitsString.Length), CultureInfo.InvariantCulture);
    }

    public static float Ceiling(this float f, int decimalplaces)
    {
      // Math.Pow returns a double, so the scaling and ceiling run in double precision before the
      // cast back to float.
      double multiplyBy = Math.Pow(10, decimalplaces);
      return (float)(Math.Ceiling(f * multiplyBy) / multiplyBy);
    }
  }
}
