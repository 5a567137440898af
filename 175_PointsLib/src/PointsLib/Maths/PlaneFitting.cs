/*
 * Fits a plane to a set of 3D points by finding the centred points' direction of least spread and
 * using it as the normal. Both public entry points reject sets of fewer than three points. They
 * raise through the reflective exception helper, passing the point set as a named quotation.
 * FitPlaneToPoints calls FitNormalToPoints, which calls fit3d, and then anchors the plane at the
 * mean point.
 */
namespace PointsLib.Maths {
  using MathsLib;
  using System.Collections.Generic;
  using System.Linq;
  using Microsoft.FSharp.Quotations;
  using PointsLib.Utility;

  public static partial class PlaneFitting {
    /// <summary>
    /// The switch sends counts 0, 1 and 2 to the exception. Any count of 3 or more goes to fit3d.
    /// </summary>
    public static Vector3d FitNormalToPoints<T>(I3DPointSet<T> pointset) where T : I3DCoordinate {
      switch (pointset.Count) {
      case 0:
      case 1:
      case 2:
        return ReflectionUtils.raiseReflectiveArgumentException<Vector3d>(QuotePointset(pointset), "Calculating normal requires at least 3 points");
      default:
        return fit3d(pointset);
      }
    }

    /// <summary>
    /// The normal comes from the fit, and the plane's anchor point is the set's MeanX, MeanY and
    /// MeanZ.
    /// </summary>
    public static Plane FitPlaneToPoints<T>(I3DPointSet<T> pointset) where T : I3DCoordinate {
      switch (pointset.Count) {
      case 0:
      case 1:
      case 2:
        return ReflectionUtils.raiseReflectiveArgumentException<Plane>(QuotePointset(pointset), "Fitting plane requires at least 3 points");
      default:
        var normal = FitNormalToPoints(pointset);
        var centroid = CoordinateFactory3D.createCartesianFromVector(new Vector3d(pointset.MeanX, pointset.MeanY, pointset.MeanZ));

        return new Plane(centroid, normal);
      }
    }

    /// <summary>
    /// Below 6000 points, fit3d takes the SVD of the 3-by-N centred matrix. At 6000 or more, it
    /// solves the eigensystem of the 3-by-3 product instead. Either way, the values and vectors go
    /// to minColVec.
    /// </summary>
    internal static Vector3d fit3d<T>(I3DPointSet<T> pointset) where T : I3DCoordinate {
      VectorNd solutionMinimalPoint;
      if (pointset.Count < 6000) {
        RealSingularValueDecomposition svd;
        if (!pointset.Any()) {
          svd = ReflectionUtils.raiseReflectiveArgumentException<RealSingularValueDecomposition>(QuotePointset(pointset), "Cannot calculate PCA of empty set");
        } else {
          // Each point becomes one column of offsets from the mean. For example, a point (2,0,0)
          // with mean (1,0,0) gives (1,0,0).
          var centred = pointset.Select(pt => new double[3] { pt.X - pointset.MeanX, pt.Y - pointset.MeanY, pt.Z - pointset.MeanZ });
          svd = RealMatrix.FromColumnVectors(centred).GetSingularValueDecomposition();
        }
        IReadOnlyList<double> singularValues = svd.SingularValues.DiagonalElements;
        solutionMinimalPoint = minColVec(singularValues, svd.LeftSingularVectors);
      } else {
        RealEigenDecomposition eigen;
        if (!pointset.Any()) {
          eigen = ReflectionUtils.raiseReflectiveArgumentException<RealEigenDecomposition>(QuotePointset(pointset), "Cannot calculate PCA of empty set");
        } else {
          var centred = pointset.Select(pt => new double[3] { pt.X - pointset.MeanX, pt.Y - pointset.MeanY, pt.Z - pointset.MeanZ });
          var matrix = RealMatrix.FromColumnVectors(centred);
          var transpose = matrix.Transpose;
          // Multiplying by the transpose gives a 3-by-3 matrix whatever N is.
          eigen = (matrix * transpose).SolveEigensystem();
        }
        var eigenvalues = eigen.Eigenvalues;
        // Only real eigenvalues can be ranked, so a complex result stops the fit.
        if (eigenvalues is EigenValues.ComplexEigenvalues) {
          throw new LMathsException("Plane fit solution had complex eigenvalues.  Check matrix conditioning.");
        }
        IReadOnlyList<double> realValues = ((EigenValues.RealEigenvalues) eigenvalues).Item;
        IReadOnlyList<double> values = realValues.ToArray();
        solutionMinimalPoint = minColVec(values, eigen.Eigenvectors);
      }

      // Guards that the chosen vector has exactly three components before it becomes a Vector3d.
      if (solutionMinimalPoint.Count != 3) {
        throw new LMathsException("Column vectors had more than 3 rows.  This implies the value return by the maths library is incorrect.");
      }

      var normal = new Vector3d(solutionMinimalPoint[0], solutionMinimalPoint[1], solutionMinimalPoint[2]);
      // The normal's orientation is settled by flipTowards0WhenPointingFrom, with the centroid as
      // the reference point.
      return Vector3dFunctions.flipTowards0WhenPointingFrom<I3DCoordinate>(CoordinateFactory3D.createCartesian(pointset.MeanX, pointset.MeanY, pointset.MeanZ), normal);
    }

    /// <summary>
    /// Wraps the point set as a quotation value named pointset for the exception helper.
    /// </summary>
    private static FSharpExpr<I3DPointSet<T>> QuotePointset<T>(I3DPointSet<T> pointset) where T : I3DCoordinate {
      return FSharpExpr.Cast<I3DPointSet<T>>(FSharpExpr.ValueWithName<I3DPointSet<T>>(pointset, "pointset"));
    }
  }
}
