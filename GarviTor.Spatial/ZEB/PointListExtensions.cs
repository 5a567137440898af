using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial.Transformations;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.ZEB
{
	/// <summary>
	/// Moves and transforms lists of trajectory and control points.
	/// </summary>
	public static class PointListExtensions
	{
		/// <summary>
		/// The translation (x, y, z) that moves the points' centroid to the origin.
		/// </summary>
		public static Vector<double> GetTranslationToOrigin(this IEnumerable<GeoXYZDataPoint> points)
		{
			var list = points.ToList();
			return Vector<double>.Build.DenseOfArray(new[] { -list.Average(p => p.X), -list.Average(p => p.Y), -list.Average(p => p.Z) });
		}

		/// <summary>
		/// The 4x4 homogeneous matrix of the translation (x, y, z).
		/// </summary>
		public static Matrix<double> ToTransformationMatrix(this Vector<double> translation)
		{
			return Translations.ToTransformationMatrix(translation);
		}

		/// <summary>
		/// Each point transformed by the 4x4 homogeneous matrix.
		/// </summary>
		public static IList<GeoXYZDataPoint> TransformBy(this IEnumerable<GeoXYZDataPoint> points, Matrix<double> transformationMatrix)
		{
			return points.Select(p => p.TransformBy(transformationMatrix)).ToList();
		}

		public static GeoXYZDataPoint TransformBy(this GeoXYZDataPoint point, Matrix<double> transformationMatrix)
		{
			return new GeoXYZDataPoint(
				transformationMatrix[0, 0] * point.X + transformationMatrix[0, 1] * point.Y + transformationMatrix[0, 2] * point.Z + transformationMatrix[0, 3],
				transformationMatrix[1, 0] * point.X + transformationMatrix[1, 1] * point.Y + transformationMatrix[1, 2] * point.Z + transformationMatrix[1, 3],
				transformationMatrix[2, 0] * point.X + transformationMatrix[2, 1] * point.Y + transformationMatrix[2, 2] * point.Z + transformationMatrix[2, 3]);
		}

		/// <summary>
		/// The point taken back by the offset (point - offset), as a coordinate offset is removed.
		/// </summary>
		public static GeoXYZDataPoint TranslatePoint(this GeoXYZDataPoint point, GeoXYZDataPoint offset)
		{
			return point - offset;
		}
	}
}
