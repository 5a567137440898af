/*
 * Holds one laser line probe's settings and status in a flat set of internal fields and exposes
 * them through ILaserLineProbe properties and five events. Every property getter except GetID and
 * Seat calls RefreshProperties before it reads its field, while setters only store the value they
 * are given. The constructor that takes the API singleton stores it, gives most fields a
 * placeholder default and then calls SetupEvents; the parameterless constructor sets the same
 * defaults with a null API and no event setup. Event subscriptions go through synchronized add and
 * remove accessors, and each raise_ method invokes a snapshot of its handler list.
 * CheckForGeneralExceptions rejects the name and serial placeholders, so it throws until real
 * identity values are stored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    unsafe partial class LaserLineProbeImplementer : ILaserLineProbe
    {
        /// <summary>
        /// Callback shape with no arguments and no result; it carries nothing, so a receiver learns
        /// only that an update happened.
        /// </summary>
        internal delegate void LaserLineProbeUpdateCallback();
        /// <summary>
        /// Same empty shape as the update callback above, declared as its own delegate type so the
        /// two cannot be passed in each other's place.
        /// </summary>
        internal delegate void LaserLineProbeColorUpdateCallback();
        /// <summary>
        /// Declared unsafe because its only parameter is a raw std.gt pointer named serial_number.
        /// </summary>
        internal unsafe delegate void LaserLineProbeImageUpdateCallback(
            std.gt* serial_number);
        /// <summary>
        /// Same pointer-taking signature as the image callback, kept as a separate delegate type.
        /// </summary>
        internal unsafe delegate void CogUpdateCallback(
            std.gt* serial_number);

        /// <summary>
        /// The I1 attribute on passed makes the bool cross as a single byte when this delegate is
        /// marshaled to or from native code, rather than the default four-byte Win32 BOOL.
        /// </summary>
        internal unsafe delegate void AutoLlpSettingsCompletedCallback(
            std.gt* serial_number,
            [MarshalAs(UnmanagedType.I1)] bool passed);

        /// <summary>
        /// API singleton this probe was built with; it is null when the parameterless constructor
        /// is used, so code reaching through it must allow for that case.
        /// </summary>
        internal GarroDexApiSingleton the_api;

        /// <summary>
        /// Sets every field in the same order as the parameterless constructor, then calls
        /// SetupEvents as its last step; it is the only constructor that calls SetupEvents.
        /// </summary>
        internal LaserLineProbeImplementer(GarroDexApiSingleton api)
        {
            the_api = api;
            // An empty name and the serial placeholders "0" and 0 all fail
            // CheckForGeneralExceptions, so a freshly built probe is rejected until real identity
            // values are stored.
            probe_name = "";
            probe_serial_number = "0";
            long_probe_serial_number = 0;
            probe_firmware_version = 0.0;
            expansion_coefficient = 0.0;
            // The enum-typed settings start at their NOT_SUPPORTED or UNKNOWN members, so an unset
            // value can be told apart from any real one.
            scan_rate = VelnonorScanRate.VELNONOR_SCAN_RATE_NOT_SUPPORTED;
            scan_density = VelnonorScanDensity.VELNONOR_SCAN_DENSITY_NOT_SUPPORTED;
            // Thresholds, their limits and their supported flags all start at 0 or false; nothing
            // here relates a current value to its Min and Max.
            low_threshold = 0;
            max_low_threshold = 0;
            min_low_threshold = 0;
            low_threshold_supported = false;
            high_threshold = 0;
            max_high_threshold = 0;
            min_high_threshold = 0;
            high_threshold_supported = false;
            width_threshold = 0;
            max_width_threshold = 0;
            min_width_threshold = 0;
            width_threshold_supported = false;
            scanner_on = false;
            frame_mode = 0;
            algorithm = VelnonorScanAlgorithm.VELNONOR_NOT_SUPPORTED;
            exposure = 0;
            max_exposure = 0;
            min_exposure = 0;
            // Array fields start as zero-length arrays rather than null, so the array getters
            // return an empty array until a setter stores something else.
            compensations = new IProbeCompensation[0];
            probe_model = VelnonorLaserLineProbeModel.VELNONOR_LLP_NOT_SUPPORTED;
            is_active = false;
            is_connected = false;
            is_read_only = false;
            is_compensated = false;
            is_favorite = false;
            is_high_accuracy = false;
            is_range_finder = false;
            is_range_finder_laser = false;
            is_visible_light = false;
            scan_densities = new VelnonorScanDensity[0];
            scan_rates = new VelnonorScanRate[0];
            scan_algorithms = new VelnonorScanAlgorithm[0];
            custom_image_id = "";
            // -1 marks an id that has not been assigned; GetID returns it directly without calling
            // RefreshProperties.
            probe_id = -1;
            reflection_on = false;
            reflection = 0;
            max_reflection = 0;
            min_reflection = 0;
            reflection_supported = false;
            movement_on = false;
            movement = 0;
            movement_supported = false;
            laser_intensity = 0;
            max_laser_intensity = 0;
            min_laser_intensity = 0;
            laser_intensity_supported = false;
            color_mode_available = false;
            mode = VelnonorLaserLineProbeMode.VELNONOR_LLP_NOT_SUPPORTED;
            color_mode_led_enabled = false;
            max_cog_column_width = 0;
            max_cog_row_width = 0;
            laser_color = VelnonorLaserColor.VELNONOR_UNKNOWN;
            max_color_exposure = 0;
            min_color_exposure = 0;
            default_color_exposure = 0;
            max_auto_color_exposure = 0;
            min_auto_color_exposure = 0;
            default_auto_color_exposure = 0;
            max_color_brightness = 0;
            default_color_brightness = 0;
            max_color_gain_supported = 0;
            min_color_gain_supported = 0;
            default_color_gain = 0;
            high_density_supported = false;
            high_density_on = false;
            max_scan_rate_supported = false;
            max_scan_rate = 0;
            max_scan_rate_increment = 0;
            min_max_scan_rate = 0;
            max_max_scan_rate = 0;
            display_name = "";
            seat = ProbeSeat.UNKNOWN;
            dark_and_shiny_mode_supported = false;
            dark_and_shiny_mode = false;

            // A fresh compensation object whose offsets, angles, error figures and temperature are
            // all zero; it is flagged as the active compensation but not as compensated, and its
            // method is NONE.
            active_compensation = new ProbeCompensationImplementer();
            active_compensation.X = 0.0;
            active_compensation.Y = 0.0;
            active_compensation.Z = 0.0;
            active_compensation.A = 0.0;
            active_compensation.B = 0.0;
            active_compensation.C = 0.0;
            active_compensation.TwoSigma = 0.0;
            active_compensation.MaxError = 0.0;
            active_compensation.ProbeTemperature = 0.0;
            active_compensation.IsCompensated = false;
            active_compensation.IsActiveCompensation = true;
            active_compensation.CompensationMethod = ProbeCompensationMethod.VELNONOR_PROBE_COMP_TYPE_NONE;

            // Runs after every assignment above, so it sees a fully defaulted object.
            SetupEvents();
        }
        /// <summary>
        /// Builds a detached probe: the_api is null and SetupEvents is not called, so this object
        /// wires up no event setup of its own.
        /// </summary>
        internal LaserLineProbeImplementer()
        {
            the_api = null;
            probe_name = "";
            probe_serial_number = "0";
            long_probe_serial_number = 0;
            probe_firmware_version = 0.0;
            expansion_coefficient = 0.0;
            scan_rate = VelnonorScanRate.VELNONOR_SCAN_RATE_NOT_SUPPORTED;
            scan_density = VelnonorScanDensity.VELNONOR_SCAN_DENSITY_NOT_SUPPORTED;
            low_threshold = 0;
            max_low_threshold = 0;
            min_low_threshold = 0;
            low_threshold_supported = false;
            high_threshold = 0;
            max_high_threshold = 0;
            min_high_threshold = 0;
            high_threshold_supported = false;
            width_threshold = 0;
            max_width_threshold = 0;
            min_width_threshold = 0;
            width_threshold_supported = false;
            scanner_on = false;
            frame_mode = 0;
            algorithm = VelnonorScanAlgorithm.VELNONOR_NOT_SUPPORTED;
            exposure = 0;
            max_exposure = 0;
            min_exposure = 0;
            compensations = new IProbeCompensation[0];
            probe_model = VelnonorLaserLineProbeModel.VELNONOR_LLP_NOT_SUPPORTED;
            is_active = false;
            is_connected = false;
            is_read_only = false;
            is_compensated = false;
            is_favorite = false;
            is_high_accuracy = false;
            is_range_finder = false;
            is_range_finder_laser = false;
            is_visible_light = false;
            scan_densities = new VelnonorScanDensity[0];
            scan_rates = new VelnonorScanRate[0];
            scan_algorithms = new VelnonorScanAlgorithm[0];
            custom_image_id = "";
            probe_id = -1;
            reflection_on = false;
            reflection = 0;
            max_reflection = 0;
            min_reflection = 0;
            reflection_supported = false;
            movement_on = false;
            movement = 0;
            movement_supported = false;
            laser_intensity = 0;
            max_laser_intensity = 0;
            min_laser_intensity = 0;
            laser_intensity_supported = false;
            color_mode_available = false;
            mode = VelnonorLaserLineProbeMode.VELNONOR_LLP_NOT_SUPPORTED;
            color_mode_led_enabled = false;
            max_cog_column_width = 0;
            max_cog_row_width = 0;
            laser_color = VelnonorLaserColor.VELNONOR_UNKNOWN;
            max_color_exposure = 0;
            min_color_exposure = 0;
            default_color_exposure = 0;
            max_auto_color_exposure = 0;
            min_auto_color_exposure = 0;
            default_auto_color_exposure = 0;
            max_color_brightness = 0;
            default_color_brightness = 0;
            max_color_gain_supported = 0;
            min_color_gain_supported = 0;
            default_color_gain = 0;
            // Sets high_density_on before high_density_supported, the reverse of the other
            // constructor; both end as false either way.
            high_density_on = false;
            high_density_supported = false;
            max_scan_rate_supported = false;
            max_scan_rate = 0;
            max_scan_rate_increment = 0;
            min_max_scan_rate = 0;
            max_max_scan_rate = 0;
            display_name = "";
            seat = ProbeSeat.UNKNOWN;
            dark_and_shiny_mode_supported = false;
            dark_and_shiny_mode = false;
            // Gets its own new compensation object with the same zeroed values as the API
            // constructor, so two probes never share one.
            active_compensation = new ProbeCompensationImplementer();
            active_compensation.X = 0.0;
            active_compensation.Y = 0.0;
            active_compensation.Z = 0.0;
            active_compensation.A = 0.0;
            active_compensation.B = 0.0;
            active_compensation.C = 0.0;
            active_compensation.TwoSigma = 0.0;
            active_compensation.MaxError = 0.0;
            active_compensation.ProbeTemperature = 0.0;
            active_compensation.IsCompensated = false;
            active_compensation.IsActiveCompensation = true;
            active_compensation.CompensationMethod = ProbeCompensationMethod.VELNONOR_PROBE_COMP_TYPE_NONE;

            // Keeps this instance reachable until the end of the constructor body.
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Throws InvalidOperationException on the first rule broken, checked in this order: name
        /// empty or null, name longer than 19 characters, serial string empty or null, numeric
        /// serial below 1000. It reads the fields directly, without calling RefreshProperties.
        /// </summary>
        internal void CheckForGeneralExceptions()
        {
            if (string.IsNullOrEmpty(probe_name))
                throw new System.InvalidOperationException("ILaserLineProbe - ProbeName is empty or null.");

            // Counts UTF-16 chars: a 19-char name passes, a 20-char name throws.
            if (probe_name.Length > 19)
                throw new System.InvalidOperationException("ILaserLineProbe - ProbeName length is not 19 characters or less.");

            // Only the string form is checked here for emptiness; its content is never compared
            // with the numeric serial.
            if (string.IsNullOrEmpty(probe_serial_number))
                throw new System.InvalidOperationException("ILaserLineProbe - ProbeSerialNumber is empty or null.");

            // Uses the int serial, not the string: with the default 0, or with 999, it throws,
            // while 1000 passes. A probe whose string serial is "12345" but whose int serial was
            // never set still throws.
            if (long_probe_serial_number < 1000)
                throw new System.InvalidOperationException("ILaserLineProbe - ProbeSerialNumber is invalid.");
        }

        /// <summary>
        /// Read-only from outside; it returns the field's object itself, so a caller holding it
        /// sees later changes made to that object.
        /// </summary>
        public virtual IProbeCompensation ActiveCompensation
        {
            get
            {
                RefreshProperties();
                return this.active_compensation;
            }
        }
        /// <summary>
        /// The setter stores any value, including null or one longer than 19 chars; only
        /// CheckForGeneralExceptions enforces the naming rules.
        /// </summary>
        public virtual string ProbeName
        {
            get
            {
                RefreshProperties();
                return probe_name;
            }

            set
            {
                this.probe_name = value;
            }
        }
        /// <summary>
        /// Kept in its own field apart from probe_name, so setting one never changes the other.
        /// </summary>
        public virtual string DisplayName
        {
            get
            {
                RefreshProperties();
                return display_name;
            }

            set
            {
                this.display_name = value;
            }
        }
        /// <summary>
        /// The setter updates only the string; long_probe_serial_number, which
        /// CheckForGeneralExceptions tests, is left unchanged.
        /// </summary>
        public virtual string SerialNumber
        {
            get
            {
                RefreshProperties();
                return probe_serial_number;
            }

            set
            {
                this.probe_serial_number = value;
            }
        }
        /// <summary>
        /// Version is held as a double, so it stores a single number rather than a dotted
        /// multi-part version.
        /// </summary>
        public virtual double FirmwareVersion
        {
            get
            {
                RefreshProperties();
                return this.probe_firmware_version;
            }

            set
            {
                this.probe_firmware_version = value;
            }
        }
        /// <summary>
        /// Starts at 0.0 in both constructors; no range is enforced on set.
        /// </summary>
        public virtual double ExpansionCoefficient
        {
            get
            {
                RefreshProperties();
                return expansion_coefficient;
            }

            set
            {
                this.expansion_coefficient = value;
            }
        }
        /// <summary>
        /// The setter accepts any VelnonorScanRate, including one missing from AvailableScanRates;
        /// nothing here checks membership.
        /// </summary>
        public virtual VelnonorScanRate ScanRate
        {
            get
            {
                RefreshProperties();
                return scan_rate;
            }

            set
            {
                this.scan_rate = value;
            }
        }
        /// <summary>
        /// Like ScanRate, the setter accepts a density even if it is not listed in
        /// AvailableScanDensities.
        /// </summary>
        public virtual VelnonorScanDensity ScanDensity
        {
            get
            {
                RefreshProperties();
                return scan_density;
            }

            set
            {
                this.scan_density = value;
            }
        }
        /// <summary>
        /// The threshold group follows a common pattern: a current value, Max and Min limits, and a
        /// Supported flag. Setters neither clamp the value to Min and Max nor check the flag, so a
        /// value of 300 with a max of 255 is stored as-is.
        /// </summary>
        public virtual int LowThreshold
        {
            get
            {
                RefreshProperties();
                return low_threshold;
            }

            set
            {
                this.low_threshold = value;
            }
        }
        /// <summary>
        /// Upper limit for LowThreshold; stored independently, so setting it below the current
        /// value leaves the current value untouched.
        /// </summary>
        public virtual int MaxLowThreshold
        {
            get
            {
                RefreshProperties();
                return max_low_threshold;
            }

            set
            {
                this.max_low_threshold = value;
            }
        }
        /// <summary>
        /// Lower limit for LowThreshold; nothing in this class keeps it at or below
        /// MaxLowThreshold.
        /// </summary>
        public virtual int MinLowThreshold
        {
            get
            {
                RefreshProperties();
                return min_low_threshold;
            }

            set
            {
                this.min_low_threshold = value;
            }
        }
        /// <summary>
        /// The I1 attributes on these accessors marshal the bool as one byte across interop; the
        /// same pairing appears on every bool property below.
        /// </summary>
        public virtual bool LowThresholdSupported
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return low_threshold_supported;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.low_threshold_supported = value;
            }
        }
        /// <summary>
        /// Same value, Max, Min and Supported pattern as the low threshold, with its own four
        /// fields.
        /// </summary>
        public virtual int HighThreshold
        {
            get
            {
                RefreshProperties();
                return high_threshold;
            }

            set
            {
                this.high_threshold = value;
            }
        }
        public virtual int MaxHighThreshold
        {
            get
            {
                RefreshProperties();
                return max_high_threshold;
            }

            set
            {
                this.max_high_threshold = value;
            }
        }
        public virtual int MinHighThreshold
        {
            get
            {
                RefreshProperties();
                return min_high_threshold;
            }

            set
            {
                this.min_high_threshold = value;
            }
        }
        public virtual bool HighThresholdSupported
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return high_threshold_supported;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.high_threshold_supported = value;
            }
        }
        /// <summary>
        /// Third member of the threshold set; unset limits are 0, so Min and Max both read 0 until
        /// assigned.
        /// </summary>
        public virtual int WidthThreshold
        {
            get
            {
                RefreshProperties();
                return width_threshold;
            }

            set
            {
                this.width_threshold = value;
            }
        }
        public virtual int MaxWidthThreshold
        {
            get
            {
                RefreshProperties();
                return max_width_threshold;
            }

            set
            {
                this.max_width_threshold = value;
            }
        }
        public virtual int MinWidthThreshold
        {
            get
            {
                RefreshProperties();
                return min_width_threshold;
            }

            set
            {
                this.min_width_threshold = value;
            }
        }
        public virtual bool WidthThresholdSupported
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return width_threshold_supported;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.width_threshold_supported = value;
            }
        }
        /// <summary>
        /// Setting this only changes the stored flag; this class does nothing else on the
        /// transition.
        /// </summary>
        public virtual bool ScannerOn
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return scanner_on;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.scanner_on = value;
            }
        }
        /// <summary>
        /// An int with no named values, starting at 0 in both constructors.
        /// </summary>
        public virtual int FrameMode
        {
            get
            {
                RefreshProperties();
                return frame_mode;
            }

            set
            {
                this.frame_mode = value;
            }
        }
        /// <summary>
        /// Compare with AvailableAlgorithms; the setter does not check that the chosen algorithm is
        /// listed there.
        /// </summary>
        public virtual VelnonorScanAlgorithm Algorithm
        {
            get
            {
                RefreshProperties();
                return algorithm;
            }

            set
            {
                this.algorithm = value;
            }
        }
        /// <summary>
        /// Exposure with its own Max and Min limits; as with thresholds, the setter does not keep
        /// it within them.
        /// </summary>
        public virtual int Exposure
        {
            get
            {
                RefreshProperties();
                return exposure;
            }

            set
            {
                this.exposure = value;
            }
        }
        public virtual int MaxExposure
        {
            get
            {
                RefreshProperties();
                return max_exposure;
            }

            set
            {
                this.max_exposure = value;
            }
        }
        public virtual int MinExposure
        {
            get
            {
                RefreshProperties();
                return min_exposure;
            }

            set
            {
                this.min_exposure = value;
            }
        }
        /// <summary>
        /// Starts at VELNONOR_LLP_NOT_SUPPORTED until a model is stored.
        /// </summary>
        public virtual VelnonorLaserLineProbeModel ProbeModel
        {
            get
            {
                RefreshProperties();
                return probe_model;
            }

            set
            {
                this.probe_model = value;
            }
        }
        /// <summary>
        /// The status flags IsActive through IsVisibleLight all start false in both constructors
        /// and are independent booleans; setting one never changes another.
        /// </summary>
        public virtual bool IsActive
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return is_active;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.is_active = value;
            }
        }
        public virtual bool IsConnected
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return is_connected;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.is_connected = value;
            }
        }
        public virtual bool IsReadOnly
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return is_read_only;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.is_read_only = value;
            }
        }
        /// <summary>
        /// Separate from ActiveCompensation.IsCompensated; the two flags live on different objects
        /// and this setter does not touch the compensation object.
        /// </summary>
        public virtual bool IsCompensated
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return is_compensated;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.is_compensated = value;
            }
        }
        /// <summary>
        /// Property name differs from its field, is_range_finder; the laser variant below uses
        /// is_range_finder_laser.
        /// </summary>
        public virtual bool IsRangeFinderEnabled
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return is_range_finder;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.is_range_finder = value;
            }
        }
        public virtual bool IsRangeFinderLaserEnabled
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return is_range_finder_laser;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.is_range_finder_laser = value;
            }
        }
        public virtual bool IsHighAccuracyEnabled
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return is_high_accuracy;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.is_high_accuracy = value;
            }
        }
        public virtual bool IsVisibleLightEnabled
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return is_visible_light;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.is_visible_light = value;
            }
        }
        /// <summary>
        /// Defaults to an empty string, not null.
        /// </summary>
        public virtual string CustomImageId
        {
            get
            {
                RefreshProperties();
                return custom_image_id;
            }

            set
            {
                this.custom_image_id = value;
            }
        }
        /// <summary>
        /// Returns the stored array itself, not a copy, so writing to its elements changes what
        /// later reads return; the setter also keeps the caller's array as given, null included.
        /// </summary>
        public virtual VelnonorScanDensity[] AvailableScanDensities
        {
            get
            {
                RefreshProperties();
                return scan_densities;
            }

            set
            {
                this.scan_densities = value;
            }
        }
        /// <summary>
        /// Same reference behaviour as AvailableScanDensities.
        /// </summary>
        public virtual VelnonorScanRate[] AvailableScanRates
        {
            get
            {
                RefreshProperties();
                return scan_rates;
            }

            set
            {
                this.scan_rates = value;
            }
        }
        /// <summary>
        /// Same reference behaviour as the other Available arrays.
        /// </summary>
        public virtual VelnonorScanAlgorithm[] AvailableAlgorithms
        {
            get
            {
                RefreshProperties();
                return scan_algorithms;
            }

            set
            {
                this.scan_algorithms = value;
            }
        }
        public virtual bool IsFavorite
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return is_favorite;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.is_favorite = value;
            }
        }
        /// <summary>
        /// Has no setter and skips RefreshProperties, returning probe_id as it stands: -1 from
        /// either constructor until some code assigns the field.
        /// </summary>
        public virtual int GetID
        {
            get
            {
                return probe_id;
            }
        }
        /// <summary>
        /// The intensity group follows the same value, Max, Min and Supported pattern, with no
        /// clamping on set.
        /// </summary>
        public virtual int LaserIntensity
        {
            get
            {
                RefreshProperties();
                return laser_intensity;
            }

            set
            {
                this.laser_intensity = value;
            }
        }
        public virtual bool LaserIntensitySupported
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return laser_intensity_supported;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.laser_intensity_supported = value;
            }
        }
        public virtual int MaxLaserIntensity
        {
            get
            {
                RefreshProperties();
                return max_laser_intensity;
            }

            set
            {
                this.max_laser_intensity = value;
            }
        }
        public virtual int MinLaserIntensity
        {
            get
            {
                RefreshProperties();
                return min_laser_intensity;
            }

            set
            {
                this.min_laser_intensity = value;
            }
        }
        /// <summary>
        /// On/off flag paired with the ReflectionFilter level and its Max, Min and Supported
        /// values; the flag and the level are set independently.
        /// </summary>
        public virtual bool ReflectionFilterOn
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return reflection_on;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.reflection_on = value;
            }
        }
        public virtual int ReflectionFilter
        {
            get
            {
                RefreshProperties();
                return reflection;
            }

            set
            {
                this.reflection = value;
            }
        }
        public virtual int MaxReflectionFilter
        {
            get
            {
                RefreshProperties();
                return max_reflection;
            }

            set
            {
                this.max_reflection = value;
            }
        }
        public virtual int MinReflectionFilter
        {
            get
            {
                RefreshProperties();
                return min_reflection;
            }

            set
            {
                this.min_reflection = value;
            }
        }
        public virtual bool ReflectionFilterSupported
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return reflection_supported;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.reflection_supported = value;
            }
        }
        public virtual bool MovementFilterOn
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return movement_on;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.movement_on = value;
            }
        }
        /// <summary>
        /// Unlike the other filter and threshold levels, this one is a double, and it has no Max or
        /// Min property.
        /// </summary>
        public virtual double MovementFilter
        {
            get
            {
                RefreshProperties();
                return movement;
            }

            set
            {
                this.movement = value;
            }
        }
        public virtual bool MovementFilterSupported
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return movement_supported;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.movement_supported = value;
            }
        }
        /// <summary>
        /// Availability flag for color mode; setting Mode does not consult it.
        /// </summary>
        public virtual bool IsColorModeAvailable
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return color_mode_available;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.color_mode_available = value;
            }
        }
        /// <summary>
        /// Uses VelnonorLaserLineProbeMode, which also starts at its NOT_SUPPORTED member.
        /// </summary>
        public virtual VelnonorLaserLineProbeMode Mode
        {
            get
            {
                RefreshProperties();
                return mode;
            }

            set
            {
                this.mode = value;
            }
        }
        public virtual bool IsColorModeLedEnabled
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return color_mode_led_enabled;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.color_mode_led_enabled = value;
            }
        }
        /// <summary>
        /// The two cog width limits start at 0 in both constructors.
        /// </summary>
        public virtual int MaxCogRowWidth
        {
            get
            {
                RefreshProperties();
                return max_cog_row_width;
            }

            set
            {
                this.max_cog_row_width = value;
            }
        }
        public virtual int MaxCogColumnWidth
        {
            get
            {
                RefreshProperties();
                return max_cog_column_width;
            }

            set
            {
                this.max_cog_column_width = value;
            }
        }
        /// <summary>
        /// Neither constructor assigns this field or its column twin, so it keeps the C# default of
        /// 0 until set.
        /// </summary>
        public virtual int MinWindowingRowWidth
        {
            get
            {
                RefreshProperties();
                return min_windowing_row_width;
            }

            set
            {
                this.min_windowing_row_width = value;
            }
        }
        public virtual int MinWindowingColumnWidth
        {
            get
            {
                RefreshProperties();
                return min_windowing_column_width;
            }

            set
            {
                this.min_windowing_column_width = value;
            }
        }
        /// <summary>
        /// Color exposure comes in max, min and default values; a default outside the range is
        /// accepted.
        /// </summary>
        public virtual int MaxColorExposure
        {
            get
            {
                RefreshProperties();
                return max_color_exposure;
            }

            set
            {
                this.max_color_exposure = value;
            }
        }
        public virtual int MinColorExposure
        {
            get
            {
                RefreshProperties();
                return min_color_exposure;
            }

            set
            {
                this.min_color_exposure = value;
            }
        }
        public virtual int DefaultColorExposure
        {
            get
            {
                RefreshProperties();
                return default_color_exposure;
            }

            set
            {
                this.default_color_exposure = value;
            }
        }
        /// <summary>
        /// The auto color exposure set mirrors the manual one with its own max, min and default
        /// fields.
        /// </summary>
        public virtual int MaxColorAutoExposure
        {
            get
            {
                RefreshProperties();
                return max_auto_color_exposure;
            }

            set
            {
                this.max_auto_color_exposure = value;
            }
        }
        public virtual int MinColorAutoExposure
        {
            get
            {
                RefreshProperties();
                return min_auto_color_exposure;
            }

            set
            {
                this.min_auto_color_exposure = value;
            }
        }
        public virtual int DefaultColorAutoExposure
        {
            get
            {
                RefreshProperties();
                return default_auto_color_exposure;
            }

            set
            {
                this.default_auto_color_exposure = value;
            }
        }
        /// <summary>
        /// Starts at VELNONOR_UNKNOWN.
        /// </summary>
        public virtual VelnonorLaserColor LaserColor
        {
            get
            {
                RefreshProperties();
                return laser_color;
            }

            set
            {
                this.laser_color = value;
            }
        }
        public virtual int MaxColorBrightness
        {
            get
            {
                RefreshProperties();
                return max_color_brightness;
            }

            set
            {
                this.max_color_brightness = value;
            }
        }
        /// <summary>
        /// Neither constructor assigns min_color_brightness, so it reads 0 by field default,
        /// matching the 0 given to its max and default siblings.
        /// </summary>
        public virtual int MinColorBrightness
        {
            get
            {
                RefreshProperties();
                return min_color_brightness;
            }

            set
            {
                this.min_color_brightness = value;
            }
        }
        public virtual int DefaultColorBrightness
        {
            get
            {
                RefreshProperties();
                return default_color_brightness;
            }

            set
            {
                this.default_color_brightness = value;
            }
        }
        /// <summary>
        /// Gain limits carry a Supported suffix in their names, but they are ints like the
        /// brightness limits, not flags.
        /// </summary>
        public virtual int MaxColorGainSupported
        {
            get
            {
                RefreshProperties();
                return max_color_gain_supported;
            }

            set
            {
                this.max_color_gain_supported = value;
            }
        }
        public virtual int MinColorGainSupported
        {
            get
            {
                RefreshProperties();
                return min_color_gain_supported;
            }

            set
            {
                this.min_color_gain_supported = value;
            }
        }
        public virtual int DefaultColorGain
        {
            get
            {
                RefreshProperties();
                return default_color_gain;
            }

            set
            {
                this.default_color_gain = value;
            }
        }
        /// <summary>
        /// Support flag and on flag are separate; HighDensityOn can be set true while
        /// HighDensitySupported is false.
        /// </summary>
        public virtual bool HighDensitySupported
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return high_density_supported;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.high_density_supported = value;
            }
        }
        public virtual bool HighDensityOn
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return high_density_on;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.high_density_on = value;
            }
        }
        /// <summary>
        /// The max scan rate group pairs a flag with a value, a step and a Min and Max range; the
        /// value is not checked against the range or rounded to the step on set.
        /// </summary>
        public virtual bool MaxScanRateSupported
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return max_scan_rate_supported;
            }

            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                this.max_scan_rate_supported = value;
            }
        }
        public virtual int MaxScanRate
        {
            get
            {
                RefreshProperties();
                return max_scan_rate;
            }

            set
            {
                this.max_scan_rate = value;
            }
        }
        /// <summary>
        /// Step between allowed max scan rates; with min 100, max 500 and step 50 the intended
        /// values would be 100, 150 and so on up to 500, but nothing here enforces that.
        /// </summary>
        public virtual int MaxScanRateIncrement
        {
            get
            {
                RefreshProperties();
                return max_scan_rate_increment;
            }

            set
            {
                this.max_scan_rate_increment = value;
            }
        }
        public virtual int MinMaxScanRate
        {
            get
            {
                RefreshProperties();
                return min_max_scan_rate;
            }

            set
            {
                this.min_max_scan_rate = value;
            }
        }
        public virtual int MaxMaxScanRate
        {
            get
            {
                RefreshProperties();
                return max_max_scan_rate;
            }

            set
            {
                this.max_max_scan_rate = value;
            }
        }
        /// <summary>
        /// Get-only: no public setter exists, so only code with access to the internal field can
        /// change it.
        /// </summary>
        public virtual bool DarkAndShinyModeSupported
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return dark_and_shiny_mode_supported;
            }

        }
        /// <summary>
        /// Also get-only, starting false in both constructors.
        /// </summary>
        public virtual bool DarkAndShinyMode
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                RefreshProperties();
                return dark_and_shiny_mode;
            }

        }
        /// <summary>
        /// Returns the seat without calling RefreshProperties, so it reports the stored field as
        /// is; it starts at UNKNOWN.
        /// </summary>
        public virtual ProbeSeat Seat
        {
            get
            {
                return seat;
            }

        }

        /// <summary>
        /// Has an initializer and is assigned again in both constructors; the constructor value is
        /// the one that stays.
        /// </summary>
        internal string probe_name = "";
        /// <summary>
        /// The string and int serials are separate fields; keeping them consistent is left to
        /// whoever sets them, and CheckForGeneralExceptions tests both.
        /// </summary>
        internal string probe_serial_number;
        internal int long_probe_serial_number;
        internal double probe_firmware_version;
        internal double expansion_coefficient;
        internal VelnonorScanRate scan_rate;
        internal VelnonorScanDensity scan_density;
        internal int low_threshold;
        internal int max_low_threshold;
        internal int min_low_threshold;
        internal bool low_threshold_supported;
        internal int high_threshold;
        internal int max_high_threshold;
        internal int min_high_threshold;
        internal bool high_threshold_supported;
        internal int width_threshold;
        internal int max_width_threshold;
        internal int min_width_threshold;
        internal bool width_threshold_supported;
        internal bool scanner_on;
        internal int frame_mode;
        internal VelnonorScanAlgorithm algorithm;
        internal int exposure;
        internal int max_exposure;
        internal int min_exposure;
        internal IProbeCompensation[] compensations;
        internal VelnonorLaserLineProbeModel probe_model;
        internal bool is_active;
        internal bool is_connected;
        internal bool is_read_only;
        internal bool is_compensated;
        internal bool is_favorite;
        internal bool is_high_accuracy;
        internal bool is_range_finder;
        internal bool is_range_finder_laser;
        internal bool is_visible_light;
        internal VelnonorScanDensity[] scan_densities;
        internal VelnonorScanRate[] scan_rates;
        internal VelnonorScanAlgorithm[] scan_algorithms;
        internal string custom_image_id;
        internal int probe_id;
        internal bool reflection_on;
        internal int reflection;
        internal int max_reflection;
        internal int min_reflection;
        internal bool reflection_supported;
        internal bool movement_on;
        /// <summary>
        /// Double to match MovementFilter.
        /// </summary>
        internal double movement;
        internal bool movement_supported;
        internal int laser_intensity;
        internal int max_laser_intensity;
        internal int min_laser_intensity;
        internal bool laser_intensity_supported;
        internal bool color_mode_available;
        internal VelnonorLaserLineProbeMode mode;
        internal bool color_mode_led_enabled;

        internal string display_name;
        internal VelnonorLaserColor laser_color;
        internal int max_color_exposure;
        internal int min_color_exposure;
        internal int default_color_exposure;
        internal int max_cog_column_width;
        internal int max_cog_row_width;
        /// <summary>
        /// The two windowing minima and min_color_brightness are the only value fields here that
        /// neither constructor assigns.
        /// </summary>
        internal int min_windowing_column_width;
        internal int min_windowing_row_width;
        internal int max_color_brightness;
        internal int min_color_brightness;
        internal int default_color_brightness;
        internal int max_auto_color_exposure;
        internal int min_auto_color_exposure;
        internal int default_auto_color_exposure;
        internal int max_color_gain_supported;
        internal int min_color_gain_supported;
        internal int default_color_gain;
        internal bool high_density_supported;
        internal bool high_density_on;
        internal bool max_scan_rate_supported;
        internal int max_scan_rate;
        internal int max_scan_rate_increment;
        internal int min_max_scan_rate;
        internal int max_max_scan_rate;
        internal ProbeSeat seat;
        internal bool dark_and_shiny_mode_supported;
        internal bool dark_and_shiny_mode;
        /// <summary>
        /// Always non-null after either constructor, since both create a new instance.
        /// </summary>
        internal ProbeCompensationImplementer active_compensation;
        internal bool cog_update_thread;
        internal bool llp_update_thread;
        internal bool color_llp_update_thread;
        internal bool image_update_thread;

        /// <summary>
        /// Both accessors are Synchronized, so an add and a remove on the same instance take the
        /// same lock and cannot interleave. Delegate.Combine builds a new invocation list rather
        /// than changing the old one, which is what makes the snapshot in the raise_ method safe to
        /// read.
        /// </summary>
        public virtual event EventHandler<LaserLineProbeUpdateEventArgs> LaserLineProbeUpdate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Combining with a null current list just yields value, so the first subscription
                // needs no special case.
                LaserLineProbeUpdateEvent = (EventHandler<LaserLineProbeUpdateEventArgs>)Delegate.Combine(LaserLineProbeUpdateEvent, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                // Delegate.Remove drops the last matching entry; removing a handler that was never
                // added leaves the list unchanged, and removing the only one leaves null.
                LaserLineProbeUpdateEvent = (EventHandler<LaserLineProbeUpdateEventArgs>)Delegate.Remove(LaserLineProbeUpdateEvent, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Copies the field to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a null dereference; handlers run on
        /// the caller's thread, in subscription order.
        /// </summary>
        [SpecialName]
        protected virtual void raise_LaserLineProbeUpdate(System.Object sender, LaserLineProbeUpdateEventArgs e)
        {
            EventHandler<LaserLineProbeUpdateEventArgs> handler = this.LaserLineProbeUpdateEvent;
            if (handler != null)
                handler(sender, e);
        }
        /// <summary>
        /// Private backing list, null while nobody is subscribed; only the accessors above replace
        /// it.
        /// </summary>
        private EventHandler<LaserLineProbeUpdateEventArgs> LaserLineProbeUpdateEvent;

        /// <summary>
        /// Same synchronized add and remove pattern as LaserLineProbeUpdate, with its own backing
        /// field.
        /// </summary>
        public virtual event EventHandler<ColorLaserLineProbeUpdateEventArgs> ColorLaserLineProbeUpdate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                ColorLaserLineProbeUpdateEvent = (EventHandler<ColorLaserLineProbeUpdateEventArgs>)Delegate.Combine(ColorLaserLineProbeUpdateEvent, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                ColorLaserLineProbeUpdateEvent = (EventHandler<ColorLaserLineProbeUpdateEventArgs>)Delegate.Remove(ColorLaserLineProbeUpdateEvent, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same snapshot-then-invoke pattern; an exception from a handler propagates to the caller
        /// and stops later handlers.
        /// </summary>
        [SpecialName]
        protected virtual void raise_ColorLaserLineProbeUpdate(System.Object sender, ColorLaserLineProbeUpdateEventArgs e)
        {
            EventHandler<ColorLaserLineProbeUpdateEventArgs> handler = this.ColorLaserLineProbeUpdateEvent;
            if (handler != null)
                handler(sender, e);
        }
        private EventHandler<ColorLaserLineProbeUpdateEventArgs> ColorLaserLineProbeUpdateEvent;

        /// <summary>
        /// Same pattern again, for cog updates.
        /// </summary>
        public virtual event EventHandler<CogUpdateEventArgs> CogUpdate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                CogUpdateEvent = (EventHandler<CogUpdateEventArgs>)Delegate.Combine(CogUpdateEvent, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                CogUpdateEvent = (EventHandler<CogUpdateEventArgs>)Delegate.Remove(CogUpdateEvent, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Raised with whatever sender the caller passes, which need not be this instance.
        /// </summary>
        [SpecialName]
        protected virtual void raise_CogUpdate(System.Object sender, CogUpdateEventArgs e)
        {
            EventHandler<CogUpdateEventArgs> handler = this.CogUpdateEvent;
            if (handler != null)
                handler(sender, e);
        }
        private EventHandler<CogUpdateEventArgs> CogUpdateEvent;

        /// <summary>
        /// Same pattern, for auto settings results.
        /// </summary>
        public virtual event EventHandler<AutoLaserLineProbeSettingsUpdateEventArgs> AutoLaserLineProbeSettingsUpdate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                AutoLaserLineProbeSettingsUpdateEvent = (EventHandler<AutoLaserLineProbeSettingsUpdateEventArgs>)Delegate.Combine(AutoLaserLineProbeSettingsUpdateEvent, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                AutoLaserLineProbeSettingsUpdateEvent = (EventHandler<AutoLaserLineProbeSettingsUpdateEventArgs>)Delegate.Remove(AutoLaserLineProbeSettingsUpdateEvent, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same snapshot-then-invoke pattern as the other raise_ methods.
        /// </summary>
        [SpecialName]
        protected virtual void raise_AutoLaserLineProbeSettingsUpdate(System.Object sender, AutoLaserLineProbeSettingsUpdateEventArgs e)
        {
            EventHandler<AutoLaserLineProbeSettingsUpdateEventArgs> handler = this.AutoLaserLineProbeSettingsUpdateEvent;
            if (handler != null)
                handler(sender, e);
        }
        private EventHandler<AutoLaserLineProbeSettingsUpdateEventArgs> AutoLaserLineProbeSettingsUpdateEvent;

        /// <summary>
        /// Fifth event, following the same add and remove pattern.
        /// </summary>
        public virtual event EventHandler<ImageUpdateEventArgs> ImageUpdate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                ImageUpdateEvent = (EventHandler<ImageUpdateEventArgs>)Delegate.Combine(ImageUpdateEvent, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                ImageUpdateEvent = (EventHandler<ImageUpdateEventArgs>)Delegate.Remove(ImageUpdateEvent, value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same snapshot-then-invoke pattern as the other raise_ methods.
        /// </summary>
        [SpecialName]
        protected virtual void raise_ImageUpdate(System.Object sender, ImageUpdateEventArgs e)
        {
            EventHandler<ImageUpdateEventArgs> handler = this.ImageUpdateEvent;
            if (handler != null)
                handler(sender, e);
        }
        /// <summary>
        /// Private backing list for ImageUpdate, null until the first subscription.
        /// </summary>
        private EventHandler<ImageUpdateEventArgs> ImageUpdateEvent;
    }
}
