/*
 * Stores the calibrated result of a base calibrated point set as a plain I3DPointSet, set through
 * the overridden updateFromEnumerable hook and read back through calibratedSet.
 */
using System.Collections;
using System.Collections.Generic;

using MathsLib;

namespace PointsLib
{
    public class CalibatedPointSet3D<T> : BaseCalibatedPointSet3D<T> where T : IDeepCloneable3DCoordinate<T>
    {
        #region Backing fields
        private I3DPointSet<T> _calibrated_set;
        #endregion

        protected override I3DPointSet<T> calibratedSet
        {
            get => _calibrated_set;
            set => _calibrated_set = value;
        }

        public CalibatedPointSet3D(I3DPointSet<T> transformable_set) : base(transformable_set) { }

        #region Methods

        protected override void updateFromEnumerable(IEnumerable<T> points)
        {
            // Each update replaces the stored calibrated set; earlier points are discarded, not
            // merged.
            calibratedSet = points.AsI3DPointSet();

        }

        #endregion
    }
}
