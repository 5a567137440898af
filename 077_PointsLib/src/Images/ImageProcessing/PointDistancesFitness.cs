namespace PointsLib.Images.ImageProcessing
{
    /// <summary>
    /// Represents the fit between two <see cref="PointDistances"/>.
    /// </summary>
    public class PointDistancesFitness
    {
        /// <summary>
        /// Fitness value.
        /// </summary>
        public double Fitness { get; private set; }

        /// <summary>
        /// Number of none matches.
        /// </summary>
        public int NumberOfNoMatches { get; private set; }

        /// <summary>
        /// Create a <see cref="PointDistancesFitness"/> instance.
        /// </summary>
        /// <param name="fitness"></param>
        /// <param name="numberOfNoMatches"></param>
        public PointDistancesFitness(double fitness, int numberOfNoMatches)
        {
            // Fitness is double.MaxValue when too few distances matched; otherwise lower is
            // better.
            Fitness = fitness;
            NumberOfNoMatches = numberOfNoMatches;
        }
    }
}
