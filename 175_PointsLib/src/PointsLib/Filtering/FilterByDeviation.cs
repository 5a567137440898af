/*
 * Holds a deviation threshold and a filter selection for laser points, and turns them into a
 * display string and a '#'-separated serialised string, and parses that form back into an
 * instance. CreateFromString builds an instance by setting both internal fields from parsed text.
 * SerialiseToString writes those fields in the same selection-then-threshold order that the parser
 * reads them. The explicit interface members forward to the public ones, so callers going through
 * IPointFilter or IPointFilter<a> get the same results.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;

using Microsoft.FSharp.Core;

using FParsec;

using LocalisationLib;

using MathsLib;

using PointsLib;


namespace PointsLib.Filtering
{
  [Serializable]
  public partial class FilterByDeviation<a> : IPointFilter<a> where a : ILaserPoint
  {
    /// <summary>
    /// Cutoff used together with filterSelection; it is written with six decimals when serialised
    /// and four when displayed, so a round trip keeps only six decimal places.
    /// </summary>
    internal double threshold;
    internal FilterSelection filterSelection;

    public string FilterName
      {
      get
        {
        return LocalisationLib.Filtering.FILTER_BY_DEVIATION;
        }
      }

    public string FilterState
      {
      get
        {
        // Formats the selection's display text, a space, then the threshold to four decimals; for
        // example, a threshold of 0.5 shows as '... 0.5000'.
        FSharpFunc<string, FSharpFunc<double, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<double, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<double, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, double>>("%s %.4f"));
        return FSharpFunc<string, double>.InvokeFast<string>(format, Filtering.filterSelectionDisplayString(this.filterSelection), this.threshold);
        }
      }

    public string SerialiseToString()
      {
        // Produces '#<type>#<selection>#<threshold>', where the type is the runtime
        // assembly-qualified name, including the generic argument, and %f writes the threshold
        // with six decimals, so 0.5 becomes 0.500000.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string, double>>("#%s#%s#%f"));
        return FSharpFunc<string, string>.InvokeFast<double, string>(format, base.GetType().AssemblyQualifiedName, FilterParsing.createFilterSelectionString(this.filterSelection), this.threshold);
      }

    public static FilterByDeviation<a> CreateFromString(string str)
      {
      // Grammar passed to parseFilter: skip '#', read a filter selection, skip '#', then read a
      // float; the resulting pair becomes the new filter's selection and threshold.
      return FilterParsing.parseFilter<Tuple<FilterSelection, double>, FilterByDeviation<a>>(FParsec.Primitives.op_DotGreaterGreaterDot<FilterSelection, Microsoft.FSharp.Core.Unit, double>(FParsec.Primitives.op_DotGreaterGreater<FilterSelection, Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>(FParsec.Primitives.op_GreaterGreaterDot<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit, FilterSelection>(CharParsers.skipString<Microsoft.FSharp.Core.Unit>("#"), FilterParsing.parseFilterSelection), CharParsers.skipString<Microsoft.FSharp.Core.Unit>("#")), CharParsers.pfloat<Microsoft.FSharp.Core.Unit>()), str, FSharpFunc<Tuple<FilterSelection, double>, FilterByDeviation<a>>.FromConverter((result) =>
        {
        FilterSelection filterSelection = result.Item1;
        return new FilterByDeviation<a>() { threshold = result.Item2, filterSelection = filterSelection };
        }));
      }

    /// <summary>
    /// Returns the same localised name as FilterName, for callers using the non-generic interface.
    /// </summary>
    string IPointFilter.FilterName
      {
        get
        {
          return LocalisationLib.Filtering.FILTER_BY_DEVIATION;
        }
      }

    string IPointFilter.FilterState
      {
        get
        {          
          return FilterState;
        }
      }

    /// <summary>
    /// Forwards to this class's public Filter, so both routes filter the same way.
    /// </summary>
    IEnumerable<a> IPointFilter<a>.Filter(IEnumerable<a> points)
      {
      return this.Filter(points);
      }

    string IPointFilter<a>.SerialiseToString()
      {
        return this.SerialiseToString();
      }
    }
}
