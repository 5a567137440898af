/*
 * Keeps only laser points whose echo belongs to a chosen set, and serialises that choice to and
 * from text. The same echoes are held in two forms: echos, in parsed order, is used when writing
 * the serialised form, and echoSet is used for membership tests in Filter and for the display
 * state. CreateFromString fills both from one parsed list, so an instance built any other way must
 * keep the two in step. The explicit interface members forward to the public ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Runtime.CompilerServices;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using FParsec;

using LocalisationLib;

using MathsLib;

using PointsLib;


namespace PointsLib.Filtering
{
  [Serializable]
  public partial class FilterByEcho<a> : IPointFilter<a> where a : ILaserPoint
  {
    /// <summary>
    /// Echoes in the order and number they were parsed, so '[3][1][3]' keeps all three; this is a
    /// lazy projection of the parsed list and is enumerated again on each serialisation.
    /// </summary>
    internal IEnumerable<LaserEcho> echos;
    /// <summary>
    /// Deduplicated copy of echos used for lookups; an F# set iterates in comparison order, so its
    /// order can differ from echos.
    /// </summary>
    internal FSharpSet<LaserEcho> echoSet;
    

    public IEnumerable<a> Filter(IEnumerable<a> points)
      {
      // SeqModule.Filter is lazy and keeps input order: each point is tested only when the result
      // is enumerated, and the test reads this.echoSet at that moment.
      return Microsoft.FSharp.Collections.SeqModule.Filter<a>(FSharpFunc<a, bool>.FromConverter((point) =>
        {
          LaserEcho echo = point.Echo;
          int echoValue = (int)echo;
          bool isKnownEcho;
          // Only the integer echo values 0 to 5 count as known; any other integer cast to
          // LaserEcho is dropped, even if echoSet contains it.
          switch (echoValue)
            {
            case (0):
              isKnownEcho = true;;
              break;
            case (1):
              isKnownEcho = true;;
              break;
            case (2):
              isKnownEcho = true;;
              break;
            case (3):
              isKnownEcho = true;;
              break;
            case (4):
              isKnownEcho = true;;
              break;
            case (5):
              isKnownEcho = true;;
              break;
            default:
              isKnownEcho = false;;
              break;
            }
          bool isSelected;
          if (isKnownEcho)
            {
            // A known echo survives only if echoSet contains it, so an empty set removes every
            // point.
            isSelected = echoSet.Contains(echo);
            }
          else
            {
            isSelected = false;
            }
          bool keep;
          if (isSelected)
            {
            keep = true;
            }
          else
            {
            keep = false;
            }
          return keep;
        }), points);
      }

    public string FilterName
      {
      get
        {
        return LocalisationLib.Filtering.FILTER_BY_ECHO;
        }
      }

    public string FilterState
      {
      get
        {
        // Joins each echo's ToString text in set order with no separator, so two echoes give their
        // two names run together.
        FSharpSet<LaserEcho> echolist = this.echoSet;
        return string.Concat(Microsoft.FSharp.Collections.SeqModule.Map<LaserEcho, string>(FSharpFunc<LaserEcho, string>.FromConverter((echo) =>
          {
            return string.Concat(echo);
          }), echolist));
        }
      }

    public string SerialiseToString()
      {
      // Writes each echo as its integer value in brackets, so echo values 1 and 3 become '[1][3]'.
      FSharpFunc<int, string> indexFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>("[%d]"));
      string name = Microsoft.FSharp.Core.StringModule.Concat("", Microsoft.FSharp.Collections.SeqModule.Map<LaserEcho, string>(FSharpFunc<LaserEcho, string>.FromConverter((echo) => indexFormat.Invoke((int)echo)), echos));
      FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("#%s#%s"));
      // The result is '#<type>#' followed by the bracket list; with no echoes, the string ends in
      // the bare second '#'.
      return FSharpFunc<string, string>.InvokeFast<string>(format, base.GetType().AssemblyQualifiedName, name);
      }

    public static FilterByEcho<a> CreateFromString(string str)
      {
      // Grammar: skip '#', then read zero or more '[int]' groups; because 'many' accepts none, the
      // list can be empty, and that gives a filter that keeps nothing. The C# cast to LaserEcho
      // does not check its range, so out-of-range integers parse but never match in Filter.
      return FilterParsing.parseFilter<FSharpList<int>, FilterByEcho<a>>(FParsec.Primitives.op_GreaterGreaterDot<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit, FSharpList<int>>(CharParsers.skipString<Microsoft.FSharp.Core.Unit>("#"), FParsec.Primitives.many<int, Microsoft.FSharp.Core.Unit>(FParsec.Primitives.op_DotGreaterGreater<int, Microsoft.FSharp.Core.Unit, string>(FParsec.Primitives.op_GreaterGreaterDot<string, Microsoft.FSharp.Core.Unit, int>(CharParsers.pstring<Microsoft.FSharp.Core.Unit>("["), CharParsers.pint32<Microsoft.FSharp.Core.Unit>()), CharParsers.pstring<Microsoft.FSharp.Core.Unit>("]")))), str, FSharpFunc<FSharpList<int>, FilterByEcho<a>>.FromConverter((echolist) =>
        {
        IEnumerable<LaserEcho> parsedEchos = echolist.Select((i) =>
          {
              return (LaserEcho)i;
          });
        // Both fields come from the same sequence, so duplicates remain in echos but collapse into
        // one entry in echoSet.
        return new FilterByEcho<a>() { echos = parsedEchos, echoSet = new FSharpSet<LaserEcho>(parsedEchos) };
        }));
      }

    string IPointFilter.FilterName
      {
        get
        {
          return LocalisationLib.Filtering.FILTER_BY_ECHO;
        }
      }

    string IPointFilter.FilterState
      {
        get
        {
          return this.FilterState;
        }
      }

    /// <summary>
    /// Forwards to the public Filter, so interface callers get the same lazy, order-preserving
    /// result.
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
