using PointsLib.Localisation;

namespace PointsLib.Images.ImageProcessing
{
    /// <summary>
    /// Represents a <see cref="MatchedPoint"/> and stores the associated fitness value.
    /// </summary>
    public class PointMatchWithFitness : MatchedPoint
    {
        /// <summary>
        /// Fitness value between the matched points.
        /// </summary>
        public double Fitness { get; }

        /// <summary>
        /// Create an instance of the <see cref="PointMatchWithFitness"/> class.
        /// </summary>
        /// <param name="referencePoint"></param>
        /// <param name="comparisonPoint"></param>
        /// <param name="fitness"></param>
        public PointMatchWithFitness(I3DCoordinate referencePoint, I3DCoordinate comparisonPoint, double fitness) : base(referencePoint, comparisonPoint)
        {
            // The fitness is kept next to the match so matches can be ranked or filtered by
            // quality.
            Fitness = fitness;
        }
    }
}
