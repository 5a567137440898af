/*
 * Wraps one connected arm for managed callers. Each property getter calls RefreshProperties and
 * then returns a cached field. CheckLookupTable passes its argument straight to the native layer.
 * The Fire methods turn native callback arguments into typed event args stamped with the cached
 * serial number, then raise them through copy-then-invoke helpers. The cached fields are internal,
 * so other code in the assembly can write them, while the public members only read them.
 */
using System;
using GarroDex.Interfaces;

using System.Runtime.InteropServices;








namespace GarroDex.Net
{
    internal partial class GarroDexImplementer : IGarroDex
    {

        /// <summary>
        /// Stores the API singleton, then gives each cached value an empty or zero start: an empty
        /// serial, DateTime.MinValue dates, 0 numbers and false flags. SetupEvents is called last,
        /// after all these fields are set. garrodex_update_thread is not touched here and keeps the
        /// default false.
        /// </summary>
        internal GarroDexImplementer(GarroDexApiSingleton api)
        {
            this.the_api = api;
            this.serial_number = "";
            this.garrodex_model = default(GarroDexModel);
            this.number_of_encoders = 0;
            this.compensation_date = DateTime.MinValue;
            this.certification_date = DateTime.MinValue;
            this.firmware_version = 0.0;
            this.unit_scale = 0.0;
            this.iprobe_capable = false;
            this.is_llp_connected = false;
            this.is_llp_enabled = false;
            this.trigger_mode = 0;
            this.stress_stops_enabled = false;
            this.working_volume_limit_enabled = false;
            this.stress_stops_multiplier = 0.0;
            this.mouse_sensitivity = 0;
            this.flip_axis = 0;
            this.back_button_mode = 0;
            this.battery_active = false;
            this.battery_voltage = 0.0;
            this.battery_current = 0.0;
            this.battery_percentage_remaining = 0.0;
            this.battery_2_active = false;
            this.battery_2_voltage = 0.0;
            this.battery_2_current = 0.0;
            this.battery_2_percentage_remaining = 0.0;
            this.connected_clients = 0;
            this.reference_encoders_enabled = false;
            this.arm_as_mouse = false;


            SetupEvents();
        }

        /// <summary>
        /// Leaves every field at its CLR default and does not call SetupEvents. the_api is null, so
        /// CheckLookupTable needs it assigned first, and any Fire method would put a null serial
        /// number into its event args.
        /// </summary>
        internal GarroDexImplementer()
        {

        }

        /// <summary>
        /// Forwards the native button state and timestamp unchanged. It reads serial_number
        /// directly rather than through SerialNumber, so raising the event does not trigger
        /// RefreshProperties.
        /// </summary>
        internal void FireOnGarroDexButtonStateChanged(int button_state, int timestamp)
        {
            this.raise_GarroDexButtonStateChanged(this, new GarroDexButtonStateChangedEventArgs(this.serial_number, button_state, timestamp));
        }
        internal void FireOnIProbeConnected()
        {
            // Probe and active-probe notifications carry only the arm serial number; the native
            // callback passes nothing else.
            this.raise_IProbeConnected(this, new IProbeConnectedEventArgs(this.serial_number));

        }

        internal void FireOnIProbeDisconnected()
        {
            this.raise_IProbeDisconnected(this, new IProbeDisconnectedEventArgs(this.serial_number));

        }

        internal void FireOnActiveProbeChanged()
        {
            this.raise_ActiveProbeChanged(this, new ActiveProbeChangedUpdateEventArgs(this.serial_number));

        }

        /// <summary>
        /// llp_enabled arrives as a one-byte bool. The probe's integer serial becomes text through
        /// ToString, so 40123 is delivered as "40123". The arm serial comes from the cached field.
        /// </summary>
        internal void FireOnLaserLineProbeConnected([MarshalAs(UnmanagedType.U1)] bool llp_enabled, int llp_serial_number)
        {

            this.raise_LaserLineProbeConnected(this, new
                        LaserLineProbeConnectedEventArgs(this.serial_number, llp_enabled, llp_serial_number.ToString()));

        }

        /// <summary>
        /// Mirrors the connected case, with the same bool marshalling and the same conversion of
        /// the probe serial to a string.
        /// </summary>
        internal void FireOnLaserLineProbeDisconnected([MarshalAs(UnmanagedType.U1)] bool llp_enabled, int llp_serial_number)
        {
            this.raise_LaserLineProbeDisconnected(this, new
                        LaserLineProbeDisconnectedEventArgs(this.serial_number, llp_enabled, llp_serial_number.ToString()));

        }

