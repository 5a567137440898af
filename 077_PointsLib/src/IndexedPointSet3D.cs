/*
 * Point set that snapshots its input into an ImmutableArray, keeping order and duplicates. Points
 * can then be read by position, and Count is the array length.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace PointsLib
{
    public class IndexedPointSet3D<T> : BasePointSet3D<T>, I3DIndexedPointSet<T> where T : I3DCoordinate
    {
        private ImmutableArray<T> _list_of_records;

        protected override IEnumerable<T> PointRecords
        {
            get { return _list_of_records; }
        }

        public T this[int idx] => _list_of_records[idx];

        public override int Count
        {
            get { return _list_of_records.Length; }
        }

        public IndexedPointSet3D(IEnumerable<T> point_records)
        {
            if (point_records == null)
                throw new System.ArgumentNullException(nameof(point_records));

            // The input is enumerated once here, so later changes to the source do not affect this
            // set.
            _list_of_records = ImmutableArray.ToImmutableArray<T>(point_records);
        }
    }
}
