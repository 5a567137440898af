/*
 * Stores values keyed by a 3D point's coordinates rather than by the point object. Each point is
 * reduced to a tuple of its X, Y and Z doubles, and that tuple is the key in the internal
 * dictionary. Two distinct point objects with identical coordinates therefore reach the same
 * entry.
 */
using System;
using System.Collections.Generic;

namespace PointsLib
{
    [Serializable]
    public class CoordinateDictionaryByValue<a>
    {
        /// <summary>
        /// Tuple keys match on exact double equality, so coordinates differing only by rounding are
        /// separate keys.
        /// </summary>
        internal Dictionary<Tuple<double, double, double>, a> valuesByCoordinate;

        internal Tuple<double, double, double> asTuple(I3DCoordinate point)
        {
            return Tuple.Create(point.X, point.Y, point.Z);
        }

        internal Tuple<Tuple<double, double, double>, b> asTuplePair<b>(I3DCoordinate point, b value)
        {
            return Tuple.Create(this.asTuple(point), value);
        }

        public void Add(Tuple<I3DCoordinate, a> pair)
        {
            var tuplePair = this.asTuplePair(pair.Item1, pair.Item2);
            // Dictionary.Add throws if an entry with the same coordinates already exists.
            this.valuesByCoordinate.Add(tuplePair.Item1, tuplePair.Item2);
        }

        public bool ContainsKey(I3DCoordinate point)
        {
            return this.valuesByCoordinate.ContainsKey(this.asTuple(point));
        }

        public a Item(I3DCoordinate point)
        {
            return this.valuesByCoordinate[this.asTuple(point)];
        }

        public Tuple<bool, a> TryGetValue(I3DCoordinate point)
        {
            var tup = this.asTuple(point);
            a value;
            // When nothing matches, the pair is (false, default value of a).
            bool found = this.valuesByCoordinate.TryGetValue(tup, out value);
            return Tuple.Create(found, value);
        }
    }
}
