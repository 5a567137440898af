/*
 * Forwards each call to the native driver through the_api, using the method's own name, taken with
 * nameof, as the key. Commands pass their arguments through Command and return its bool. Readings
 * call TryRead into an out variable and return it, and only the two TryGet methods look at whether
 * the read worked. The two laser line probe state queries answer from cached fields that
 * RefreshProperties brings up to date first, and SetupEvents links the driver's callbacks to this
 * object's Fire methods. Renaming any of these methods changes the name passed to the driver.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class GarroDexImplementer
    {
        public virtual bool ClearProbesFile()
        {
            return the_api.Command(nameof(ClearProbesFile));
        }

        public virtual bool EnableArmAsMouse(bool enable)
        {
            // The bool is passed on as given, so switching on and switching off use the same call
            // name.
            return the_api.Command(nameof(EnableArmAsMouse), enable);
        }

        public virtual bool EnableArmButtonStateUpdates(bool enable)
        {
            return the_api.Command(nameof(EnableArmButtonStateUpdates), enable);
        }

        public virtual bool EnableCogUpdates(bool enable)
        {
            return the_api.Command(nameof(EnableCogUpdates), enable);
        }

        public virtual bool EnableEightAxis(bool enable)
        {
            return the_api.Command(nameof(EnableEightAxis), enable);
        }

        public virtual bool EnableGarroDexUpdates(bool enable)
        {
            return the_api.Command(nameof(EnableGarroDexUpdates), enable);
        }

        public virtual bool EnableIProbe(bool enable)
        {
            return the_api.Command(nameof(EnableIProbe), enable);
        }

        public virtual bool EnableLaserLineProbe(bool enable)
        {
            return the_api.Command(nameof(EnableLaserLineProbe), enable);
        }

        public virtual bool EnableLaserLineProbeUpdates(bool enable)
        {
            return the_api.Command(nameof(EnableLaserLineProbeUpdates), enable);
        }

        public virtual bool EnableReferenceEncoders(bool enable)
        {
            return the_api.Command(nameof(EnableReferenceEncoders), enable);
        }

        public virtual bool EnableStressStops(bool enable)
        {
            return the_api.Command(nameof(EnableStressStops), enable);
        }

        public virtual bool EnableUpdatesOnStress(bool enable)
        {
            return the_api.Command(nameof(EnableUpdatesOnStress), enable);
        }

        public virtual bool EnableWorkingVolumeLimit(bool enabled)
        {
            return the_api.Command(nameof(EnableWorkingVolumeLimit), enabled);
        }

        public virtual double GetAccuracySpec(bool withLlp)
        {
            double value;
            // TryRead's own result is dropped: a failed read returns whatever it left in value,
            // with no signal to the caller.
            the_api.TryRead(nameof(GetAccuracySpec), out value, withLlp);
            return value;
        }

        public virtual ArmCompensationSupport GetArmCompensationSupport()
        {
            // A failed read gives the enum's default, 0, which is NoSupport, so callers cannot
            // tell it from an arm that supports neither compensation.
            ArmCompensationSupport value;
            the_api.TryRead(nameof(GetArmCompensationSupport), out value);
            return value;
        }

        public virtual IVelnonorEightAxis GetEightAxis()
        {
            // For interface results the default is null, so callers must check the result before
            // using it.
            IVelnonorEightAxis value;
            the_api.TryRead(nameof(GetEightAxis), out value);
            return value;
        }

        public virtual HardwareSupportLevel GetHardwareSupportLevel()
        {
            HardwareSupportLevel value;
            the_api.TryRead(nameof(GetHardwareSupportLevel), out value);
            return value;
        }

        public virtual IProbeStatus GetIProbeStatus()
        {
            IProbeStatus value;
            the_api.TryRead(nameof(GetIProbeStatus), out value);
            return value;
        }

        public virtual ILaserLineProbe GetLaserLineProbe()
        {
            ILaserLineProbe value;
            the_api.TryRead(nameof(GetLaserLineProbe), out value);
            return value;
        }

        public virtual ITemperatureDataHistory GetLastTemperatureDataItem()
        {
            ITemperatureDataHistory value;
            the_api.TryRead(nameof(GetLastTemperatureDataItem), out value);
            return value;
        }

        public virtual IProbe GetProbe()
        {
            IProbe value;
            the_api.TryRead(nameof(GetProbe), out value);
            return value;
        }

        /// <summary>
        /// The flag goes to the driver as an extra read argument, as in GetAccuracySpec, and both
        /// methods return 0 when the read fails.
        /// </summary>
        public virtual double GetProbeSpec(bool llpEnable)
        {
            double value;
            the_api.TryRead(nameof(GetProbeSpec), out value, llpEnable);
            return value;
        }

        public virtual ITemperatureDataHistory GetTemperatureDataHistory()
        {
            ITemperatureDataHistory value;
            the_api.TryRead(nameof(GetTemperatureDataHistory), out value);
            return value;
        }

        public virtual bool IsEightAxisCapable()
        {
            // False here means either not capable or not read.
            bool value;
            the_api.TryRead(nameof(IsEightAxisCapable), out value);
            return value;
        }

        public virtual bool IsEightAxisEnabled()
        {
            bool value;
            the_api.TryRead(nameof(IsEightAxisEnabled), out value);
            return value;
        }

        public virtual bool IsIProbeEnabled()
        {
            bool value;
            the_api.TryRead(nameof(IsIProbeEnabled), out value);
            return value;
        }

        /// <summary>
        /// Returns 1 or 0 rather than a bool, taken from the cached is_llp_connected field.
        /// </summary>
        public virtual int IsLaserLineProbeConnected()
        {
            // Must come first; without it the field holds the stale value from the last refresh.
            RefreshProperties();
            return this.is_llp_connected ? 1 : 0;
        }

        public virtual int IsLaserLineProbeEnabled()
        {
            // Refreshes again rather than reusing the connected query's refresh, so calling both
            // queries costs two driver commands.
            RefreshProperties();
            return this.is_llp_enabled ? 1 : 0;
        }

        public virtual bool SaveProbe()
        {
            return the_api.Command(nameof(SaveProbe));
        }

        public virtual bool SetActiveLaserLineProbe(ProbeSeat seat)
        {
            return the_api.Command(nameof(SetActiveLaserLineProbe), seat);
        }

        /// <summary>
        /// This and SetActiveLaserLineProbe take the same ProbeSeat type but are separate commands
        /// with separate names.
        /// </summary>
        public virtual bool SetActiveProbe(ProbeSeat seat)
        {
            return the_api.Command(nameof(SetActiveProbe), seat);
        }

        public virtual bool SetMouseProperties(int mouseSensitivity, int flipAxis, int backButtonMode)
        {
            // The three ints are passed in this order, and their ranges are left to the driver.
            return the_api.Command(nameof(SetMouseProperties), mouseSensitivity, flipAxis, backButtonMode);
        }

        public virtual bool SetProbe(IProbe probe)
        {
            return the_api.Command(nameof(SetProbe), probe);
        }

        public virtual bool SetStressStopsMultiplier(double multiplier)
        {
            // The multiplier is passed unchecked; a zero or negative value reaches the driver as
            // it is.
            return the_api.Command(nameof(SetStressStopsMultiplier), multiplier);
        }

        public virtual bool SetTriggerMode(int triggerMode)
        {
            return the_api.Command(nameof(SetTriggerMode), triggerMode);
        }

        public virtual bool TryGetActiveLaserLineProbe(ref ProbeSeat seat)
        {
            ProbeSeat value;
            // Unlike the other reads, a failed read is reported: the method returns false and
            // leaves the caller's seat unchanged, so the caller should initialise it.
            if (!the_api.TryRead(nameof(TryGetActiveLaserLineProbe), out value))
                return false;
            seat = value;
            return true;
        }

        public virtual bool TryGetActiveProbe(ref ProbeSeat seat)
        {
            ProbeSeat value;
            // Same pattern as the laser line probe seat: seat is written only on success.
            if (!the_api.TryRead(nameof(TryGetActiveProbe), out value))
                return false;
            seat = value;
            return true;
        }

        public virtual bool UpdateBatteryInformation()
        {
            return the_api.Command(nameof(UpdateBatteryInformation));
        }

        public virtual void UpdateProperties()
        {
            // The Command result is discarded, so the caller gets no sign that the update failed.
            the_api.Command(nameof(UpdateProperties));
        }

        /// <summary>
        /// Registers this object's handlers for the driver's native callbacks. Callbacks whose
        /// native payload this wrapper does not decode have no handler here.
        /// </summary>
        private void SetupEvents()
        {
            // Each handler is registered under its delegate type's name, and each delegate wraps a
            // Fire method on this instance, so these driver callbacks raise this wrapper's events.
            the_api.RegisterCallback(nameof(GarroDexButtonStateChangedCallback), new GarroDexButtonStateChangedCallback(FireOnGarroDexButtonStateChanged));
            the_api.RegisterCallback(nameof(IProbeConnectedCallback), new IProbeConnectedCallback(FireOnIProbeConnected));
            the_api.RegisterCallback(nameof(IProbeDisconnectedCallback), new IProbeDisconnectedCallback(FireOnIProbeDisconnected));
            the_api.RegisterCallback(nameof(ActiveProbeChangedCallback), new ActiveProbeChangedCallback(FireOnActiveProbeChanged));
            the_api.RegisterCallback(nameof(LaserLineProbeConnectedCallback), new LaserLineProbeConnectedCallback(FireOnLaserLineProbeConnected));
            the_api.RegisterCallback(nameof(LaserLineProbeDisconnectedCallback), new LaserLineProbeDisconnectedCallback(FireOnLaserLineProbeDisconnected));
            the_api.RegisterCallback(nameof(LaserLineProbeAttachedCallback), new LaserLineProbeAttachedCallback(FireOnLaserLineProbeAttached));
            the_api.RegisterCallback(nameof(LaserLineProbeDetachedCallback), new LaserLineProbeDetachedCallback(FireOnLaserLineProbeDetached));
            the_api.RegisterCallback(nameof(EightAxisDisconnectedCallback), new EightAxisDisconnectedCallback(FireOnEightAxisDisconnected));
        }

        /// <summary>
        /// Brings the cached fields up to date: the driver writes the current values into this
        /// wrapper. Without an answer the cached values stay as they are.
        /// </summary>
        private void RefreshProperties()
        {
            // The wrapper passes itself as the argument and drops the Command result, so
            // IsLaserLineProbeConnected and IsLaserLineProbeEnabled cannot tell when a refresh has
            // failed.
            the_api.Command(nameof(RefreshProperties), this);
        }
    }
}
