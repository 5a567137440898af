/*
 * Carries the contents of a SPAT report: machine and user identity, certification and probe
 * compensation dates, a units flag, the probe error, per-axis half-range values and the captured
 * points. The fields are internal, so code in the same assembly can fill them directly. The public
 * virtual properties expose the same storage through ISpatReport.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal class SpatReportImplementer : ISpatReport
    {
        internal string garrodex_serial_number;
        internal string computer_name;
        internal string user_name;
        internal DateTime certification_date;
        internal DateTime current_time;
        internal bool units_in_millimeters;
        internal double probe_cal_error;
        internal DateTime probe_cal_date;
        /// <summary>
        /// The three per-axis values are stored as supplied; nothing here derives them from
        /// spat_points.
        /// </summary>
        internal double max_minus_min_over_two_x;
        internal double max_minus_min_over_two_y;
        internal double max_minus_min_over_two_z;
        /// <summary>
        /// points_taken is independent of spat_points.Length, and nothing keeps the two in step, so
        /// consumers should not assume they match.
        /// </summary>
        internal Int32 points_taken;
        internal VelnonorPoint3D[] spat_points;

        /// <summary>
        /// Every field starts at its default: null strings and array, DateTime.MinValue dates, a
        /// false units flag and zero numbers.
        /// </summary>
        internal SpatReportImplementer()
        {
        }

        // ISpatReport's Implementation
        public virtual string GarroDexSerialNumber
        {
            get {return this.garrodex_serial_number;}
            set {this.garrodex_serial_number = value;}
        }
        public virtual string ComputerName
        {
            get {return this.computer_name;}
            set {this.computer_name = value;}
        }
        public virtual string UserName
        {
            get {return this.user_name;}
            set {this.user_name = value;}
        }
        public virtual DateTime CertificationDate
        {
            get {return this.certification_date;}
            set {this.certification_date = value;}
        }
        public virtual DateTime CurrentTime
        {
            get {return this.current_time;}
            set {this.current_time = value;}
        }
        public virtual bool UnitsInMillimeters
        {
            get {return this.units_in_millimeters;}
            set {this.units_in_millimeters = value;}
        }
        public virtual double ProbeCompensationError
        {
            get {return this.probe_cal_error;}
            set {this.probe_cal_error = value;}
        }
        public virtual DateTime ProbeCompensationDate
        {
            get {return this.probe_cal_date;}
            set {this.probe_cal_date = value;}
        }
        public virtual double MaxMinusMinOverTwoX
        {
            get {return this.max_minus_min_over_two_x;}
            set {this.max_minus_min_over_two_x = value;}
        }
        public virtual double MaxMinusMinOverTwoY
        {
            get {return this.max_minus_min_over_two_y;}
            set {this.max_minus_min_over_two_y = value;}
        }
        public virtual double MaxMinusMinOverTwoZ
        {
            get {return this.max_minus_min_over_two_z;}
            set {this.max_minus_min_over_two_z = value;}
        }
        public virtual Int32 PointsTaken
        {
            get {return this.points_taken;}
            set {this.points_taken = value;}
        }
        public virtual VelnonorPoint3D[] SpatPoints
        {
            // Returns the stored array reference itself, so a caller that changes elements changes
            // the report's points; it is null until assigned.
            get { return this.spat_points; }
            set { this.spat_points = value; }
        }
    }
}
