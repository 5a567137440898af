/*
 * Reports the result of a hard probe plane compensation: the plane data as an IPlaneInfo, the date
 * of the compensation, and whether it passed. All three are fixed at construction.
 */
using System;

namespace GarroDex.Interfaces
{
    public class HardProbePlaneCompensationResultsEventArgs : EventArgs
    {
        private IPlaneInfo plane_info;
        /// <summary>
        /// DateTime is a value type, so the stored date is a copy of the argument, and later
        /// changes to the caller's variable do not reach it.
        /// </summary>
        private DateTime compensation_date;
        /// <summary>
        /// The pass flag is stored separately from the plane data and is not derived from it here.
        /// </summary>
        private bool compensation_passed;

        public HardProbePlaneCompensationResultsEventArgs(
            IPlaneInfo planeInfoArg,
            DateTime compensationDateArg,
            bool compensationPassedArg)
        {
            plane_info = planeInfoArg;
            compensation_date = compensationDateArg;
            compensation_passed = compensationPassedArg;
        }

        public IPlaneInfo PlaneInfo
        {
            get
            {
                return plane_info;
            }
        }
        public DateTime CompensationDate
        {
            get
            {
                return compensation_date;
            }
        }
        public bool CompensationPassed
        {
            get
            {
                return compensation_passed;
            }
        }
    }
}
