using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// One centre of gravity in image pixels, with its image value.
    /// </summary>
    internal class GarroDexApiSynchronizedCogPointImplementer : IGarroDexSynchronizedCogPoint
    {
        internal GarroDexApiSynchronizedCogPointImplementer()
        {
        }

        public virtual int X { get; set; }
        public virtual int Y { get; set; }
    }
}
