using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.Transformations
{
	/// <summary>
	/// Moving clouds with large (e.g. projected) coordinates near the origin, where single
	/// precision processing keeps its accuracy.
	/// </summary>
	public static class Translations
	{
		private const double s_DefaultCoordinateLimit = 10000.0;

		/// <summary>
		/// True when any coordinate is beyond limit from the origin; translation then moves the
		/// centre of the cloud's extents to the origin.
		/// </summary>
		public static bool CheckTranslateToOrigin(double[] xValues, double[] yValues, double[] zValues, double limit, ref Vector<double> translation)
		{
			if (xValues.Length == 0)
				return false;
			double xMin = xValues.Min(), xMax = xValues.Max(), yMin = yValues.Min(), yMax = yValues.Max(), zMin = zValues.Min(), zMax = zValues.Max();
			if (new[] { xMin, xMax, yMin, yMax, zMin, zMax }.All(v => Math.Abs(v) <= limit))
				return false;
			translation = Vector<double>.Build.DenseOfArray(new[] { -(xMin + xMax) / 2, -(yMin + yMax) / 2, -(zMin + zMax) / 2 });
			return true;
		}

		public static bool CheckTranslateToOrigin(double[] xValues, double[] yValues, double[] zValues, out Vector<double> translation)
		{
			translation = null;
			return CheckTranslateToOrigin(xValues, yValues, zValues, s_DefaultCoordinateLimit, ref translation);
		}

		/// <summary>
		/// Adds the translation to every point in place.
		/// </summary>
		public static bool TranslateBy(Vector<double> translation, double[] xValues, double[] yValues, double[] zValues, ref string errorMessage)
		{
			if (!CheckTranslation(translation, xValues, yValues, zValues, out var error))
			{
				errorMessage = error;
				return false;
			}
			for (int i = 0; i < xValues.Length; i++)
			{
				xValues[i] += translation[0];
				yValues[i] += translation[1];
				zValues[i] += translation[2];
			}
			return true;
		}

		/// <summary>
		/// New arrays holding the points moved by the translation.
		/// </summary>
		public static bool TranslateBy(Vector<double> translation, double[] xValues, double[] yValues, double[] zValues,
			out double[] translatedXValues, out double[] translatedYValues, out double[] translatedZValues, out string errorMessage)
		{
			translatedXValues = translatedYValues = translatedZValues = null;
			if (!CheckTranslation(translation, xValues, yValues, zValues, out errorMessage))
				return false;
			translatedXValues = xValues.Select(x => x + translation[0]).ToArray();
			translatedYValues = yValues.Select(y => y + translation[1]).ToArray();
			translatedZValues = zValues.Select(z => z + translation[2]).ToArray();
			return true;
		}

		/// <summary>
		/// Moves both clouds in place so that the middle of the extents they share (of both
		/// extents together when they do not overlap) is at the origin. toOrigin is that move as a
		/// matrix and fromOrigin its inverse.
		/// </summary>
		public static bool TranslateToOrigin(double[] referenceX, double[] referenceY, double[] referenceZ, double[] comparisonX, double[] comparisonY, double[] comparisonZ,
			out Matrix<double> fromOrigin, out Matrix<double> toOrigin, out string errorMessage, Action<string> progressUpdate = null)
		{
			fromOrigin = toOrigin = null;
			if (referenceX.Length == 0 || comparisonX.Length == 0)
			{
				errorMessage = "Both clouds need points to be moved to the origin.";
				return false;
			}
			var reference = ThreeDRange.Create(referenceX, referenceY, referenceZ);
			var comparison = ThreeDRange.Create(comparisonX, comparisonY, comparisonZ);
			var overlap = new ThreeDRange(Math.Max(reference.XMin, comparison.XMin), Math.Min(reference.XMax, comparison.XMax),
				Math.Max(reference.YMin, comparison.YMin), Math.Min(reference.YMax, comparison.YMax),
				Math.Max(reference.ZMin, comparison.ZMin), Math.Min(reference.ZMax, comparison.ZMax));
			if (overlap.XMin > overlap.XMax || overlap.YMin > overlap.YMax || overlap.ZMin > overlap.ZMax)
				overlap = ThreeDRange.CreateCombinedExtents(reference, comparison);
			var translation = Vector<double>.Build.DenseOfArray(new[] { -(overlap.XMin + overlap.XMax) / 2, -(overlap.YMin + overlap.YMax) / 2, -(overlap.ZMin + overlap.ZMax) / 2 });
			progressUpdate?.Invoke($"Moving the clouds by ({translation[0]:0.000}, {translation[1]:0.000}, {translation[2]:0.000}) to the origin.");
			errorMessage = string.Empty;
			if (!TranslateBy(translation, referenceX, referenceY, referenceZ, ref errorMessage) || !TranslateBy(translation, comparisonX, comparisonY, comparisonZ, ref errorMessage))
				return false;
			toOrigin = ToTransformationMatrix(translation);
			fromOrigin = ToTransformationMatrix(-translation);
			return true;
		}

		public static Matrix<double> ToTransformationMatrix(Vector<double> translation)
		{
			return Transformations.CreateTransformationMatrix(translation[0], translation[1], translation[2]);
		}

		private static bool CheckTranslation(Vector<double> translation, double[] xValues, double[] yValues, double[] zValues, out string errorMessage)
		{
			if (translation == null || translation.Count != 3)
				errorMessage = "A translation needs three values.";
			else if (yValues.Length != xValues.Length || zValues.Length != xValues.Length)
				errorMessage = "The coordinate arrays differ in length.";
			else
				errorMessage = string.Empty;
			return errorMessage.Length == 0;
		}
	}
}
