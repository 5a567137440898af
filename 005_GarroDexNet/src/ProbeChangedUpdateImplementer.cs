/*
 * Carries a snapshot of a probe change: the arm serial number, the probe's name, serial and model,
 * an enabled flag, status values and six components X to C. It also holds compensation figures:
 * diameter, two-sigma, maximum error, temperature, expansion coefficient, debounce and date. Every
 * property is a plain read-write pass-through to its field with no validation, so whoever fills
 * the object decides whether the fields agree. Only the api constructor gives the fields starting
 * values.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal class ProbeChangedUpdateImplementer : IProbeChangedUpdate
    {
        #region Attributes

        private GarroDexApiSingleton the_api;
        private string arm_sn;
        private bool iprobes_enabled;
        private int iprobe_status;
        private int iprobe_status_flags;
        private double x;
        private double y;
        private double z;
        private double a;
        private double b;
        private double c;
        private double min_assert_time;
        private double diameter;
        private double two_sigma;
        private double max_error;
        private double temperature;
        private double exp_coeff;
        private int debounce;
        /// <summary>
        /// Neither constructor assigns this, so it starts as default(DateTime), which is
        /// DateTime.MinValue, until CompensationDate is set.
        /// </summary>
        private DateTime comp_date;
        private VelnonorProbeModel probe_model;
        private string probe_name;
        private string probe_sn;

        #endregion
        #region Constructor

        internal ProbeChangedUpdateImplementer(GarroDexApiSingleton api)
        {
            the_api = api;

            // Give the attributes sensible initial values
            arm_sn = "0";
            // The serial numbers start as the string "0" and probe_name as empty. These defaults
            // look the same as a caller setting those values.
            iprobes_enabled = false;
            iprobe_status = 0;
            iprobe_status_flags = 0;
            // The 0.0f literals are float constants widened to double; zero converts exactly, so
            // each field is exactly 0.0.
            x = 0.0f;
            y = 0.0f;
            z = 0.0f;
            a = 0.0f;
            b = 0.0f;
            c = 0.0f;
            min_assert_time = 0.0f;
            diameter = 0.0f;
            two_sigma = 0.0f;
            max_error = 0.0f;
            temperature = 0.0f;
            exp_coeff = 0.0f;
            debounce = 0;
            // PROBE_UNKNOWN stands until ProbeModel is set.
            probe_model = VelnonorProbeModel.PROBE_UNKNOWN;
            probe_name = "";
            probe_sn = "0";
        }

        /// <summary>
        /// Leaves the strings null, numbers zero and iprobes_enabled false. probe_model is left at
        /// the enum's zero value, which need not be PROBE_UNKNOWN.
        /// </summary>
        internal ProbeChangedUpdateImplementer()
        {
        }

        #endregion
        #region Properties

        public virtual string GarroDexSerialNumber
        {
            get
            {
                return arm_sn;
            }

            set
            {
                arm_sn = value;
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



        public virtual bool IProbesEnabled
        {
            // MarshalAs U1 makes this bool cross an interop boundary as a single byte instead of
            // the default four-byte BOOL. It has no effect on managed callers.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return iprobes_enabled;
            }

            // The setter parameter uses the same one-byte form as the getter's return value.
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
            set
            {
                iprobes_enabled = value;
            }
        }



        /// <summary>
        /// Status and status flags are separate ints, stored as given; no bit meaning is applied
        /// here.
        /// </summary>
        public virtual int ProbeStatus
        {
            get
            {
                return iprobe_status;
            }

            set
            {
                iprobe_status = value;
            }
        }



        public virtual int ProbeStatusFlags
        {
            get
            {
                return iprobe_status_flags;
            }

            set
            {
                iprobe_status_flags = value;
            }
        }



        /// <summary>
        /// X, Y, Z, A, B and C are independent doubles with no unit or range enforced here.
        /// </summary>
        public virtual double X
        {
            get
            {
                return x;
            }

            set
            {
                x = value;
            }
        }



        public virtual double Y
        {
            get
            {
                return y;
            }

            set
            {
                y = value;
            }
        }



        public virtual double Z
        {
            get
            {
                return z;
            }

            set
            {
                z = value;
            }
        }



        public virtual double A
        {
            get
            {
                return a;
            }

            set
            {
                a = value;
            }
        }



        public virtual double B
        {
            get
            {
                return b;
            }

            set
            {
                b = value;
            }
        }



        public virtual double C
        {
            get
            {
                return c;
            }

            set
            {
                c = value;
            }
        }



        /// <summary>
        /// Stored unchanged; nothing here relates it to Debounce, which is an int.
        /// </summary>
        public virtual double MinimumAssertTime
        {
            get
            {
                return min_assert_time;
            }

            set
            {
                min_assert_time = value;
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



        /// <summary>
        /// TwoSigma and MaxError are independent values; the setter does not check one against the
        /// other.
        /// </summary>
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



        public virtual double Temperature
        {
            get
            {
                return temperature;
            }

            set
            {
                temperature = value;
            }
        }



        /// <summary>
        /// Stored as given alongside Temperature; no thermal correction is computed in this class.
        /// </summary>
        public virtual double ExpansionCoefficient
        {
            get
            {
                return exp_coeff;
            }

            set
            {
                exp_coeff = value;
            }
        }



        public virtual int Debounce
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



        public virtual DateTime CompensationDate
        {
            get
            {
                return comp_date;
            }

            set
            {
                comp_date = value;
            }
        }



        /// <summary>
        /// Accepts any VelnonorProbeModel value, including PROBE_UNKNOWN.
        /// </summary>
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
        /// Starts as "0" from the api constructor, or null from the parameterless one.
        /// </summary>
        public virtual string ProbeSerialNumber
        {
            get
            {
                return probe_sn;
            }

            set
            {
                probe_sn = value;
            }
        }

        #endregion
    }
}
