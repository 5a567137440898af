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
    /// Compares only the public instance fields of first's runtime type; properties are not
    /// compared. Prop holds the field name, valA the value from first and valB the value from second.
    /// </summary>
    public static List<Variance> DetailedCompare<T>(this T first, T second)
    {
      var variances = new List<Variance>();

      FieldInfo[] fi = first.GetType().GetFields();

      foreach (var f in fi)
      {
        var v = new Variance();
        v.Prop = f.Name;
        v.valA = f.GetValue(first);
        v.valB = f.GetValue(second);

        // The static Equals handles nulls and uses the values' own Equals. For example, boxed 1
        // and boxed 1 are equal.
        if (!Equals(v.valA, v.valB))
        {
          variances.Add(v);
        }
      }

      return variances;
    }

    public static bool DetailedEquals<T>(this T first, T second)
    {
      // True when no public field differs.
      return first.DetailedCompare(second)?.Count == 0;
    }
  }
}
