/*
 * Passes each sphere compensation step of an arm, named by its serial number, to the driver layer
 * the_api. Commands return the driver's bool, and reads return whatever TryRead wrote. SetupEvents
 * links two driver callbacks to this object's Fire handlers. Each call is keyed by its own method
 * name through nameof, so renaming a method or a callback delegate type changes the key the driver
 * receives.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class SphereCompensationManagerImplementer
    {
        public virtual bool CancelCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(CancelCompensation), garroDexSerialNumber);
        }

        /// <summary>
        /// The TryRead success flag is dropped here, unlike in AddProbeToList, which turns a failed
        /// read into -1. The caller gets whatever TryRead left in value and cannot tell a failed
        /// read from a real diameter.
        /// </summary>
        public virtual double GetKnownMasterSphereDiameter(string garroDexSerialNumber)
        {
            double value;
            the_api.TryRead(nameof(GetKnownMasterSphereDiameter), out value, garroDexSerialNumber);
            return value;
        }

        /// <summary>
        /// Follows the same pattern as the diameter read, so a failed read and a disabled master
        /// sphere both come back as false.
        /// </summary>
        public virtual bool GetKnownMasterSphereEnabled(string garroDexSerialNumber)
        {
            bool value;
            the_api.TryRead(nameof(GetKnownMasterSphereEnabled), out value, garroDexSerialNumber);
            return value;
        }

        public virtual bool GoBackAPoint(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(GoBackAPoint), garroDexSerialNumber);
        }

        public virtual bool OkayCompensation(string garroDexSerialNumber)
        {
            return the_api.Command(nameof(OkayCompensation), garroDexSerialNumber);
        }

        /// <summary>
        /// Takes the same five values as StartCompensation and forwards them in declaration order,
        /// so both driver calls get matching argument lists.
        /// </summary>
        public virtual bool ResetCompensation(string garroDexSerialNumber, bool useKnownSphere, double knownSphereDiameter, bool guidance, bool enableAdapter)
        {
            return the_api.Command(nameof(ResetCompensation), garroDexSerialNumber, useKnownSphere, knownSphereDiameter, guidance, enableAdapter);
        }

        /// <summary>
        /// Writes the pair that GetKnownMasterSphereEnabled and GetKnownMasterSphereDiameter read
        /// back.
        /// </summary>
        public virtual bool SetKnownMasterSphereData(string garroDexSerialNumber, bool masterSphereEnabled, double masterSphereDiameter)
        {
            return the_api.Command(nameof(SetKnownMasterSphereData), garroDexSerialNumber, masterSphereEnabled, masterSphereDiameter);
        }

        public virtual bool StartCompensation(string garroDexSerialNumber, bool useKnownSphere, double knownSphereDiameter, bool guidance, bool enableAdapter)
        {
            return the_api.Command(nameof(StartCompensation), garroDexSerialNumber, useKnownSphere, knownSphereDiameter, guidance, enableAdapter);
        }

        /// <summary>
        /// Passes the current and base Euler angles with the CompensationSet. The result is an
        /// interface, so a read that yields the type's default returns null, which callers have to
        /// handle.
        /// </summary>
        public virtual ISphereCompensationValidation ValidatePoint6Axis(double currentEulerA, double currentEulerB, double currentEulerC, double baseEulerA, double baseEulerB, double baseEulerC, CompensationSet set)
        {
            ISphereCompensationValidation value;
            the_api.TryRead(nameof(ValidatePoint6Axis), out value, currentEulerA, currentEulerB, currentEulerC, baseEulerA, baseEulerB, baseEulerC, set);
            return value;
        }

        /// <summary>
        /// Sends the six angles of ValidatePoint6Axis plus three angle errors, ahead of the set.
        /// </summary>
        public virtual ISphereCompensationValidation ValidatePoint7Axis(double currentEulerA, double currentEulerB, double currentEulerC, double baseEulerA, double baseEulerB, double baseEulerC, double coneOpeningAngleError, double probeTwistAngleError, double spacingAngleError, CompensationSet set)
        {
            ISphereCompensationValidation value;
            the_api.TryRead(nameof(ValidatePoint7Axis), out value, currentEulerA, currentEulerB, currentEulerC, baseEulerA, baseEulerB, baseEulerC, coneOpeningAngleError, probeTwistAngleError, spacingAngleError, set);
            return value;
        }

        /// <summary>
        /// Sends an x, y, z position before the six angles, and gives the same null result when the
        /// read fails.
        /// </summary>
        public virtual ISphereCompensationValidation ValidatePoint7AxisTopSeat(double x, double y, double z, double currentEulerA, double currentEulerB, double currentEulerC, double baseEulerA, double baseEulerB, double baseEulerC, CompensationSet set)
        {
            ISphereCompensationValidation value;
            the_api.TryRead(nameof(ValidatePoint7AxisTopSeat), out value, x, y, z, currentEulerA, currentEulerB, currentEulerC, baseEulerA, baseEulerB, baseEulerC, set);
            return value;
        }

        /// <summary>
        /// Registers this object's handlers for the driver's native callbacks. Callbacks whose
        /// native payload this wrapper does not decode have no handler here.
        /// </summary>
        private void SetupEvents()
        {
            // Each handler is a delegate over a Fire method, keyed by the delegate type's name, so
            // the driver's callback name must match that type name.
            the_api.RegisterCallback(nameof(SphereCompensationErrorCallback), new SphereCompensationErrorCallback(FireOnSphereCompensationErrorMessage));
            the_api.RegisterCallback(nameof(SphereCompensationProbeAdapterUpdateCallback), new SphereCompensationProbeAdapterUpdateCallback(FireOnSphereCompensationProbeAdapterUpdate));
        }
    }
}
