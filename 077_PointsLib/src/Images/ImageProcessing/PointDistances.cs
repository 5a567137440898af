using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Images.ImageProcessing
{
    /// <summary>
    /// Represents an object that stores all <see cref="Distances"/> to a given <see cref="I3DCoordinate"/>.
    /// </summary>
    public class PointDistances
    {
        /// <summary>
        /// The point all distances in <see cref="Distances"/> refer to.
        /// </summary>
        private I3DCoordinate m_Point;

        /// <summary>
        /// The list of distances to <see cref="PointDistances.m_Point"/>.
        /// </summary>
        private List<double> m_Distances;

        /// <summary>
        /// The number of <see cref="Distances"/>.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// All distances to <see cref="m_Point"/>.
        /// </summary>
        public IReadOnlyList<double> Distances => m_Distances;

        /// <summary>
        /// The <see cref="Distances"/> that don't meet this threshold will result in a no match.
        /// </summary>
        public double MaxAcceptableMatchingDistance { get; set; } = double.MaxValue;

        /// <summary>
        /// The absolute minimum number of distances required for two <see cref="PointDistances"/> to be a potential match.
        /// </summary>
        public int MinimumNumberOfMatchingDistances { get; set; } = 3;


        /// <summary>
        /// The function to calculate the root mean squared of a given <see cref="system.Double"/>.
        /// </summary>
        private Func<IEnumerable<double>, double> m_RootMeanSquared = data => Math.Sqrt(data.Sum(x => x * x) / data.Count());


        /// <summary>
        /// Create a <see cref="PointDistances"/> instance.
        /// </summary>
        /// <param name="point"></param>
        public PointDistances(I3DCoordinate point)
        {
            m_Point = point;
            m_Distances = new List<double>();
        }

        /// <summary>
        /// Add a distance to the <see cref="PointDistances.m_Point"/>.
        /// </summary>
        /// <param name="point"></param>
        public void AddDistanceTo(I3DCoordinate point)
        {
            // Distances are kept in insertion order, and Count always equals the list length.
            m_Distances.Add(m_Point.DistanceToPoint(point));
            Count++;
        }

        /// <summary>
        /// Calculate the fitness value between this and another object of type <see cref="PointDistances"/>.
        /// </summary>
        /// <param name="comparisonPointDistances"></param>
        /// <returns></returns>
        public PointDistancesFitness CalculateFitnessValue(PointDistances comparisonPointDistances)
        {
            // Each cell is the absolute difference between one distance here and one in the other
            // set, e.g. 10.0 and 9.7 give 0.3.
            double[,] result = new double[Count, comparisonPointDistances.Count];
            for (int i = 0; i < Count; i++)
            {
                for (int j = 0; j < comparisonPointDistances.Count; j++)
                {
                    result[i, j] = Math.Abs(m_Distances[i] - comparisonPointDistances.Distances[j]);
                }
            }

            var minimiser = new Minimiser(result, MaxAcceptableMatchingDistance);
            int numberOfNoMatchesFound = minimiser.Results.Where(x => x == null).Count();

            // The minimum is compared as is, so with the default of 3, three matched distances
            // are required.
            if (minimiser.Results.Length - numberOfNoMatchesFound < MinimumNumberOfMatchingDistances)
            {
                return new PointDistancesFitness(double.MaxValue, numberOfNoMatchesFound);
            }
            else
            {
                // Each unmatched distance adds 1 to the score, e.g. an RMS of 0.2 with two
                // unmatched distances gives 2.2.
                return new PointDistancesFitness(m_RootMeanSquared(minimiser.Results.Where(x => x != null).Select(x => x.Minimum)) + numberOfNoMatchesFound, numberOfNoMatchesFound);
            }
        }
    } 
}
