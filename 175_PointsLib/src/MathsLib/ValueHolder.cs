/*
 * Holds values under keys in a dictionary and looks them up, reporting a missing key as an F#
 * option.
 */
using Microsoft.FSharp.Core;
using PointsLib.Maths;
using PointsLib.Utility;
using System.Collections.Generic;

namespace MathsLib
{
    // Summary:
    //     Class for holding keyed values.
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public class ValueHolder<TKey, TValue>
    {
        internal Dictionary<TKey, TValue> values;

        // Summary:
        //     Get a keyed item.
        public FSharpOption<TValue> Value(TKey key)
        {
            TValue value;
            value = default;
            // A found key gives Some(value); a missing key gives null, which F# reads as None.
            return values.TryGetValue(key, out value)
                ? new FSharpOption<TValue>(value)
                : null;
        }
    }
}
