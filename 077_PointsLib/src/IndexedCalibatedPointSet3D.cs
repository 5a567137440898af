/*
 * Indexed form of the calibrated point set. The calibrated result is held as an
 * I3DIndexedPointSet, so points can be read by position through the indexer. updateFromEnumerable
 * converts the incoming points and stores them through the type-checking setter.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PointsLib
{
    public class IndexedCalibatedPointSet3D<T> : BaseCalibatedPointSet3D<T>, I3DIndexedCalibratedPointSet<T> where T : IDeepCloneable3DCoordinate<T>
    {
        #region Backing fields
        private I3DIndexedPointSet<T> _calibrated_set;
        #endregion

        #region Properties
        public T this[int idx] => _calibrated_set[idx];
        #endregion

        protected override I3DPointSet<T> calibratedSet
        {
            get => _calibrated_set;
            set
            {
                // Only indexed sets are accepted. Any other I3DPointSet, and null as well, throws
                // InvalidOperationException, because the indexer reads from _calibrated_set by
                // position.
                if (!(value is I3DIndexedPointSet<T>))
                    throw new InvalidOperationException();

                _calibrated_set = value as I3DIndexedPointSet<T>;
            }
        }

        public IndexedCalibatedPointSet3D(I3DIndexedPointSet<T> transformable_set) : base(transformable_set) { }

        #region Methods


        protected override void updateFromEnumerable(IEnumerable<T> points)
        {
            // The converted set goes through the setter's type check like any other assignment.
            calibratedSet = points.AsI3DIndexedPointSet();

        }

        #endregion
    }
}
