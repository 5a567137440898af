using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The driver error reported for one request packet.
    /// </summary>
    internal class ErrorMessageDebugUpdateImplementer : IErrorMessageDebugUpdate
    {
        internal ErrorMessageDebugUpdateImplementer()
        {
        }

        public virtual int RequestPacketType { get; set; }
        public virtual ErrorId Error { get; set; }
        public virtual int WSAError { get; set; }
    }
}
