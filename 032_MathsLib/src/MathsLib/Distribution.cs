/*
 * Holds event probabilities in a dictionary; any event missing from it counts as probability 0.0.
 */
using System.Collections.Generic;

namespace MathsLib
{
    public partial class Distribution<T>
    {
        internal Dictionary<T, double> probabilities;

        public double Probability(T @event)
        {
            double probability;
            if (probabilities.TryGetValue(@event, out probability))
                return probability;
            return 0.0;
        }
    }
}
