/*
 * Carries one ProbeCompensationMessage describing an error during hard probe plane compensation,
 * exposed only through the read-only Error property.
 */
using System;

namespace GarroDex.Interfaces
{
    public class HardProbePlaneCompensationErrorEventArgs : EventArgs
    {
        private ProbeCompensationMessage p_error;

        public HardProbePlaneCompensationErrorEventArgs(
            ProbeCompensationMessage errorArg)
        {
            p_error = errorArg;
        }

        public ProbeCompensationMessage Error
        {
            get
            {
                return p_error;
            }
        }
    }
}
