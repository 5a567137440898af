using System.Reflection;
using System.Collections.Generic;

namespace Utilities.Extensions
{
  public class Variance
  {
    public string Prop { get; set; }

    public object valA { get; set; }

    public object valB { get; set; }
  }

  public static class TExtensions
  {
    /// <summary>
    /// Compares only the public instance fields of val1's runtime type; properties are not
    /// compared. Prop holds the field name, valA the value from val1 and valB the value from val2.
    /// </summary>
    public static List<Variance> DetailedCompare<T>(this T val1, T val2)
    {
      var variances = new List<Variance>();

      FieldInfo[] fi = val1.GetType().GetFields();

      foreach (var f in fi)
      {
        var v = new Variance();
        v.Prop = f.Name;
        v.valA = f.GetValue(val1);
        v.valB = f.GetValue(val2);

        // The static Equals handles nulls and uses the values' own Equals. For example, boxed 1
        // and boxed 1 are equal.
        if (!Equals(v.valA, v.valB))
        {
          variances.Add(v);
        }
      }

      return variances;
    }

    public static bool DetailedEquals<T>(this T val1, T val2)
    {
      // True when no public field differs.
      return val1.DetailedCompare(val2)?.Count == 0;
    }
  }
}
