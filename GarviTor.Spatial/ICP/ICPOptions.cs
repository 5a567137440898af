using System.Collections.Generic;

namespace GarviTor.Spatial.ICP
{
	/// <summary>
	/// The settings of one ICP registration. A constraint of -1 leaves its axis free, 0 stops any
	/// movement on it and a positive value limits the movement (metres, or degrees for rotations).
	/// </summary>
	public class ICPOptions
	{
		public const float NoConstraint = -1;

		public EstimationType TransformationEstimation { get; set; } = EstimationType.ICP;

		public int MaxIterations { get; set; } = 50;

		/// <summary>Stop when the mean squared correspondence distance changes by less than this.</summary>
		public double FitnessEpsilon { get; set; } = 1e-6;

		/// <summary>Stop when the squared translation of an iteration is below this (and the rotation below its epsilon).</summary>
		public double TranslationEpsilon { get; set; } = 1e-8;

		/// <summary>Stop when one minus the cosine of the rotation of an iteration is below this (and the translation below its epsilon).</summary>
		public double RotationEpsilon { get; set; } = 1e-8;

		/// <summary>Points further apart than this are not paired.</summary>
		public double MaxCorrespondenceDistance { get; set; } = 1.0;

		public float TranslationXConstraint { get; set; } = NoConstraint;

		public float TranslationYConstraint { get; set; } = NoConstraint;

		public float TranslationZConstraint { get; set; } = NoConstraint;

		public float RotationAroundXConstraint { get; set; } = NoConstraint;

		public float RotationAroundYConstraint { get; set; } = NoConstraint;

		public float RotationAroundZConstraint { get; set; } = NoConstraint;

		public static ICPOptions CreateDefaultICPOptions(EstimationType estimationType)
		{
			return new ICPOptions { TransformationEstimation = estimationType };
		}

		public static ICPOptions CreateDefaultGeneralisedICP()
		{
			return CreateDefaultICPOptions(EstimationType.GICP);
		}

		/// <summary>
		/// The constraints in the order tx, ty, tz, rx, ry, rz.
		/// </summary>
		internal float[] Constraints => new[] { TranslationXConstraint, TranslationYConstraint, TranslationZConstraint,
			RotationAroundXConstraint, RotationAroundYConstraint, RotationAroundZConstraint };

		public bool HasValidOptions(out string errorMessage)
		{
			var errors = new List<string>();
			if (MaxIterations < 1)
				errors.Add($"The maximum number of iterations ({MaxIterations}) must be at least 1.");
			if (!(MaxCorrespondenceDistance > 0))
				errors.Add($"The maximum correspondence distance ({MaxCorrespondenceDistance}) must be above zero.");
			if (FitnessEpsilon < 0 || TranslationEpsilon < 0 || RotationEpsilon < 0)
				errors.Add("The fitness, translation and rotation epsilons cannot be negative.");
			foreach (var constraint in Constraints)
			{
				if (constraint < 0 && constraint != NoConstraint)
				{
					errors.Add($"A constraint of {constraint} is not valid: use -1 for none, 0 for no movement or a positive limit.");
					break;
				}
			}
			errorMessage = string.Join(" ", errors);
			return errors.Count == 0;
		}
	}
}
