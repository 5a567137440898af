/*
 * Parses a string into a requested type and reports success plus an error message instead of
 * throwing. The generic overloads pass typeof(T) to the Type overload. Blank input yields the
 * type's default. String, int, double, bool and byte values are parsed with the given or current
 * culture where a format applies, and any other type is reported as unrecognised.
 */
using System;
using System.Linq.Expressions;
using Utilities.Extensions;
namespace Utilities.Parsers
{
  public static class GenericParsers
  {
    public static bool GenericParserValidateType<T>(string value, out string errorMessage, bool areNullsAllowed = true)
    {
      return GenericParser(value, typeof(T), out _, out errorMessage, areNullsAllowed);
    }

    public static bool GenericParser<T>(string value, out T parsedOutput, out string errorMessage, bool areNullsAllowed = true)
    {
      var ret = GenericParser(value, typeof(T), out var parsedObject, out errorMessage, areNullsAllowed);
      // Blank input for int? leaves a null output, which casts to T as null.
      parsedOutput = (T)parsedObject;
      return ret;
    }

    public static bool GenericParser(string value, Type valueType, out object parsedOutput, out string errorMessage, bool areNullsAllowed = true, IFormatProvider format = null)
    {
      bool successful = false;

      // Fall back to the current culture when no format is given.
      IFormatProvider currentFormat = format ?? System.Threading.Thread.CurrentThread.CurrentCulture;

      errorMessage = null;

      // Check if empty
      if (string.IsNullOrWhiteSpace(value))
      {
        // For int? the default is null, for int it is 0, so parsedOutput is set before the success
        // decision below.
        parsedOutput = valueType.GetDefault();

        // When areNullsAllowed is false, blank input fails for every type, including string.
        if (!areNullsAllowed)
        {
          successful = false;
          errorMessage = "Value cannot be null";
        }
        else if (!valueType.IsValueType || Nullable.GetUnderlyingType(valueType) != null)
        {
          // Reference types and Nullable<T> accept blank input. "" as int? succeeds with null,
          // while "" as int falls through to the failure branch.
          successful = true;
        }
        else
        {
          successful = false;
          errorMessage = "Value cannot be null";
        }
      }
      // Parse it.
      else if (valueType == typeof(string))
      {
        successful = true;
        parsedOutput = Convert.ChangeType(value, valueType);
      }
      else if (valueType == typeof(int?) || valueType == typeof(int))
      {
        successful = int.TryParse(value, System.Globalization.NumberStyles.Integer, currentFormat, out int parsedResult);
        // Value gives back the parsed int boxed; a failed parse still outputs 0 alongside the
        // false result.
        parsedOutput = Expression.Constant(parsedResult, valueType).Value;
        if (!successful)
        {
          errorMessage = "Value must be an integer";
        }
      }
      else if (valueType == typeof(double?) || valueType == typeof(double))
      {
        // NumberStyles.Float allows a sign, decimal point and exponent, such as "-1.5e3", but not
        // thousands separators.
        successful = double.TryParse(value, System.Globalization.NumberStyles.Float, currentFormat, out double parsedResult);
        parsedOutput = Expression.Constant(parsedResult, valueType).Value;

        if (!successful)
        {
          errorMessage = "Value must be a double";
        }
      }
      else if (valueType == typeof(bool?) || valueType == typeof(bool))
      {
        // bool.TryParse takes no format provider and accepts "true" or "false" in any letter case.
        successful = bool.TryParse(value, out bool parsedResult);
        parsedOutput = Expression.Constant(parsedResult, valueType).Value;

        if (!successful)
        {
          errorMessage = "Value must be a boolean";
        }
      }
      else if (valueType == typeof(Byte?) || valueType == typeof(byte?) || valueType == typeof(byte) || valueType == typeof(byte?))
      {
        // Numbers outside 0 to 255 fail to parse and return false.
        successful = byte.TryParse(value, System.Globalization.NumberStyles.Number, currentFormat, out byte parsedResult);
        parsedOutput = Expression.Constant(parsedResult, valueType).Value;

        if (!successful)
        {
          errorMessage = "Value must be a byte in an decimal number style";
        }
      }
      else
      {
        // Unrecognised types still receive their default, so the generic overload's cast to T does
        // not fail for them.
        parsedOutput = valueType.GetDefault();
        successful = false;
        errorMessage = "Type not recognised";
      }

      return successful;
    }
  }
}
