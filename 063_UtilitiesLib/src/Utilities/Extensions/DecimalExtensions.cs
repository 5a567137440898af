/*
 * Rounds a decimal up to a set number of places: 1.231 with 2 places scales to 123.1, ceilings to
 * 124, then divides back to 1.24.
 */
using System;

namespace Utilities.Extensions
{
  public static class DecimalExtensions
  {
    public static decimal Ceiling(this decimal d, int decimalplaces)
    {
      var multiplyBy = (decimal) Math.Pow(10, decimalplaces);
      return Math.Ceiling(d * multiplyBy) / multiplyBy;
    }
  }
}
