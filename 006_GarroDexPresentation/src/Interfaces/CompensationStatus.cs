namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Possible compensation status.
    /// </summary>
    public enum CompensationStatus
    {
        /// <summary>
        /// None is the default value, so an unset status reads as None.
        /// </summary>
        None,
        Evaluating,
        Success,
        Failed,
        Invalid,

        // Names used by the files of a newer edition; appended, so existing values stay.
        Passed = Success,
        ValidAndPassed = Success,
        Compensated = Success,
        NotCompensated = Failed,
        ValidButOutOfTolerance = Failed
    }
}
