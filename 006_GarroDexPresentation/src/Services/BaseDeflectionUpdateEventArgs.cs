/*
 * Holds one base deflection reading: an X and Y position plus in-range and in-spec flags.
 * BaseDeflectionManager copies these from the device-level event. Private setters are assigned
 * only in the constructor.
 */
using System;
namespace GarroDex.Presentation.Services
{
    public class BaseDeflectionUpdateEventArgs : EventArgs
    {
        public double X { get; private set; }

        public double Y { get; private set; }

        public bool InRange { get; private set; }

        public bool InSpec { get; private set; }

        public BaseDeflectionUpdateEventArgs(double x, double y, bool inRange, bool inSpec)
        {
            this.X = x;
            this.Y = y;
            this.InRange = inRange;
            this.InSpec = inSpec;
        }
    }
}
