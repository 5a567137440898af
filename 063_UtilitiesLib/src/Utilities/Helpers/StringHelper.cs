using System;
using System.Linq;

namespace Utilities.Helpers
{
  public static class StringHelper
  {
    /// <summary>
    /// Return the decimal part of a number, in string form
    /// </summary>
    /// <param name="decimalNumber">A decmal number to get the decimal part of (must contain a '.')</param>
    /// <returns>The decimal part of the supplied number</returns>
    public static string DigitsAfterDecimalPoint(string decimalNumber)
    {
      // Without a '.', the whole input comes back unchanged, not an empty string.
      if (!decimalNumber.Contains('.'))
      {
        return decimalNumber;
      }
      // Splits at the first '.'. For example, "12.345" gives "345".
      var startOfDecimalPart = decimalNumber.IndexOf('.') + 1;
      return decimalNumber.Substring(startOfDecimalPart, decimalNumber.Length - startOfDecimalPart);
    }
  }
}
