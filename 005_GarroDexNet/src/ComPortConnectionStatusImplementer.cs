using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// Result of a COM port check: the status and the text the port answered.
    /// </summary>
    internal class ComPortConnectionStatusImplementer : IComPortConnectionStatus
    {
        internal ComPortConnectionStatusImplementer()
        {
        }

        public virtual ComPortConnectionFlags StatusFlag { get; set; }
        public virtual string Response { get; set; }
    }
}
