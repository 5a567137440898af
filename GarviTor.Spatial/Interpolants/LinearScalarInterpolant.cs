using System;
using System.Collections.Generic;

namespace GarviTor.Spatial.Interpolants
{
	/// <summary>
	/// Straight-line interpolation of values given at increasing inputs (such as times).
	/// </summary>
	public class LinearScalarInterpolant
	{
		private readonly List<double> m_Inputs;
		private readonly List<double> m_Values;

		public LinearScalarInterpolant(List<double> inputs, List<double> values)
		{
			if (inputs == null || values == null || inputs.Count != values.Count || inputs.Count < 2)
				throw new ArgumentException("Linear interpolation needs at least two inputs, each with a value.");
			m_Inputs = inputs;
			m_Values = values;
		}

		/// <summary>
		/// The value at input. The search for its interval starts at index, which is left at the
		/// interval's first input, so inputs asked for in order are found quickly. An input outside
		/// the range fails unless allowExtrapolation, when the end interval's line is extended.
		/// </summary>
		public bool Interpolate(double input, ref int index, out double value, out string errorMessage, bool allowExtrapolation)
		{
			value = double.NaN;
			int last = m_Inputs.Count - 1;
			if (!allowExtrapolation && (input < m_Inputs[0] || input > m_Inputs[last]))
			{
				errorMessage = $"{input} is outside the interpolation range {m_Inputs[0]} to {m_Inputs[last]}.";
				return false;
			}
			int i = Math.Clamp(index, 0, last - 1);
			while (i > 0 && input < m_Inputs[i])
				i--;
			while (i < last - 1 && input > m_Inputs[i + 1])
				i++;
			double span = m_Inputs[i + 1] - m_Inputs[i];
			if (span <= 0)
			{
				errorMessage = $"The inputs must increase: {m_Inputs[i]} is followed by {m_Inputs[i + 1]}.";
				return false;
			}
			value = m_Values[i] + (input - m_Inputs[i]) / span * (m_Values[i + 1] - m_Values[i]);
			index = i;
			errorMessage = string.Empty;
			return true;
		}
	}
}
