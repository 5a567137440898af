/*
 * Drives a sphere probe-compensation session on one device, addressed by serial number.
 * StartCompensation begins the session; GoBackAPoint, ResetCompensation, OkayCompensation and
 * CancelCompensation act on that same serial number. Known master sphere settings are read and
 * stored through their own calls, apart from the per-call start options. Three validation methods
 * compare current Euler angles against base angles for the 7-axis, 7-axis top-seat and 6-axis
 * cases. Four events report errors, data updates, completion and probe adapter updates.
 */
using System;
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface ISphereCompensationManager
    {
        /// <summary>
        /// knownSphereDiameter is paired with the useKnownSphere flag, while guidance and
        /// enableAdapter are separate switches; each bool is marshaled as one byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool StartCompensation(string garroDexSerialNumber, [MarshalAs(UnmanagedType.U1)] bool useKnownSphere, 
                               double knownSphereDiameter, [MarshalAs(UnmanagedType.U1)] bool guidance,
                               [MarshalAs(UnmanagedType.U1)] bool enableAdapter);

        [return: MarshalAs(UnmanagedType.U1)]
        bool CancelCompensation(string garroDexSerialNumber);

        [return: MarshalAs(UnmanagedType.U1)]
        bool GoBackAPoint(string garroDexSerialNumber);

        /// <summary>
        /// Takes the same parameter list as StartCompensation instead of a shorter set.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool ResetCompensation(string garroDexSerialNumber, [MarshalAs(UnmanagedType.U1)] bool useKnownSphere, 
                               double knownSphereDiameter, [MarshalAs(UnmanagedType.U1)] bool guidance,
                               [MarshalAs(UnmanagedType.U1)] bool enableAdapter);

        [return: MarshalAs(UnmanagedType.U1)]
        bool OkayCompensation(string garroDexSerialNumber);

        [return: MarshalAs(UnmanagedType.U1)]
        bool GetKnownMasterSphereEnabled(string garroDexSerialNumber);

        /// <summary>
        /// Returns a plain double with no success flag, unlike the bool result of
        /// SetKnownMasterSphereData.
        /// </summary>
        double GetKnownMasterSphereDiameter(string garroDexSerialNumber);

        /// <summary>
        /// Stores the enabled flag and the diameter together in one call, while reading them back
        /// takes two separate calls.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetKnownMasterSphereData(string garroDexSerialNumber, [MarshalAs(UnmanagedType.U1)] bool masterSphereEnabled,
                                      double masterSphereDiameter);

        // Validate the 7 Axis sphere compensation
        ISphereCompensationValidation ValidatePoint7Axis(double currentEulerA, double currentEulerB, double currentEulerC,
                                                         double baseEulerA, double baseEulerB, double baseEulerC,
                                                         double coneOpeningAngleError, double probeTwistAngleError,
                                                         double spacingAngleError, CompensationSet set);

        // Validate the 7 Axis top seat compensation
        ISphereCompensationValidation ValidatePoint7AxisTopSeat(double x, double y, double z,
                                                                double currentEulerA, double currentEulerB,
                                                                double currentEulerC, double baseEulerA,
                                                                double baseEulerB, double baseEulerC,
                                                                CompensationSet set);

        // Validate the 6 Axis sphere compensation
        ISphereCompensationValidation ValidatePoint6Axis(double currentEulerA, double currentEulerB, double currentEulerC,
                                                         double baseEulerA, double baseEulerB, double baseEulerC,
                                                         CompensationSet set);

        /// <summary>
        /// Each of the four events has its own argument type, so a handler must be attached to each
        /// event it needs.
        /// </summary>
        event EventHandler<SphereCompensationErrorEventArgs> SphereCompensationErrorMessage;
        event EventHandler<SphereCompensationDataUpdateEventArgs> SphereCompensationDataUpdate;
        event EventHandler<SphereCompensationCompleteEventArgs> SphereCompensationCompleted;
        event EventHandler<SphereCompensationProbeAdapterUpdateEventArgs> SphereCompensationProbeAdapterUpdate;
    }
}
