/*
 * Keeps one distribution over B for each listed condition of type A. ProbabilityGiven reads P(b |
 * a) from the distribution stored for that condition. Joint scales each conditional entry by the
 * given marginal probability of its condition.
 */
using System;
using System.Collections.Generic;

namespace MathsLib
{
    public class Conditional<A, B>
    {
        internal Dictionary<A, Distribution<B>> distributions;

        public double ProbabilityGiven(B @event, A condition)
        {
            Distribution<B> distribution;
            // Asking about a condition with no stored distribution is an error, not a zero
            // probability.
            if (!distributions.TryGetValue(condition, out distribution))
                throw new Exception("Cannot condition on unlisted event");
            return distribution.Probability(@event);
        }

        public Distribution<Tuple<A, B>> Joint(Distribution<A> dist)
        {
            var dict = new Dictionary<Tuple<A, B>, double>();
            foreach (var conditioned in distributions)
            {
                var condition = conditioned.Key;
                var distribution = conditioned.Value;
                foreach (var entry in distribution.probabilities)
                {
                    // Example: P(b | a) = 0.5 and P(a) = 0.4 give the pair (a, b) weight 0.2. A
                    // condition that dist does not list gets weight 0, because Probability returns
                    // 0.0 for it.
                    dict.Add(new Tuple<A, B>(condition, entry.Key), entry.Value * dist.Probability(condition));
                }
            }
            return new Distribution<Tuple<A, B>>(dict);
        }
    }
}
