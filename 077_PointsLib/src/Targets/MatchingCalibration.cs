/*
 * Serialisable record of a matching result: the scale factor, the tilt matrix and a validity flag,
 * each exposed under a fixed data-member name.
 */
using MathsLib;


using System.Runtime.Serialization;

namespace PointsLib.Targets
{
    [DataContract]
    public class MatchingCalibration
    {
        [DataMember(Name="RCF")]
        public double RCF { get; private set; }

        [DataMember(Name = "Tilt")]
        public RealMatrix Tilt { get; private set; }

        [DataMember(Name = "IsValid")]
        public bool IsValid { get; set; }

        /// <summary>
        /// The two-argument form marks the calibration valid.
        /// </summary>
        public MatchingCalibration(double rcf,RealMatrix tilt) : this(rcf, tilt, true)
        {
        }

        public MatchingCalibration(double rcf, RealMatrix tilt,bool is_valid)
        {
            RCF = rcf;
            Tilt = tilt;
            IsValid = is_valid;
        }

    }
}
