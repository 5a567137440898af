/*
 * An immutable carrier for the X and Y angles and the color error forwarded by LevelManager; the
 * constructor alone sets them.
 */
using System;

namespace GarroDex.Presentation.Services
{
    public class LevelUpdateEventArgs : EventArgs
    {
        public LevelUpdateEventArgs(double angleX, double angleY, double colorError)
        {
            AngleX = angleX;
            AngleY = angleY;
            ColorError = colorError;
        }

        public double AngleX { get; private set; }

        public double AngleY { get; private set; }

        public double ColorError { get; private set; }
    }
}
