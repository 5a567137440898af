namespace GarroDex.Presentation.DataModels.Probe.Calibration
{
    /// <summary>
    /// Progress of a compensation run. All counts default to zero through the parameterless
    /// constructor.
    /// </summary>
    public class CompensationState
    {
        #region Constructors 

        public CompensationState() { }

        /// <summary>
        /// The arguments follow the property order. Values are stored as given, with no range check
        /// against each other.
        /// </summary>
        public CompensationState(int currentSet, int currentSetNumberOfPointsNeeded, int currentPointToMeasure, int numberOfPointsMeasured)
            : this()
        {
            CurrentSet = currentSet;
            CurrentSetNumberOfPointsNeeded = currentSetNumberOfPointsNeeded;
            CurrentPointToMeasure = currentPointToMeasure;
            NumberOfPointsMeasured = numberOfPointsMeasured;
        }

        #endregion

        #region Public Properties 
        /// <summary>
        /// Current Compensation Data Set being measured
        /// </summary>
        public int CurrentSet { get; set; }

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
        #endregion

    }
}
