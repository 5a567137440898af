/*
 * Holds one calibration entry for a probe: active and calibrated flags, date, two-sigma value and
 * seat. Clone returns a new instance with all five properties copied.
 */
using System;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.DataModels.Probe
{
    public class ProbeCalibrationInfoModel : ICloneable
    {
        public bool IsActive { get; set; }
        public bool IsCalibrated { get; set; }
        public DateTime Date { get; set; }
        public double TwoSigma { get; set; }
        public ProbeSeat Seat { get; set; }

        /// <summary>
        /// ProbeBaseModel clones the LatestCalibrations array with Array.Clone, which does not call
        /// this method.
        /// </summary>
        public object Clone()
        {
            return new ProbeCalibrationInfoModel
            {
                IsActive = IsActive,
                IsCalibrated = IsCalibrated,
                Date = Date,
                TwoSigma = TwoSigma,
                Seat = Seat
            };
        }
    }
}
