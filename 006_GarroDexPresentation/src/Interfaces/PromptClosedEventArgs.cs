/*
 * Event arguments carrying one PromptResult, assigned only by the constructor.
 */
using System;

namespace GarroDex.Presentation.Interfaces
{
    public class PromptClosedEventArgs : EventArgs
    {
        public PromptClosedEventArgs(PromptResult result)
        {
            Result = result;
        }

        public PromptResult Result { get; private set; }
    }
}