        /// <summary>
        /// Attach and detach pass only the probe serial, converted to text the same way, with no
        /// enabled flag.
        /// </summary>
        internal void FireOnLaserLineProbeAttached(int llp_serial_number)
        {
            this.raise_LaserLineProbeAttached(this, new
                        LaserLineProbeAttachedEventArgs(this.serial_number, llp_serial_number.ToString()));

        }

        internal void FireOnLaserLineProbeDetached(int llp_serial_number)
        {
            this.raise_LaserLineProbeDetached(this, new
                        LaserLineProbeDetachedEventArgs(this.serial_number, llp_serial_number.ToString()));

        }

        internal void FireOnEightAxisDisconnected()
        {
            // The event args type carries just the arm serial number, like the probe connect and
            // disconnect events.
            this.raise_EightAxisDisconnected(this, new VelnonorEightAxisDisconnectedEventArgs(this.serial_number));

        }

        /// <summary>
        /// Every getter below calls RefreshProperties before returning its field. Reading five
        /// properties in a row therefore makes five RefreshProperties calls, and each value is
        /// whatever that call leaves in the field. Reading the value only once avoids the repeated
        /// calls.
        /// </summary>
        public virtual string SerialNumber
        {
            get
            {
                RefreshProperties();
                return this.serial_number;
            }
        }

        /// <summary>
        /// Before any refresh writes the field, this returns default(GarroDexModel), the value the
        /// constructor stores.
        /// </summary>
        public virtual GarroDexModel ArmModel
        {
            get
            {
                RefreshProperties();
                return this.garrodex_model;
            }
        }

        public virtual int EncoderCount
        {
            get
            {
                RefreshProperties();
                return this.number_of_encoders;
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue until something in the assembly writes a real date into
        /// compensation_date; CertificationDate works the same way.
        /// </summary>
        public virtual DateTime CompensationDate
        {
            get
            {
                RefreshProperties();
                return this.compensation_date;
            }
        }

        public virtual DateTime CertificationDate
        {
            get
            {
                RefreshProperties();
                return this.certification_date;
            }
        }

        public virtual double FirmwareVersion
        {
            get
            {
                RefreshProperties();
                return this.firmware_version;
            }
        }

        public virtual double UnitScale
        {
            get
            {
                RefreshProperties();
                return this.unit_scale;
            }
        }

        public virtual bool IsIProbeCapable
        {
            // U1 makes the returned bool marshal as one byte rather than the four-byte Win32 BOOL.
            // The other bool getters use the same attribute.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                RefreshProperties();
                return this.iprobe_capable;
            }
        }

        public virtual int TriggerMode
        {
            get
            {
                RefreshProperties();
                return this.trigger_mode;
            }
        }

        public virtual bool StressStopsEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                RefreshProperties();
                return this.stress_stops_enabled;
            }
        }

