/*
 * Keeps an untouched source point set and a 4x4 homogeneous transform, and exposes a derived set
 * made by applying that transform to the source points. Each setter (Scaling, RotationMatrix,
 * Translation, TransformationMatrix) edits the transform and then calls updateSet. updateSet
 * re-transforms the source points and hands them to the subclass through updateFromEnumerable. All
 * bounds, averages, enumeration and spatial partitioning then read from the subclass's
 * calibratedSet. The constructor calls updateSet before any derived constructor body runs, so a
 * subclass must accept updateFromEnumerable at that point.
 */
using PointsLib.DataStructures;
using MathsLib;
using System;
using System.Collections;
using System.Collections.Generic;
using static PointsLib._3DPointEnumerableExtensions;

namespace PointsLib
{
    public abstract class BaseCalibatedPointSet3D<T> : I3DCalibratedPointSet<T>
    where T : IDeepCloneable3DCoordinate<T>
    {
        /// <summary>
        /// Holds the last 3x3 matrix given to RotationMatrix. Scaling and TransformationMatrix do
        /// not touch it, so it can differ from the upper-left block of _transform.
        /// </summary>
        private RealMatrix _rotation_matrix;
        private RealMatrix _transform;
        private I3DPointSet<T> _original_set;
        /// <summary>
        /// The transformed set that the subclass builds inside updateFromEnumerable; every
        /// statistic, Count and enumeration below delegates to it.
        /// </summary>
        protected abstract I3DPointSet<T> calibratedSet { get; set; }
        protected abstract void updateFromEnumerable(IEnumerable<T> points);
        public double MinX => calibratedSet.MinX;
        public double MaxX => calibratedSet.MaxX;
        public double MinY => calibratedSet.MinY;
        public double MaxY => calibratedSet.MaxY;
        public double MinZ => calibratedSet.MinZ;
        public double MaxZ => calibratedSet.MaxZ;
        public double MeanX => calibratedSet.MeanX;
        public double MeanY => calibratedSet.MeanY;
        public double MeanZ => calibratedSet.MeanZ;
        public double MedianX => calibratedSet.MedianX;
        public double MedianY => calibratedSet.MedianY;
        public double MedianZ => calibratedSet.MedianZ;
        public Angle MinTheta => calibratedSet.MinTheta;
        public Angle MaxTheta => calibratedSet.MaxTheta;
        public Angle MinPhi => calibratedSet.MinPhi;
        public Angle MaxPhi => calibratedSet.MaxPhi;
        public int Count => calibratedSet.Count;
        public double Scaling
        {
            // Uses the determinant of the whole 4x4 matrix. While the bottom row stays 0,0,0,1,
            // this equals the determinant of the upper-left 3x3 block.
            get => _transform.Determinant();
            set
            {
                // A current determinant of zero makes this division give an infinite or NaN ratio.
                var ratio = value / _transform.Determinant();
                // Signed cube root, because Math.Pow returns NaN for a negative base with a
                // fractional exponent. Example: an identity transform (determinant 1) set to 8
                // gives ratio 8 and factor 2.
                var factor = ratio < 0 ? -Math.Pow(-ratio, 1.0 / 3.0) : Math.Pow(ratio, 1.0 / 3.0);
                // Only the three diagonal entries are multiplied; off-diagonal terms and the
                // translation column are left as they are. In the identity example the diagonal
                // becomes 2, so the determinant becomes 8.
                _transform[0, 0] = _transform[0, 0] * factor;
                _transform[1, 1] = _transform[1, 1] * factor;
                _transform[2, 2] = _transform[2, 2] * factor;
                updateSet();
            }
        }
        public RealMatrix RotationMatrix
        {
            get => _rotation_matrix;
            set
            {
                // The value must be non-null, have 3 rows and be square, so only a 3x3 matrix is
                // accepted.
                if (value == null) { throw new ArgumentNullException(nameof(value)); }
                if (value.Rows != 3 || !value.IsSquare) { throw new ArgumentException(nameof(value)); }
                // Overwrites the whole upper-left block, which discards any earlier Scaling, but
                // keeps the translation column.
                _transform[0, 0] = value[0, 0];
                _transform[0, 1] = value[0, 1];
                _transform[0, 2] = value[0, 2];
                _transform[1, 0] = value[1, 0];
                _transform[1, 1] = value[1, 1];
                _transform[1, 2] = value[1, 2];
                _transform[2, 0] = value[2, 0];
                _transform[2, 1] = value[2, 1];
                _transform[2, 2] = value[2, 2];
                _rotation_matrix = value;
                updateSet();
            }
        }

        public Vector3d Translation
        {
            // The translation lives in column 3, rows 0 to 2. A new vector is built on every read.
            get => new Vector3d(_transform[0, 3], _transform[1, 3], _transform[2, 3]);
            set
            {
                if (value == null) { throw new ArgumentNullException(nameof(value)); }
                _transform[0, 3] = value.X;
                _transform[1, 3] = value.Y;
                _transform[2, 3] = value.Z;
                updateSet();
            }
        }
        public RealMatrix TransformationMatrix
        {
            get => _transform;
            set
            {
                // Only the size is checked here; the 4x4 matrix replaces the whole transform,
                // including rotation and scaling.
                if (value.Rows != 4) { throw new ArgumentException(nameof(value)); }
                if (value.Columns != 4) { throw new ArgumentException(nameof(value)); }
                _transform = value;
                updateSet();
            }
        }
        public I3DPointSet<T> UncalibratedSet => _original_set;
        /// <summary>
        /// Starts from identity rotation and transform, so the first updateSet passes the source
        /// points through untransformed.
        /// </summary>
        protected BaseCalibatedPointSet3D(I3DPointSet<T> transformable_set)
        {
            _original_set = transformable_set;
            _rotation_matrix = RealMatrix.CreateIdentity(3);
            _transform = RealMatrix.CreateIdentity(4);
            updateSet();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return calibratedSet.GetEnumerator();
        }
        public IEnumerator<T> GetEnumerator()
        {
            return calibratedSet.GetEnumerator();
        }

        public ISpatialTree<T> SpatiallyPartionAtScale(double scale)
        {
            return calibratedSet.SpatiallyPartionAtScale(scale);
        }

        private void updateSet()
        {
            var set = (IEnumerable<T>)_original_set;
            // For an exact identity, TransformBy is skipped and the subclass receives the source
            // sequence itself.
            var transformed_points = isTransformationIdentity() ? set : set.TransformBy(_transform);
            updateFromEnumerable(transformed_points);
        }
        /// <summary>
        /// Uses exact equality, so any rounding residue makes the matrix count as non-identity and
        /// the points are transformed.
        /// </summary>
        private bool isTransformationIdentity()
        {
            if (TransformationMatrix[0, 0] == 1 &&
                TransformationMatrix[0, 1] == 0 &&
                TransformationMatrix[0, 2] == 0 &&
                TransformationMatrix[0, 3] == 0 &&

                TransformationMatrix[1, 0] == 0 &&
                TransformationMatrix[1, 1] == 1 &&
                TransformationMatrix[1, 2] == 0 &&
                TransformationMatrix[1, 3] == 0 &&

                TransformationMatrix[2, 0] == 0 &&
                TransformationMatrix[2, 1] == 0 &&
                TransformationMatrix[2, 2] == 1 &&
                TransformationMatrix[2, 3] == 0 &&

                TransformationMatrix[3, 0] == 0 &&
                TransformationMatrix[3, 1] == 0 &&
                TransformationMatrix[3, 2] == 0 &&
                TransformationMatrix[3, 3] == 1
                ) return true;

            return false;
        }
    }
}
