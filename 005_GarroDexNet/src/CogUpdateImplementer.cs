using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// Centres of gravity of the laser line in one camera frame. Arrays start empty.
    /// </summary>
    internal class CogUpdateImplementer : ICogUpdate
    {
        private GarroDexApiSingleton the_api;

        internal CogUpdateImplementer(GarroDexApiSingleton api)
        {
            the_api = api;
        }

        internal CogUpdateImplementer()
        {
        }

        public virtual int CogCount { get; set; }
        public virtual int[] CogStatus { get; set; } = new int[0];
        public virtual double[] RowCogs { get; set; } = new double[0];
        public virtual int[] ColumnCogs { get; set; } = new int[0];
    }
}
