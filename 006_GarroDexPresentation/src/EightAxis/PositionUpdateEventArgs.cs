/*
 * Immutable event data for a position update: X, Y and Z coordinates, a button state value and the
 * external axis angle, all set once through the constructor.
 */
using System;

namespace GarroDex.Presentation.EightAxis
{
    public class PositionUpdateEventArgs : EventArgs
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public int Buttons { get; }
        public double ExternalAxisAngle { get; }

        public PositionUpdateEventArgs(double x, double y, double z, int buttons, double externalAxisAngle)
        {
            X = x;
            Y = y;
            Z = z;
            Buttons = buttons;
            ExternalAxisAngle = externalAxisAngle;
        }
    }
}
