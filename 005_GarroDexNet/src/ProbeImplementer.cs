/*
 * Describes one probe as plain settable fields, plus a compensation record that the probe holds by
 * reference. The constructor gives every field a default: read-only is true, the id is -1, and a
 * fresh ProbeCompensationImplementer is marked as the active compensation. Reading
 * ActiveCompensation returns that same object, so changes made through it are seen by anyone
 * holding the probe. From outside, Seat can only be read. Code in this assembly can set its
 * backing field directly.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    class ProbeImplementer: GarroDex.Interfaces.IProbe
    {
        /// <summary>
        /// The fields are internal, so code in this assembly can set them directly without going
        /// through the properties. Seat in particular has no setter.
        /// </summary>
        internal string probe_name;
        internal string probe_serial_number;
        internal double diameter;
        internal double expansion_coefficient;
        internal VelnonorProbeModel probe_model;
        internal bool aux_switch;
        internal double aux_min_assert_time;
        internal int debounce;
        internal bool active_calibration;
        /// <summary>
        /// Set to true in the constructor, so a new probe reads as read-only until something clears
        /// it.
        /// </summary>
        internal bool read_only;
        internal string custom_image_id;
        internal bool is_active;
        internal bool is_connected;
        internal bool is_favorite;
        /// <summary>
        /// Starts at -1 rather than 0, and GetID returns it unchanged.
        /// </summary>
        internal int probe_id;
        internal bool iprobe_as_hp;
        internal bool is_customizable_iprobe;
        internal bool is_smr;
        /// <summary>
        /// Typed as the interface, so the setter can replace it with any IProbeCompensation
        /// implementation, or with null, which the getter then returns.
        /// </summary>
        internal IProbeCompensation active_compensation;
        internal ProbeSeat seat;
        internal ProbeImplementer()
        {
            probe_name = "";
            probe_serial_number = "";
            diameter = 0;
            expansion_coefficient = 0;
            probe_model = 0;
            aux_switch = false;
            aux_min_assert_time = 0;
            debounce = 0;
            active_calibration = false;
            read_only = true;
            custom_image_id = "";
            is_active = false;
            is_connected = false;
            is_favorite = false;
            probe_id = -1;
            iprobe_as_hp = false;
            is_customizable_iprobe = false;
            is_smr = false;
            seat = 0;
            ProbeCompensationImplementer activeCompensation;
            activeCompensation = new Net.ProbeCompensationImplementer();
            // The new record is stored before it is filled in. Because the field holds the same
            // reference, the assignments below change the record that ActiveCompensation returns.
            active_compensation = activeCompensation;
            // These zeroes match the record's own constructor defaults, so the coordinates, errors
            // and temperature all start at 0.
            activeCompensation.X = 0;
            activeCompensation.Y = 0;
            activeCompensation.Z = 0;
            activeCompensation.A = 0;
            activeCompensation.B = 0;
            activeCompensation.C = 0;
            activeCompensation.TwoSigma = 0.0;
            activeCompensation.MaxError = 0;
            activeCompensation.ProbeTemperature = 0;
            activeCompensation.IsCompensated = false;
            // This is the only value that differs from the record's defaults: the probe's initial
            // compensation is flagged as active while IsCompensated stays false.
            activeCompensation.IsActiveCompensation = true;
            activeCompensation.CompensationMethod = 0;
            activeCompensation.Seat = 0;
            // Keeps the instance reachable by the garbage collector up to this point in the
            // constructor.
            System.GC.KeepAlive(this);
        }

        public virtual IProbeCompensation ActiveCompensation
        {
            get
            {
                return active_compensation;
            }
            set
            {
                active_compensation = value;
            }
        }

        public virtual string ProbeName
        {
            get
            {
                return probe_name;
            }
            set
            {
                probe_name = value;
            }
        }

        public virtual string ProbeSerialNumber
        {
            get
            {
                return probe_serial_number;
            }
            set
            {
                probe_serial_number = value;
            }
        }

        public virtual double Diameter
        {
            get
            {
                return diameter;
            }
            set
            {
                diameter = value;
            }
        }

        public virtual double ExpansionCoefficient
        {
            get
            {
                return expansion_coefficient;
            }
            set
            {
                expansion_coefficient = value;
            }
        }

        public virtual VelnonorProbeModel ProbeModel
        {
            get
            {
                return probe_model;
            }
            set
            {
                probe_model = value;
            }
        }

        /// <summary>
        /// IsCompensated reads and writes active_calibration, not the compensation record's own
        /// IsCompensated, so the two flags can disagree.
        /// </summary>
        public virtual bool IsCompensated
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            get
            {
                return active_calibration;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            set
            {
                active_calibration = value;
            }
        }

        /// <summary>
        /// MinimumAssertTime maps to aux_min_assert_time and DebounceTime maps to debounce. Both
        /// are stored without range checks.
        /// </summary>
        public virtual double MinimumAssertTime
        {
            get
            {
                return aux_min_assert_time;
            }
            set
            {
                aux_min_assert_time = value;
            }
        }

        public virtual int DebounceTime
        {
            get
            {
                return debounce;
            }
            set
            {
                debounce = value;
            }
        }

        /// <summary>
        /// The read-only flag is only stored here. No setter in this class consults it before
        /// changing a field.
        /// </summary>
        public virtual bool IsReadOnly
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            get
            {
                return read_only;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            set
            {
                read_only = value;
            }
        }

        public virtual string CustomImageId
        {
            get
            {
                return custom_image_id;
            }
            set
            {
                custom_image_id = value;
            }
        }

        public virtual bool IsActive
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            get
            {
                return is_active;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            set
            {
                is_active = value;
            }
        }

        public virtual bool IsConnected
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            get
            {
                return is_connected;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            set
            {
                is_connected = value;
            }
        }

        public virtual bool IsFavorite
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            get
            {
                return is_favorite;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            set
            {
                is_favorite = value;
            }
        }

        /// <summary>
        /// A read-write property backed by probe_id, which starts at -1.
        /// </summary>
        public virtual int GetID
        {
            get
            {
                return probe_id;
            }
            set
            {
                probe_id = value;
            }
        }

        /// <summary>
        /// This bool, like every other one in the class, uses one-byte interop marshalling on both
        /// get and set.
        /// </summary>
        public virtual bool IsIProbeAsHardProbe
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            get
            {
                return iprobe_as_hp;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            set
            {
                iprobe_as_hp = value;
            }
        }

        public virtual bool AuxiliarySwitch
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            get
            {
                return aux_switch;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            set
            {
                aux_switch = value;
            }
        }

        public virtual bool IsCustomizableIProbe
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            get
            {
                return is_customizable_iprobe;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            set
            {
                is_customizable_iprobe = value;
            }
        }

        public virtual bool IsSMR
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            get
            {
                return is_smr;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            set
            {
                is_smr = value;
            }
        }

        /// <summary>
        /// Getter only. The value comes from the seat field, which starts at the ProbeSeat zero
        /// value and can be set only from inside this assembly.
        /// </summary>
        public virtual ProbeSeat Seat
        {
            get
            {
                return seat;
            }
        }
    }



}
