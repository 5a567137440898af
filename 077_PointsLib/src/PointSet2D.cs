/*
 * 2D point set that stores its input in a HashSet. Points equal under the type's equality are kept
 * once, and Count is the number of distinct points.
 */
using System.Collections.Generic;

namespace PointsLib
{
    public class PointSet2D<T> : BasePointSet2D<T> where T : I2DCoordinate
    {
        private HashSet<T> _set_of_records;

        protected override IEnumerable<T> PointRecords
        {
            get { return _set_of_records; }
        }

        public override int Count
        {
            get { return _set_of_records.Count; }
        }


        public PointSet2D(IEnumerable<T> point_records)
        {
            if (point_records == null)
                throw new System.ArgumentNullException(nameof(point_records));

            // Enumeration follows the HashSet's order, not the input order.
            _set_of_records = new HashSet<T>(point_records);
        }
    }
}
