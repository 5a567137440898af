namespace GarviTor.Maths.Statistics
{
    /// <summary>
    /// A closed interval [Minimum, Maximum]. A new range is empty (Minimum above Maximum) until a
    /// value is added with UpdateExtents or the bounds are set.
    /// </summary>
    public class OneDRange
    {
        public double Minimum { get; set; } = double.MaxValue;

        public double Maximum { get; set; } = double.MinValue;

        public bool IsWithinExtents(double value)
        {
            return value >= Minimum && value <= Maximum;
        }

        /// <summary>
        /// Widens the range to take in the value.
        /// </summary>
        public void UpdateExtents(double value)
        {
            if (value < Minimum)
            {
                Minimum = value;
            }
            if (value > Maximum)
            {
                Maximum = value;
            }
        }
    }
}
