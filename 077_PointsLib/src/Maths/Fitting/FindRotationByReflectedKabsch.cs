using PointsLib;
using MathsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Maths.Fitting
{
    /// <summary>
    /// Solves rotation by SVD - see: https://en.wikipedia.org/wiki/Kabsch_algorithm 
    /// </summary>
    public class FindRotationByReflectedKabsch
    {
        #region Constructors
        /// <summary>
        /// Constructor. NB: works on dictionary of 3d points
        /// </summary>
        /// <param name="mapPointToControl"></param>
        public FindRotationByReflectedKabsch(IDictionary<I3DCoordinate, I3DCoordinate> mapPointToControl)
        {
            if (mapPointToControl == null) { throw new ArgumentNullException(nameof(mapPointToControl)); }
            _mapPointToControl = mapPointToControl;

            // augment points to remove duplicate solutions

            // form matrix with 3d point captured by row
            double[,] arr1 = _mapPointToControl.Keys.SelectMany(pt => new List<I3DCoordinate>() { pt, CoordinateFactory.Create3DCartesian(-pt.X, -pt.Y, -pt.Z) }).SelectMany(pt => new double[] { pt.X, pt.Y, pt.Z }).To2DArray(3);
            _set1 = new RealMatrix(arr1);

            // form matrix with 3d point captured by row
            double[,] arr2 = _mapPointToControl.Values.SelectMany(pt => new List<I3DCoordinate>() { pt, CoordinateFactory.Create3DCartesian(-pt.X, -pt.Y, -pt.Z) }).SelectMany(pt => new double[] { pt.X, pt.Y, pt.Z }).To2DArray(3);
            // Rows must line up one to one with _set1, since each key row pairs with its value
            // row.
            _set2 = new RealMatrix(arr2);
        }
        #endregion Constructors

        #region Fitting
        /// <summary>
        /// Computes the rotation matrix for the underlying points
        /// Implemented Rotation fitting method using Singular Value Decomposition (SVD)
        /// </summary>
        /// <param name="auto_update_set1"></param>
        /// <returns></returns>
        public RealMatrix computeRotationMatrix(bool auto_update_set1 = false)
        {
            // SVD
            var svd = (_set1.Transpose * _set2).GetSingularValueDecomposition();
            // reflection correctoin
            var d = (svd.RightSingularVectors * svd.LeftSingularVectors).Determinant() < 0.0 ? -1 : 1;
            RealMatrix correction = RealMatrix.CreateDiagonalMatrix(new double[] { 1, 1, d });
            //computation of the transformation
            RealMatrix rotation = svd.RightSingularVectors * correction * svd.LeftSingularVectors.Transpose;
            if (auto_update_set1)
            {
                // set1 is transform to set2
                double[,] arr1 = _mapPointToControl.Keys.SelectMany(pt => new List<I3DCoordinate>() { CoordinateExtensions.RotateBy(pt, rotation), CoordinateExtensions.RotateBy(CoordinateFactory.Create3DCartesian(-pt.X, -pt.Y, -pt.Z), rotation) }).SelectMany(pt => new double[] { pt.X, pt.Y, pt.Z }).To2DArray(3);
                _set1 = new RealMatrix(arr1);
            }

            // give some debug
            System.Console.WriteLine(rotation.ToString());
            return rotation;
        }
        #endregion Fitting

        #region Encapsulated data
        /// <summary>
        /// Stored data store for reference and target points as n-vectors
        /// </summary>
        private RealMatrix _set1;
        /// <summary>
        /// Stored data store for reference and target points as n-vectors
        /// </summary>
        private RealMatrix _set2;
        /// <summary>
        /// Stored data store for mapping reference points to sampled points
        /// </summary>
        private IDictionary<I3DCoordinate, I3DCoordinate> _mapPointToControl;
        /// <summary>
        /// Stored data store for rotation
        /// </summary>
        private RealMatrix _rot;
        #endregion Encapsulated data
    }
}
