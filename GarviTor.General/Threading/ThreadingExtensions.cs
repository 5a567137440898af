using System.Threading;

namespace GarviTor.General.Threading
{
    public static class ThreadingExtensions
    {
        /// <summary>
        /// Adds the value to the location atomically, so parallel loops can accumulate into a
        /// shared double.
        /// </summary>
        public static double Add(ref double location, double value)
        {
            double initial, computed;
            do
            {
                initial = location;
                computed = initial + value;
            }
            while (Interlocked.CompareExchange(ref location, computed, initial) != initial);
            return computed;
        }
    }
}
