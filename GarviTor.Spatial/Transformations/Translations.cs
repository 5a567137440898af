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
