using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.ICP
{
	/// <summary>
	/// The outcome of an ICP registration: the 4 x 4 transformation taking the comparison points
	/// onto the reference points, and how well they then fit.
	/// </summary>
	public class ICPResults
	{
		public Matrix<double> Transformation { get; set; }

		/// <summary>The mean squared distance of every comparison point from its nearest reference point.</summary>
		public double FitnessScore { get; set; }

		/// <summary>The mean squared distance over the pairs within the maximum correspondence distance.</summary>
		public double FitnessScoreToCorrespondences { get; set; }
	}
}
