/*
 * Carries the outcome of a plane compensation to subscribers: a pass or fail status together with
 * the plane information it refers to.
 */
using System;
using GarroDex.Interfaces;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Define the hard probe plane measured information event arguments
    /// </summary>
    public class HardProbePlaneCompensationResultEventArgs : EventArgs
    {
        public HardProbePlaneCompensationResultEventArgs(CompensationStatus compensationStatus, IPlaneInfo planeInfo)
        {
            CompensationStatus = compensationStatus;
            PlaneInfo = planeInfo;

        }
        /// <summary>
        /// Protected setters let derived classes replace either value after the constructor has set
        /// it.
        /// </summary>
        public CompensationStatus CompensationStatus { get; protected set; }
        public IPlaneInfo PlaneInfo { get; protected set; }
    }
}
