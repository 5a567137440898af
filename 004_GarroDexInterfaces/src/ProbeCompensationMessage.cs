namespace GarroDex.Interfaces
{
    /// <summary>
    /// Only the first member has an explicit value. The rest count up from 0, so the order must
    /// match whatever emits these codes. Insert new members only at the end.
    /// </summary>
    public enum ProbeCompensationMessage
    {
        // Message values
        CAL_MESSAGE_NONE = 0, // No current Message
        CAL_MESSAGE_SPHERE7_1, // Sphere 7 Case #1 (Outside per 7 positions)
        CAL_MESSAGE_SPHERE7_2, // Sphere 7 Case #2 (off by Z only)
        CAL_MESSAGE_SPHERE7_3, // Sphere 7 Case #3 (1 direction only change)
        CAL_MESSAGE_SAME_DIRECTION, // Unable to determine compensation direction
        CAL_MESSAGE_START_2ND_SET, // Start 2nd compensation set
        CAL_MESSAGE_START_3RD_SET, // Start 3rd compensation set
        CAL_ERROR_PROBE_DIAMETER_1, // Diameter used was too large. Using 0.125
        CAL_ERROR_NOT_ENOUGH_POINTS, // Not enough points provided for fit.
        INVALID_PROBE_BEING_USED, // Wrong type of probe installed, return an error
        /// <summary>
        /// Reported when the set point and the fit point agree within tolerance.
        /// </summary>
        GARRODEX_COMPENSATION_UNCHANGED, // Set point and fit point within tolerance, no change to
        // compensation
        SUGGEST_SECOND_SPAT, // Probe initialized was different then expected, Suggest SPAT
        INVALID_USER_COMPENSATION_DATA_SET, // Invalid user compensation from file, don't use it.
        INVALID_SPAT_DATA_SET, // Invalid SPAT data from file, don't use it.
        /// <summary>
        /// Raised when SPAT is cancelled a second time after calibration has started.
        /// </summary>
        SPAT_CANCELED_MUST_RESTART_TO_CONTINUE, // (C1138) SPAT was canceled a second time after Calibration was
        // started
        HOLE_CAL_ERROR2, // Diameter used in hole probe compensation was too small. Using 0.125
        LLP_PLANE_LINE_DENSITY_LOW, // An invalid plane was recorded due to point density. Plane fit is discarded.
        LLP_PLANE_LINE_ON_EDGE_ERROR, // An invalid plane was recorded by the probe. Plane fit is discarded.
        LLP_PLANE_OUT_OF_RANGE, // An invalid plane was recorded by the probe. Plane fit is discarded.
        /// <summary>
        /// Comes without a message, like the last member. Its meaning follows only from its name.
        /// </summary>
        LLP_PLANE_COMPENSATION_POINT_NOT_FAR_ENOUGH,
        CALL_MESSAGE_SPHERE7_TOP_1, // Hit + compensation quadrant match.  Seat is defininitely wrong.
        CALL_MESSAGE_SPHERE7_TOP_2, // Hit + compensation spike on Y axis only.  Nail can not be used.
        CALL_MESSAGE_SPHERE7_TOP_3, // Compensation spike on Y axis only.  Nail needs attention.
        CALL_MESSAGE_SPHERE7_TOP_4, // Compensation spike in Z axis Only.
        CALL_MESSAGE_SPHERE7_TOP_5,

        // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
        None = CAL_MESSAGE_NONE,
        ErrorNone = CAL_MESSAGE_NONE,
        MessageOK = CAL_MESSAGE_NONE,
        ProbeCompensationMessageSphere7_1 = CAL_MESSAGE_SPHERE7_1,
        ProbeCompensationMessageSphere7_2 = CAL_MESSAGE_SPHERE7_2,
        ProbeCompensationMessageSphere7_3 = CAL_MESSAGE_SPHERE7_3,
        ProbeCompensationMessageSameDirection = CAL_MESSAGE_SAME_DIRECTION,
        ProbeCompensationMessageStart2ndSet = CAL_MESSAGE_START_2ND_SET,
        ProbeCompensationMessageStart3ndSet = CAL_MESSAGE_START_3RD_SET,
        ProbeCompensationMessageErrorProbeDiamter = CAL_ERROR_PROBE_DIAMETER_1,
        ProbeCompensationMessageErrorNotEnoughPoints = CAL_ERROR_NOT_ENOUGH_POINTS,
        ProbeCompensationMessageErrorInvalidProbeBeingUsed = INVALID_PROBE_BEING_USED,
        ProbeCompensationMessageErrorCompensationUnchanged = GARRODEX_COMPENSATION_UNCHANGED,
        ProbeCompensationMessageErrorSuggestSecondSpat = SUGGEST_SECOND_SPAT,
        ProbeCompensationMessageErrorInvalidUserCompensationDataSet = INVALID_USER_COMPENSATION_DATA_SET,
        ProbeCompensationMessageErrorInvalidSpatDataSet = INVALID_SPAT_DATA_SET,
        ProbeCompensationMessageErrorSpatCanceledMustRestart = SPAT_CANCELED_MUST_RESTART_TO_CONTINUE,
        ProbeCompensationMessageErrorHoleCalError2 = HOLE_CAL_ERROR2,
        ProbeCompensationMessageLaserLineDensityLow = LLP_PLANE_LINE_DENSITY_LOW,
        ProbeCompensationMessageLaserLineOnTheEdge = LLP_PLANE_LINE_ON_EDGE_ERROR,
        ProbeCompensationMessageLaserLineOutOfRange = LLP_PLANE_OUT_OF_RANGE,
        ProbeCompensationMessagePointTooCloseToPrevious = LLP_PLANE_COMPENSATION_POINT_NOT_FAR_ENOUGH,
        ProbeCompensationMessageSphere7_Top_1 = CALL_MESSAGE_SPHERE7_TOP_1,
        ProbeCompensationMessageSphere7_Top_2 = CALL_MESSAGE_SPHERE7_TOP_2,
        ProbeCompensationMessageSphere7_Top_3 = CALL_MESSAGE_SPHERE7_TOP_3,
        ProbeCompensationMessageSphere7_Top_4 = CALL_MESSAGE_SPHERE7_TOP_4,
        ProbeCompensationMessageSphere7_Top_5 = CALL_MESSAGE_SPHERE7_TOP_5,
        ProbeCompensationPerform = CALL_MESSAGE_SPHERE7_TOP_5 + 1,
        ArmMoved,
        HasProbeBadware,
        AutoCompFailProbeNotMoved,
        AutoCompFailHandleAngleRangeNotGreaterThan180,
        AutoCompFailHandleAngleRangeTooSmall
    }
}
