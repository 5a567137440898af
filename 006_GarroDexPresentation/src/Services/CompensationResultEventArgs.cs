/*
 * Pairs a compensation status with the probe compensation result as event data. Both values are
 * assigned once in the constructor. Neither argument is checked, so a null result reaches handlers
 * unchanged.
 */
using GarroDex.Interfaces;
using GarroDex.Presentation.Interfaces;
using System;
namespace GarroDex.Presentation.Services
{
    public class CompensationResultEventArgs : EventArgs
    {
        public CompensationResultEventArgs(
            CompensationStatus compensationStatus,
            IProbeCompensation compensationResult)
        {
            this.CompensationStatus = compensationStatus;
            this.CompensationResult = compensationResult;
        }

        public CompensationStatus CompensationStatus { get; private set; }

        public IProbeCompensation CompensationResult { get; private set; }
    }
}