        public virtual bool WorkingVolumeLimitEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                RefreshProperties();
                return this.working_volume_limit_enabled;
            }
        }

        public virtual double StressStopsMultiplier
        {
            get
            {
                RefreshProperties();
                return this.stress_stops_multiplier;
            }
        }

        public virtual int MouseSensitivity
        {
            get
            {
                RefreshProperties();
                return this.mouse_sensitivity;
            }
        }

        public virtual int FlipAxis
        {
            get
            {
                RefreshProperties();
                return this.flip_axis;
            }
        }

        public virtual int BackButtonMode
        {
            get
            {
                RefreshProperties();
                return this.back_button_mode;
            }
        }

        public virtual bool BatteryActive
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                RefreshProperties();
                return this.battery_active;
            }
        }

        public virtual double BatteryVoltage
        {
            get
            {
                RefreshProperties();
                return this.battery_voltage;
            }
        }

        public virtual double BatteryCurrent
        {
            get
            {
                RefreshProperties();
                return this.battery_current;
            }
        }

        public virtual double BatteryPercentageRemaining
        {
            get
            {
                RefreshProperties();
                return this.battery_percentage_remaining;
            }
        }

        public virtual bool Battery2Active
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                RefreshProperties();
                return this.battery_2_active;
            }
        }

        public virtual double Battery2Voltage
        {
            get
            {
                RefreshProperties();
                return this.battery_2_voltage;
            }
        }

        public virtual double Battery2Current
        {
            get
            {
                RefreshProperties();
                return this.battery_2_current;
            }
        }

        public virtual double Battery2PercentageRemaining
        {
            get
            {
                RefreshProperties();
                return this.battery_2_percentage_remaining;
            }
        }

        public virtual int ConnectedClientCount
        {
            get
            {
                RefreshProperties();
                return this.connected_clients;
            }
        }

        public virtual bool ReferenceEncodersEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                RefreshProperties();
                return this.reference_encoders_enabled;
            }
        }

        public virtual bool ArmAsMouse
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                RefreshProperties();
                return this.arm_as_mouse;
            }
        }

        /// <summary>
        /// The int is reinterpreted as a uint in an unchecked context, so -1 reaches the native
        /// side as 4294967295 and non-negative values pass through unchanged. GC.KeepAlive keeps
        /// this object reachable until the native call returns, so it cannot be collected or
        /// finalized while that call is still running.
        /// </summary>
        public virtual unsafe void CheckLookupTable(int parameter)
        {
            NativeMethods.Check_Lookup_Table(this.the_api.native_layer, (uint)parameter);
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Declared virtual as part of the interface; subscribers are invoked by
        /// raise_GarroDexUpdate.
        /// </summary>
        public virtual event EventHandler<GarroDexUpdateEventArgs> GarroDexUpdate;

        /// <summary>
        /// Copies the handler list into a local before the null check, so a subscriber removed on
        /// another thread between the check and the call cannot leave a null delegate to invoke.
        /// With no subscribers nothing happens. Handlers run synchronously on the calling thread,
        /// and an exception from one skips the rest and propagates back to the caller.
        /// </summary>
        protected virtual void raise_GarroDexUpdate(object sender, GarroDexUpdateEventArgs e)
        {
            EventHandler<GarroDexUpdateEventArgs> invocationListHandler = this.GarroDexUpdate;
            if (invocationListHandler != null)
            {
                invocationListHandler(sender, e);
            }
        }
        public virtual event EventHandler<GarroDexButtonStateChangedEventArgs> GarroDexButtonStateChanged;

        /// <summary>
        /// Same copy-then-invoke pattern as raise_GarroDexUpdate. Being protected virtual, it lets
        /// a derived type change how the event is raised.
        /// </summary>
        protected virtual void raise_GarroDexButtonStateChanged(object sender, GarroDexButtonStateChangedEventArgs e)
        {
            EventHandler<GarroDexButtonStateChangedEventArgs> invocationListHandler = this.GarroDexButtonStateChanged;
            if (invocationListHandler != null)
            {
                invocationListHandler(sender, e);
            }
        }
        public virtual event EventHandler<IProbeConnectedEventArgs> IProbeConnected;

        /// <summary>
        /// Same pattern; an unsubscribed event is silently skipped.
        /// </summary>
        protected virtual void raise_IProbeConnected(object sender, IProbeConnectedEventArgs e)
        {
            EventHandler<IProbeConnectedEventArgs> invocationListHandler = this.IProbeConnected;
            if (invocationListHandler != null)
            {
                invocationListHandler(sender, e);
            }
        }
        public virtual event EventHandler<IProbeDisconnectedEventArgs> IProbeDisconnected;

        protected virtual void raise_IProbeDisconnected(object sender, IProbeDisconnectedEventArgs e)
        {
            EventHandler<IProbeDisconnectedEventArgs> invocationListHandler = this.IProbeDisconnected;
            if (invocationListHandler != null)
            {
                invocationListHandler(sender, e);
            }
        }
        public virtual event EventHandler<ActiveProbeChangedUpdateEventArgs> ActiveProbeChanged;

        protected virtual void raise_ActiveProbeChanged(object sender, ActiveProbeChangedUpdateEventArgs e)
        {
            EventHandler<ActiveProbeChangedUpdateEventArgs> invocationListHandler = this.ActiveProbeChanged;
            if (invocationListHandler != null)
            {
                invocationListHandler(sender, e);
            }
        }
        public virtual event EventHandler<LaserLineProbeConnectedEventArgs> LaserLineProbeConnected;

        /// <summary>
        /// Same pattern. The args were built in FireOnLaserLineProbeConnected, so the probe serial
        /// is already a string here.
        /// </summary>
        protected virtual void raise_LaserLineProbeConnected(object sender, LaserLineProbeConnectedEventArgs e)
        {
            EventHandler<LaserLineProbeConnectedEventArgs> invocationListHandler = this.LaserLineProbeConnected;
            if (invocationListHandler != null)
            {
                invocationListHandler(sender, e);
            }
        }
        public virtual event EventHandler<LaserLineProbeDisconnectedEventArgs> LaserLineProbeDisconnected;

        protected virtual void raise_LaserLineProbeDisconnected(object sender, LaserLineProbeDisconnectedEventArgs e)
        {
            EventHandler<LaserLineProbeDisconnectedEventArgs> invocationListHandler = this.LaserLineProbeDisconnected;
            if (invocationListHandler != null)
            {
                invocationListHandler(sender, e);
            }
        }
        public virtual event EventHandler<LaserLineProbeAttachedEventArgs> LaserLineProbeAttached;

        protected virtual void raise_LaserLineProbeAttached(object sender, LaserLineProbeAttachedEventArgs e)
        {
            EventHandler<LaserLineProbeAttachedEventArgs> invocationListHandler = this.LaserLineProbeAttached;
            if (invocationListHandler != null)
            {
                invocationListHandler(sender, e);
            }
        }
        public virtual event EventHandler<LaserLineProbeDetachedEventArgs> LaserLineProbeDetached;

        protected virtual void raise_LaserLineProbeDetached(object sender, LaserLineProbeDetachedEventArgs e)
        {
            EventHandler<LaserLineProbeDetachedEventArgs> invocationListHandler = this.LaserLineProbeDetached;
            if (invocationListHandler != null)
            {
                invocationListHandler(sender, e);
            }
        }
        public virtual event EventHandler<VelnonorEightAxisDisconnectedEventArgs> EightAxisDisconnected;

        /// <summary>
        /// Same pattern. This is the last raise helper, and its args type carries only the arm
        /// serial number.
        /// </summary>
        protected virtual void raise_EightAxisDisconnected(object sender, VelnonorEightAxisDisconnectedEventArgs e)
        {
            EventHandler<VelnonorEightAxisDisconnectedEventArgs> invocationListHandler = this.EightAxisDisconnected;
            if (invocationListHandler != null)
            {
                invocationListHandler(sender, e);
            }
        }

        /// <summary>
        /// Provides native_layer to CheckLookupTable. Only the constructor that takes the singleton
        /// sets it.
        /// </summary>
        internal GarroDexApiSingleton the_api;
        /// <summary>
        /// The cached values below are written by code elsewhere in the assembly. The getters in
        /// this class only read them after RefreshProperties.
        /// </summary>
        internal string serial_number;
        internal GarroDexModel garrodex_model;
        internal int number_of_encoders;
        internal DateTime compensation_date;
        internal DateTime certification_date;
        internal double firmware_version;
        internal double unit_scale;
        internal bool iprobe_capable;
        internal bool is_llp_connected;
        internal bool is_llp_enabled;
        internal int trigger_mode;
        internal bool stress_stops_enabled;
        internal bool working_volume_limit_enabled;
        internal double stress_stops_multiplier;
        internal int mouse_sensitivity;
        internal int flip_axis;
        internal int back_button_mode;
        internal bool battery_active;
        internal double battery_voltage;
        internal double battery_current;
        internal double battery_percentage_remaining;
        internal bool battery_2_active;
        internal double battery_2_voltage;
        internal double battery_2_current;
        internal double battery_2_percentage_remaining;
        internal int connected_clients;
        internal bool reference_encoders_enabled;
        internal bool arm_as_mouse;
        internal bool garrodex_update_thread;


        /// <summary>
        /// The nested delegate types describe native callback signatures. Their parameters match
        /// the Fire methods: for example, LaserLineProbeConnectedCallback(bool, int) matches
        /// FireOnLaserLineProbeConnected.
        /// </summary>
        internal delegate void GarroDexUpdateCallback();

        internal delegate void GarroDexButtonStateChangedCallback(int button_state, int timestamp);
        internal delegate void IProbeConnectedCallback();
        internal delegate void IProbeDisconnectedCallback();
        internal delegate void ActiveProbeChangedCallback();
        /// <summary>
        /// U1 on the delegate parameter means the native caller passes the bool as a single byte
        /// when this delegate is marshalled as a function pointer.
        /// </summary>
        internal delegate void LaserLineProbeConnectedCallback([MarshalAs(UnmanagedType.U1)] bool llp_enabled, int llp_serial_number);
        internal delegate void LaserLineProbeDisconnectedCallback([MarshalAs(UnmanagedType.U1)] bool llp_enabled, int llp_serial_number);
        internal delegate void LaserLineProbeAttachedCallback(int llp_serial_number);
        internal delegate void LaserLineProbeDetachedCallback(int llp_serial_number);
        internal delegate void EightAxisDisconnectedCallback();




    }



}
