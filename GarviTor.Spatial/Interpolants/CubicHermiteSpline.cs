/*
 * Builds a cubic Hermite spline through values at strictly increasing inputs and evaluates it at
 * requested inputs. The constructor checks the inputs, flattens each value into doubles (three
 * coordinates, plus three angles for poses), unwraps pose angles, then precomputes one tangent per
 * input and dimension. InterpolateList range-checks each input, Evaluate finds its interval and
 * blends the interval's end values and tangents, and FromArray rebuilds the value, wrapping angles
 * into (-180, 180].
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Spatial.Interpolants
{
	/// <summary>
	/// Cubic Hermite spline through values at strictly increasing inputs (times), with tangents
	/// from the neighbouring finite differences (one-sided at the ends). Values are positions
	/// (GeoXYZDataPoint) or poses (XYZRPHPoint); pose angles are unwrapped before interpolation so a
	/// heading passing 180 degrees turns the short way.
	/// </summary>
	public class CubicHermiteSpline<T>
	{
		private readonly double[] m_Inputs;
		private readonly double[][] m_Values;
		private readonly double[][] m_Tangents;

		public double InputRangeStart => m_Inputs[0];

		public double InputRangeEnd => m_Inputs[m_Inputs.Length - 1];

		public CubicHermiteSpline(List<double> inputs, List<T> values)
		{
			if (inputs == null || values == null || inputs.Count != values.Count)
				throw new ArgumentException("The spline needs one value for each input");
			if (inputs.Count < 2)
				throw new ArgumentException("The spline needs at least two points");
			for (int i = 1; i < inputs.Count; i++)
			{
				if (!(inputs[i] > inputs[i - 1]))
					throw new ArgumentException($"Inputs must be strictly increasing: {inputs[i - 1]} is followed by {inputs[i]}");
			}

			m_Inputs = inputs.ToArray();
			// ToArray throws for any type other than the two handled, so an unsupported T fails
			// here, before any tangents are built.
			m_Values = values.Select(ToArray).ToArray();
			if (typeof(T) == typeof(XYZRPHPoint))
				UnwrapAngles(m_Values);

			int n = m_Inputs.Length, dimensions = m_Values[0].Length;
			m_Tangents = new double[n][];
			for (int i = 0; i < n; i++)
			{
				m_Tangents[i] = new double[dimensions];
				for (int d = 0; d < dimensions; d++)
				{
					// End points take their one neighbouring interval's slope; inner points
					// average the slopes on either side, e.g. values 0, 2, 6 at inputs 0, 1, 2
					// give tangents 2, 3, 4.
					if (i == 0)
						m_Tangents[i][d] = Slope(0, d);
					else if (i == n - 1)
						m_Tangents[i][d] = Slope(n - 2, d);
					else
						m_Tangents[i][d] = (Slope(i - 1, d) + Slope(i, d)) / 2;
				}
			}
		}

		/// <summary>
		/// The value at each input; fails when an input lies outside the spline's range.
		/// </summary>
		public bool InterpolateList(List<double> inputs, out List<T> outputs, out string errorMessage)
		{
			outputs = new List<T>(inputs.Count);
			foreach (var input in inputs)
			{
				if (input < InputRangeStart || input > InputRangeEnd)
				{
					outputs = null;
					errorMessage = $"Input {input} is outside the spline's range {InputRangeStart} to {InputRangeEnd}";
					return false;
				}
				outputs.Add(FromArray(Evaluate(input)));
			}
			errorMessage = string.Empty;
			return true;
		}

		private double Slope(int i, int d) => (m_Values[i + 1][d] - m_Values[i][d]) / (m_Inputs[i + 1] - m_Inputs[i]);

		private double[] Evaluate(double input)
		{
			int i = Array.BinarySearch(m_Inputs, input);
			if (i >= 0)
				return (double[])m_Values[i].Clone();
			// With no exact match, ~i is the first larger input, so ~i - 1 starts the interval:
			// inputs 0, 1, 2 and input 1.5 give ~i = 2, i = 1, h = 1 and t = 0.5.
			i = Math.Min(~i - 1, m_Inputs.Length - 2);
			double h = m_Inputs[i + 1] - m_Inputs[i];
			double t = (input - m_Inputs[i]) / h;
			double t2 = t * t, t3 = t2 * t;
			double h00 = 2 * t3 - 3 * t2 + 1, h10 = t3 - 2 * t2 + t, h01 = -2 * t3 + 3 * t2, h11 = t3 - t2;
			var result = new double[m_Values[i].Length];
			for (int d = 0; d < result.Length; d++)
				result[d] = h00 * m_Values[i][d] + h10 * h * m_Tangents[i][d] + h01 * m_Values[i + 1][d] + h11 * h * m_Tangents[i + 1][d];
			return result;
		}

		private static void UnwrapAngles(double[][] values)
		{
			for (int d = 3; d < 6; d++)
			{
				for (int i = 1; i < values.Length; i++)
				{
					double step = values[i][d] - values[i - 1][d];
					// Each angle is shifted by a whole number of turns so it differs from the
					// previous one by at most 180: 170 then -170 gives step -340,
					// Math.Round(-0.94) = -1, so -170 becomes 190.
					values[i][d] -= 360 * Math.Round(step / 360);
				}
			}
		}

		private static double[] ToArray(T value)
		{
			switch (value)
			{
				case GeoXYZDataPoint p:
					return new[] { p.X, p.Y, p.Z };
				case XYZRPHPoint p:
					return new[] { p.XYZ.X, p.XYZ.Y, p.XYZ.Z, p.Roll, p.Pitch, p.Heading };
				default:
					throw new ArgumentException($"Cannot interpolate values of type {typeof(T).Name}");
			}
		}

		private static T FromArray(double[] v)
		{
			if (typeof(T) == typeof(GeoXYZDataPoint))
				return (T)(object)new GeoXYZDataPoint(v[0], v[1], v[2]);
			// The constructor lets only GeoXYZDataPoint and XYZRPHPoint through, so any other T
			// here is a pose.
			return (T)(object)new XYZRPHPoint(v[0], v[1], v[2], WrapAngle(v[3]), WrapAngle(v[4]), WrapAngle(v[5]));
		}

		private static double WrapAngle(double degrees)
		{
			// The remainder keeps the dividend's sign, so 190 becomes -170 and -540 gives -180,
			// then 180.
			double wrapped = degrees % 360;
			if (wrapped > 180) wrapped -= 360;
			if (wrapped <= -180) wrapped += 360;
			return wrapped;
		}
	}
}
