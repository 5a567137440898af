using System.Collections.Generic;

namespace MathsLib
{
    // The constructor of Distribution (the rest of the class is in Distribution.cs).
    public partial class Distribution<T>
    {
        public Distribution(Dictionary<T, double> probabilities)
        {
            this.probabilities = probabilities;
        }
    }
}
