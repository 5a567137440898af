/*
 * Holds one probe compensation record as plain fields behind read-write properties, with no
 * validation or side effects. The constructor zeroes the numbers, clears both flags and leaves the
 * date at DateTime's default. Id and seat are not set there and keep the language default of zero.
 * Any value written through a setter comes back unchanged from the getter.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The class is internal to the assembly, so outside callers see it only as IProbeCompensation,
    /// for example through CreateIProbeCompensation or as a probe's default active compensation.
    /// </summary>
    class ProbeCompensationImplementer: GarroDex.Interfaces.IProbeCompensation
    {
        private double probe_x;
        private double probe_y;
        private double probe_z;
        private double probe_a;
        private double probe_b;
        private double probe_c;
        /// <summary>
        /// Stored as given. Nothing here derives it from points_taken or the coordinates.
        /// </summary>
        private double two_sigma;
        private double max_error;
        private double probe_temperature;
        private bool is_compensated;
        private bool is_active_compensation;
        /// <summary>
        /// Left at default, which is DateTime.MinValue, so a record that was never dated reads as
        /// that value rather than as null.
        /// </summary>
        private DateTime probe_compensation_date;
        private ProbeCompensationMethod compensation_method;
        private int points_taken;
        private int id;
        private GarroDex.Interfaces.ProbeSeat seat;
        /// <summary>
        /// The constructor is internal, so instances come only from code in this assembly.
        /// </summary>
        internal ProbeCompensationImplementer()
        {
            probe_x = 0;
            probe_y = 0;
            probe_z = 0;
            probe_a = 0;
            probe_b = 0;
            probe_c = 0;
            two_sigma = 0;
            max_error = 0;
            probe_temperature = 0;
            is_compensated = false;
            is_active_compensation = false;
            probe_compensation_date = default;
            // 0 is the enum's zero value, which need not be a named member of
            // ProbeCompensationMethod.
            compensation_method = 0;
            points_taken = 0;
        }
        public virtual double X
        {
            get
            {
                return probe_x;
            }
            set
            {
                probe_x = value;
            }
        }
        public virtual double Y
        {
            get
            {
                return probe_y;
            }
            set
            {
                probe_y = value;
            }
        }
        public virtual double Z
        {
            get
            {
                return probe_z;
            }
            set
            {
                probe_z = value;
            }
        }
        public virtual double A
        {
            get
            {
                return probe_a;
            }
            set
            {
                probe_a = value;
            }
        }

        public virtual double B
        {
            get
            {
                return probe_b;
            }
            set
            {
                probe_b = value;
            }
        }

        public virtual double C
        {
            get
            {
                return probe_c;
            }
            set
            {
                probe_c = value;
            }
        }

        public virtual double TwoSigma
        {
            get
            {
                return two_sigma;
            }
            set
            {
                two_sigma = value;
            }
        }
        public virtual double MaxError
        {
            get
            {
                return max_error;
            }
            set
            {
                max_error = value;
            }
        }
        public virtual double ProbeTemperature
        {
            get
            {
                return probe_temperature;
            }
            set
            {
                probe_temperature = value;
            }
        }


        public virtual DateTime ProbeCompensationDate
        {
            get
            {
                return probe_compensation_date;
            }
            set
            {
                probe_compensation_date = value;
            }
        }

        public virtual bool IsCompensated
        {
            // U1 makes interop see this bool as a single byte rather than the wider default form.
            // The setter's param attribute matches it so both directions agree.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            get
            {
                return is_compensated;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            set
            {
                is_compensated = value;
            }
        }

        /// <summary>
        /// Same one-byte marshalling as IsCompensated. The two flags are independent, so a record
        /// can be active without being compensated, as a probe's default record is.
        /// </summary>
        public virtual bool IsActiveCompensation
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            get
            {
                return is_active_compensation;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]

            set
            {
                is_active_compensation = value;
            }
        }

        public virtual ProbeCompensationMethod CompensationMethod
        {
            get
            {
                return compensation_method;
            }
            set
            {
                compensation_method = value;
            }
        }

        /// <summary>
        /// Points taken starts at 0 and accepts any int, including negatives.
        /// </summary>
        public virtual int PointsTaken
        {
            get
            {
                return points_taken;
            }
            set
            {
                points_taken = value;
            }
        }
        /// <summary>
        /// Id is not set by the constructor and starts at 0. The setter accepts any value,
        /// including one already used by another record.
        /// </summary>
        public virtual int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// Starts at the ProbeSeat zero value. Unlike the probe's Seat, this one is writable
        /// through the interface.
        /// </summary>
        public virtual ProbeSeat Seat
        {
            get
            {
                return seat;
            }
            set
            {
                seat = value;
            }
        }
    }



}
