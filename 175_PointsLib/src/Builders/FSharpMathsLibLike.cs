/*
 * Builds dictionaries from sequences of pairs and wraps displaced points in a container keyed by
 * each point's reference point. ofSeq pairs every point with its ReferencePoint, customDict loads
 * those pairs into a Dictionary, and the result is handed to ContainerDisplacedPointSet3D. The two
 * helper function objects do two jobs: one maps coordinate/value pairs to pairs keyed by a tuple
 * of three doubles, and the other adds such pairs to a captured dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using MathsLib;
using PointsLib;
using PointsLib.Monitoring;
using Tuple = System.Tuple;

namespace Builders
{
    internal static class CoordinateDictionaryHelpers
    {
        [Serializable]
        internal sealed class TuplePairMapper<a> : FSharpFunc<Tuple<I3DCoordinate, a>, Tuple<Tuple<double, double, double>, a>>
        {
            /// <summary>
            /// No constructor sets this field, so it must be assigned before Invoke is called; the
            /// coordinate and value are passed through its asTuplePair.
            /// </summary>
            public CoordinateDictionaryByValue<a> @this;

            public override Tuple<Tuple<double, double, double>, a> Invoke(Tuple<I3DCoordinate, a> coordinateAndValue)
            {
                I3DCoordinate coordinate = coordinateAndValue.Item1;
                a value = coordinateAndValue.Item2;
                return @this.asTuplePair(coordinate, value);
            }
        }

        [Serializable]
        internal sealed class DictionaryAddFunction<a> : FSharpFunc<Tuple<Tuple<double, double, double>, a>, Unit>
        {
            public Dictionary<Tuple<double, double, double>, a> objectArg;

            internal DictionaryAddFunction(Dictionary<Tuple<double, double, double>, a> objectArg)
            {
                this.objectArg = objectArg;
            }

            public override Unit Invoke(Tuple<Tuple<double, double, double>, a> keyAndValue)
            {
                Tuple<double, double, double> key = keyAndValue.Item1;
                a value = keyAndValue.Item2;
                // Dictionary.Add throws ArgumentException if the key is already present, so a
                // duplicate coordinate tuple stops the iteration.
                objectArg.Add(key, value);
                return null;
            }
        }
    }
}

namespace PointsLib
{
    [RequireQualifiedAccess]
    public static class DisplacedPointSet3D
    {
        /// <summary>
        /// Convert an IEnumerable of tuples to an IDictionary.
        /// </summary>
        internal static IDictionary<a, b> customDict<a, b>(IEnumerable<Tuple<a, b>> seqT)
        {
            // Presizes the dictionary when the input reports a count through ICollection or
            // IReadOnlyCollection; any other input starts with the default capacity.
            Dictionary<a, b> dictionary = (seqT is ICollection<Tuple<a, b>> ? new Dictionary<a, b>(((ICollection<Tuple<a, b>>) seqT).Count) : (!(seqT is IReadOnlyCollection<Tuple<a, b>>) ? new Dictionary<a, b>() : new Dictionary<a, b>(((IReadOnlyCollection<Tuple<a, b>>) seqT).Count)));
            SeqModule.Iterate(FSharpFunc<Tuple<a, b>, Unit>.FromConverter(pair =>
            {
                // Add rejects a repeated key with ArgumentException, so the first items of the
                // pairs must be distinct under the key type's equality.
                dictionary.Add(pair.Item1, pair.Item2);
                return null;
            }), seqT);
            return dictionary;
        }

        /// <summary>
        /// Create a displaced points container.
        /// </summary>
        /// <param name="points">The discrete displaced points, as a concrete implementation or </param>
        /// <returns>An IDisplacedPointSet3d. This uses a more general interface that allows future variation. However, but this function 
        /// produces a ContainerDisplacedPointSet3D<a> type, which is a specific implementation that includes extra methods.</returns>
        public static IDisplacedPointSet<a> ofSeq<a>(IEnumerable<a> points) where a : IDisplacedPoint
        {
            Tuple<IMonitorable, a>[] mapped;
            // Arrays take a direct loop that fills a result array of the same length. Any other
            // sequence is mapped lazily and then copied into an array.
            if (points is a[])
            {
                var array = (a[]) points;

                if (array == null) throw new ArgumentNullException(nameof(array));
                Tuple<IMonitorable, a>[] result = new Tuple<IMonitorable, a>[array.Length];
                for (int i = 0; i < result.Length; ++i)
                {
                    result[i] = new Tuple<IMonitorable, a>(array[i].ReferencePoint, array[i]);
                }
                mapped = result;
            }
            else
            {
                mapped = ArrayModule.OfSeq(SeqModule.Map(FSharpFunc<a, Tuple<IMonitorable, a>>.FromConverter(pt => new Tuple<IMonitorable, a>(pt.ReferencePoint, pt)), points));
            }
            
            // The keys are the reference points, so two points that share a ReferencePoint make
            // customDict throw.
            return new ContainerDisplacedPointSet3D<a>(customDict(mapped));
        }
    }
}
