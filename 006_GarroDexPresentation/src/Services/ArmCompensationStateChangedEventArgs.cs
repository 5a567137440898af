/*
 * Immutable payload for a compensation progress update: slider position, the arrow direction
 * already mapped to MovementDirection, and the user-started flag.
 */
namespace GarroDex.Presentation.Services
{
    using System;

    using Interfaces;

    public class ArmCompensationStateChangedEventArgs : EventArgs
    {
        public double Position { get; private set; }
        public MovementDirection Direction { get; private set; }
        public bool Started { get; private set; }

        public ArmCompensationStateChangedEventArgs(double position, MovementDirection direction, bool started)
        {
            Position = position;
            Direction = direction;
            Started = started;
        }
    }
}
