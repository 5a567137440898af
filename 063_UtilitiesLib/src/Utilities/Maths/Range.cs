using System;

namespace Utilities.Maths
{
    /// <summary>
    /// A span of values from Minimum to Maximum; each end point counts as inside it or not, as its
    /// RangeEqualityType says.
    /// </summary>
    public class Range<T>
        where T : IComparable<T>
    {
        public T Minimum { get; }
        public T Maximum { get; }
        public RangeEqualityType MinimumEquality { get; }
        public RangeEqualityType MaximumEquality { get; }

        /// <summary>
        /// A range that includes both of its end points.
        /// </summary>
        public Range(T minimum, T maximum)
            : this(minimum, maximum, RangeEqualityType.Inclusive, RangeEqualityType.Inclusive)
        {
        }

        public Range(T minimum, T maximum, RangeEqualityType minimumEquality, RangeEqualityType maximumEquality)
        {
            Minimum = minimum;
            Maximum = maximum;
            MinimumEquality = minimumEquality;
            MaximumEquality = maximumEquality;
        }
    }
}
