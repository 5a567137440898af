using System;
using System.Collections.Generic;
using MathsLib;
namespace PointsLib.Monitoring.Technical
{
    /// <summary>
    /// A point set which maps a reference point to a displaced point
    /// </summary>
    public class DisplacedPointSet : BasePointSet3D<IDisplacedPoint>, IDisplacedPointSet<IDisplacedPoint>
    {
        /// <summary>
        /// Keys are the reference points and values their displaced points; the dictionary is used
        /// as given, not copied, so outside changes show up here.
        /// </summary>
        IDictionary<IMonitorable, IDisplacedPoint> _displaced_point_dictionary;

        /// <summary>
        /// Creates a new displaced point set
        /// </summary>
        /// <param name="displaced_point_dictionary">The displaced point dictionary to use as a basis for the new point set</param>
        public DisplacedPointSet(IDictionary<IMonitorable, IDisplacedPoint> displaced_point_dictionary)
        {
            this._displaced_point_dictionary = displaced_point_dictionary;
        }

        /// <summary>
        /// The points of the point set
        /// </summary>
        protected override IEnumerable<IDisplacedPoint> PointRecords
        {
            get { return _displaced_point_dictionary.Values; }
        }

        /// <summary>
        /// Checks whether a reference point is in the displaced point set
        /// </summary>
        /// <param name="reference_point">The reference point to check</param>
        /// <returns></returns>
        public bool ContainsReference(IMonitorable reference_point)
        {
            return _displaced_point_dictionary.ContainsKey(reference_point);
        }

        /// <summary>
        /// Maps a monitoring point onto its corresponding displaced point
        /// </summary>
        /// <param name="reference_point"></param>
        /// <returns></returns>
        public IDisplacedPoint Map(IMonitorable reference_point)
        {
            if (reference_point == null) { throw new ArgumentNullException("reference_point"); }
            // A missing reference is reported as invalid displacement data rather than the
            // dictionary's own KeyNotFoundException.
            if (!_displaced_point_dictionary.ContainsKey(reference_point)) { throw new InvalidDisplacementDataException(); }
            return _displaced_point_dictionary[reference_point];
        }

        /// <summary>
        /// Returns the number of points in the point set
        /// </summary>
        public override int Count
        {
            // Count follows the dictionary, so it counts one entry per reference point.
            get { return _displaced_point_dictionary.Count; }
        }

        /// <summary>
        /// Returns the reference points present in the point set
        /// </summary>
        public IEnumerable<IMonitorable> ReferencePoints
        {
            get { return _displaced_point_dictionary.Keys; }
        }
    }
}
