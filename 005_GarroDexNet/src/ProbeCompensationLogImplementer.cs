/*
 * Compares probe compensations. CalculateUIProbeCompensationDeltas subtracts the second
 * compensation's six components from the first's and returns them in a new array. The factory
 * constructor keeps the factory and constructs a separate GarroDexApiSingleton of its own instead
 * of taking a shared one.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal partial class ProbeCompensationLogImplementer : IProbeCompensationLog
    {
        #region Attributes

        private GarroDexInterfaceFactory the_factory;
        private GarroDexApiSingleton offline_api;

        #endregion
        #region Constructors

        internal ProbeCompensationLogImplementer(GarroDexInterfaceFactory factory)
        {
            this.the_factory = factory;
            this.offline_api = new GarroDexApiSingleton();
        }


        internal ProbeCompensationLogImplementer()
        {
        }

        #endregion
        #region Override

        /// <summary>
        /// Result order is X, Y, Z, A, B, C at indices 0 to 5, each first minus second. For
        /// example, X values of 5.0 and 2.0 give deltas[0] = 3.0, and swapping the arguments
        /// negates every entry. A null argument throws NullReferenceException on the first property
        /// read.
        /// </summary>
        public virtual double[] CalculateUIProbeCompensationDeltas(IProbeCompensation probe_compensation_1, IProbeCompensation probe_compensation_2)
        {
            double[] deltas = new double[6];
            double c;
            double b;
            double a;
            double z;
            double y;
            double x;
            x = probe_compensation_1.X - probe_compensation_2.X;
            deltas[0] = x;
            y = probe_compensation_1.Y - probe_compensation_2.Y;
            deltas[1] = y;
            z = probe_compensation_1.Z - probe_compensation_2.Z;
            deltas[2] = z;
            a = probe_compensation_1.A - probe_compensation_2.A;
            deltas[3] = a;
            b = probe_compensation_1.B - probe_compensation_2.B;
            deltas[4] = b;
            c = probe_compensation_1.C - probe_compensation_2.C;
            deltas[5] = c;

            // Keeps this instance reachable until the deltas are complete.
            GC.KeepAlive(this);
            return deltas;
        }

        #endregion
    }
}
