/*
 * Signals the end of a hard probe plane compensation with a single flag, IsCompleted, fixed at
 * construction.
 */
using System;

namespace GarroDex.Interfaces
{
    public class HardProbePlaneCompensationCompleteEventArgs : EventArgs
    {
        private bool completed;

        public HardProbePlaneCompensationCompleteEventArgs(
            bool completedArg)
        {
            completed = completedArg;
        }

        public bool IsCompleted
        {
            get
            {
                return completed;
            }
        }
    }
}
