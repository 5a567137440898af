using GarroDex.Interfaces;

namespace GarroDex.Presentation.DataModels.Probe.Calibration
{
    /// <summary>
    /// Progress of a sphere compensation, with optional angle and error figures for the current
    /// pose.
    /// </summary>
    public class SphereCompensationState
    {
        #region Constructors

        public SphereCompensationState()
        {
        }

        /// <summary>
        /// Sets only the progress fields. The Euler and angle values stay at zero.
        /// </summary>
        public SphereCompensationState(int currentSet, CompensationSet currentSetEnum, int currentSetNumberOfPointsNeeded, int currentPointToMeasure, int numberOfPointsMeasured) : this()
        {
            this.CurrentSet = currentSet;
            this.CurrentSetEnum = currentSetEnum;
            this.CurrentSetNumberOfPointsNeeded = currentSetNumberOfPointsNeeded;
            this.CurrentPointToMeasure = currentPointToMeasure;
            this.NumberOfPointsMeasured = numberOfPointsMeasured;
        }

        /// <summary>
        /// Chains to the progress constructor, then adds the base Euler angles and the angle errors
        /// and limits.
        /// </summary>
        public SphereCompensationState(
            int currentSet, CompensationSet currentSetEnum, int currentSetNumberOfPointsNeeded, int currentPointToMeasure,
            int numberOfPointsMeasured, double baseEulerA, double baseEulerB, double baseEulerC, double coneOpeningAngleError,
            double probeTwistAngleError, double spacingAngleError, double absMaxProbeTwistAngle, double absMaxProbeDirectionAngle
            ) : this(currentSet, currentSetEnum, currentSetNumberOfPointsNeeded, currentPointToMeasure, numberOfPointsMeasured)
        {
            BaseEulerA = baseEulerA;
            BaseEulerB = baseEulerB;
            BaseEulerC = baseEulerC;
            ConeOpeningAngleError = coneOpeningAngleError;
            ProbeTwistAngleError = probeTwistAngleError;
            SpacingAngleError = spacingAngleError;
            AbsMaxProbeTwistAngle = absMaxProbeTwistAngle;
            AbsMaxProbeDirectionAngle = absMaxProbeDirectionAngle;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Current Compensation Data Set being measured
        /// </summary>
        public int CurrentSet { get; set; }
        /// <summary>
        /// The same set as CurrentSet, given as the enum. Both are stored as passed, and nothing
        /// here keeps them in agreement.
        /// </summary>
        public CompensationSet CurrentSetEnum { get; set; }

        /// <summary>
        /// Total number of Points that still need to be measured for the current Compensation Data Set
        /// </summary>
        public int CurrentSetNumberOfPointsNeeded { get; set; }

        /// <summary>
        /// Current point in the list of points to be measured (regardless if already measured)
        /// </summary>
        public int CurrentPointToMeasure { get; set; }

        /// <summary>
        /// The number of points in the Current Compensation Data Set that have been measured
        /// </summary>
        public int NumberOfPointsMeasured { get; set; }

        public double BaseEulerA { get; set; }
        public double BaseEulerB { get; set; }
        public double BaseEulerC { get; set; }
        public double ConeOpeningAngleError { get; set; }
        public double ProbeTwistAngleError { get; set; }
        public double SpacingAngleError { get; set; }
        public double AbsMaxProbeTwistAngle { get; set; }
        public double AbsMaxProbeDirectionAngle { get; set; }

        #endregion
    }
}
