/*
 * Carries one temperature-history snapshot as settable properties: start and end values for a
 * 24-hour and a 30-minute window, a current time stamp, a history count, nine numbered float
 * series and an average series. Nothing ties these values together. The count is not checked
 * against array lengths and the window values are not range-checked, so whoever fills the object
 * must keep them consistent.
 */
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal class TemperatureDataHistoryImplementer : ITemperatureDataHistory
    {

        /// <summary>
        /// Every array starts as a zero-length array rather than null, so a new object can be
        /// iterated, or its Length read as 0, without a null check. The numeric values all start at
        /// 0.
        /// </summary>
        internal TemperatureDataHistoryImplementer()
        {
            start_24 = 0;
            end_24 = 0;
            start_30 = 0;
            end_30 = 0;
            temp_count = 0;
            current_time_stamp = 0;
            temp_1 = new float[0];
            temp_2 = new float[0];
            temp_3 = new float[0];
            temp_4 = new float[0];
            temp_5 = new float[0];
            temp_6 = new float[0];
            temp_7 = new float[0];
            temp_8 = new float[0];
            temp_9 = new float[0];
            avg_temp = new float[0];
        }

        /// <summary>
        /// The setters store values as given, with no range or order check; a start later than its
        /// end is accepted.
        /// </summary>
        public virtual int TemperatureStartTime24Hr
        {
            get
            {
                return this.start_24;
            }
            set
            {
                this.start_24 = value;
            }
        }
        public virtual int TemperatureEndTime24Hr
        {
            get
            {
                return this.end_24;
            }
            set
            {
                this.end_24 = value;
            }
        }
        public virtual int TemperatureStartTime30Min
        {
            get
            {
                return this.start_30;
            }
            set
            {
                this.start_30 = value;
            }
        }
        public virtual int TemperatureEndTime30Min
        {
            get
            {
                return this.end_30;
            }
            set
            {
                this.end_30 = value;
            }
        }

        /// <summary>
        /// A plain int like the window values. This class never compares it with them.
        /// </summary>
        public virtual int CurrentTimeStamp
        {
            get
            {
                return this.current_time_stamp;
            }
            set
            {
                this.current_time_stamp = value;
            }
        }
        /// <summary>
        /// The getter returns the stored array itself and the setter keeps the caller's reference,
        /// so changing an element through either side changes what this object reports. Setting
        /// null is also accepted and replaces the empty default.
        /// </summary>
        public virtual float[] Temperature1
        {
            get
            {
                return this.temp_1;
            }
            set
            {
                this.temp_1 = value;
            }
        }
        public virtual float[] Temperature2
        {
            get
            {
                return this.temp_2;
            }
            set
            {
                this.temp_2 = value;
            }
        }
        public virtual float[] Temperature3
        {
            get
            {
                return this.temp_3;
            }
            set
            {
                this.temp_3 = value;
            }
        }
        public virtual float[] Temperature4
        {
            get
            {
                return this.temp_4;
            }
            set
            {
                this.temp_4 = value;
            }
        }
        public virtual float[] Temperature5
        {
            get
            {
                return this.temp_5;
            }
            set
            {
                this.temp_5 = value;
            }
        }
        public virtual float[] Temperature6
        {
            get
            {
                return this.temp_6;
            }
            set
            {
                this.temp_6 = value;
            }
        }
        public virtual float[] Temperature7
        {
            get
            {
                return this.temp_7;
            }
            set
            {
                this.temp_7 = value;
            }
        }
        public virtual float[] Temperature8
        {
            get
            {
                return this.temp_8;
            }
            set
            {
                this.temp_8 = value;
            }
        }
        public virtual float[] Temperature9
        {
            get
            {
                return this.temp_9;
            }
            set
            {
                this.temp_9 = value;
            }
        }

        /// <summary>
        /// Held separately from the arrays: setting it to 5 does not resize any series, and a
        /// series of length 3 keeps that length.
        /// </summary>
        public virtual int TemperatureHistoryCount
        {
            get
            {
                return this.temp_count;
            }
            set
            {
                this.temp_count = value;
            }
        }
        /// <summary>
        /// Uses the same reference handling as the numbered series. Nothing here computes it from
        /// Temperature1 through Temperature9; it holds only what a caller sets.
        /// </summary>
        public virtual float[] AverageTemperature
        {
            get
            {
                return this.avg_temp;
            }
            set
            {
                this.avg_temp = value;
            }
        }

        private int start_24;
        private int end_24;
        private int start_30;
        private int end_30;
        private int temp_count;
        private int current_time_stamp;
        private float[] temp_1;
        private float[] temp_2;
        private float[] temp_3;
        private float[] temp_4;
        private float[] temp_5;
        private float[] temp_6;
        private float[] temp_7;
        private float[] temp_8;
        private float[] temp_9;
        private float[] avg_temp;
    }
}
