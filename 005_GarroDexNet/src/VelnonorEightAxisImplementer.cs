/*
 * Represents one eight-axis unit and edits its stored compensation log in a read, rebuild and
 * write cycle. AddCompensation and DeleteCompensation both fetch the log with GetSerializableLog,
 * change a list in memory and hand the whole list to SetLog. SetLog's result becomes their return
 * value. The API-backed constructor also calls SetupEvents, and raise_VelnonorEightAxisUpdate
 * delivers updates to subscribers of VelnonorEightAxisUpdate. VelnonorEightAxisUpdateImplementer
 * is a separate class that holds an angle and a temperature on top of the general update
 * implementer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using GarroDex.Net.Serialization;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    partial class VelnonorEightAxisImplementer : IVelnonorEightAxis
    {
        internal GarroDexApiSingleton the_api;
        internal String serial_number;
        internal float accuracy_spec;
        internal String firmware_version;
        internal bool eight_axis_update_thread;

        /// <summary>
        /// Fields are reset to empty first, then overwritten from the arguments. The firmware
        /// version arrives as a short and is kept as its decimal text, so 412 becomes "412".
        /// </summary>
        internal VelnonorEightAxisImplementer(GarroDexApiSingleton api, String serialNumber, float accuracySpec, short firmware_version)
        {
            serial_number = "";
            accuracy_spec = 0.0f;
            this.firmware_version = "";

            the_api = api;
            
            serial_number = serialNumber;
            accuracy_spec = accuracySpec;
            this.firmware_version = firmware_version.ToString();
            // SetupEvents runs last, after the_api and the identity fields are assigned. The
            // parameterless constructor never calls it.
            SetupEvents();
        }

        /// <summary>
        /// Leaves the_api null and does not call SetupEvents, so an instance made this way has only
        /// empty identity values.
        /// </summary>
        internal VelnonorEightAxisImplementer()
        {
            serial_number = "";
            accuracy_spec = 0.0f;
            firmware_version = "";
        }

        public virtual String SerialNumber
        {
            get
            {
                return serial_number;
            }
        }
        public virtual String FirmwareVersion
        {
            get
            {
                return firmware_version;
            }
        }

        public virtual float AccuracySpec
        {
            get
            {
                return accuracy_spec;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AddCompensation(GarroDex.Interfaces.VelnonorEightAxisCompensation compensation)
        {
            // The message pump runs before the log is read.
            MessagePump();
            List<GarroDex.Net.Serialization.VelnonorEightAxisCompensation> tempNewLog;
            List<GarroDex.Net.Serialization.VelnonorEightAxisCompensation> existingLog;
            existingLog = GetSerializableLog();
            // Starts at 0, so the new entry gets Id 1 when the log is empty or no Id is positive.
            // For Ids 3, 7 and 5 it ends at 7, and the new entry gets 8.
            int currentHighestId = 0;

			int i;
			int loopTo = existingLog.Count - 1;
			for (i = 0; i <= loopTo; i++)
			{
				if (existingLog[i].Id > currentHighestId)
				{
					currentHighestId = existingLog[i].Id;
				}
			}
            // Each existing entry is rebuilt field by field into this fresh list. The list then
            // receives the new entry and is written back in one SetLog call.
            tempNewLog = new List<GarroDex.Net.Serialization.VelnonorEightAxisCompensation>();


			int j;
			int loopTo1 = existingLog.Count - 1;
			for (j = 0; j <= loopTo1; j++)
			{
				if (AccuracySpec > 0f && existingLog[j].RadialError < AccuracySpec && existingLog[j].VerticalError < AccuracySpec && existingLog[j].TangentialError < AccuracySpec)
				{
					var startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
					var timeSpan = (existingLog[j].CompensationDate.ToUniversalTime() - startTime).TotalSeconds;
					var dl_setID_result = Module1._time32(0L);
				}
				GarroDex.Net.Serialization.VelnonorEightAxisCompensation entryCopy;
				GarroDex.Net.Serialization.VelnonorVector3D entryNormal;
				entryNormal.I = existingLog[j].Normal.I;
				entryNormal.J = existingLog[j].Normal.J;
				entryNormal.K = existingLog[j].Normal.K;
				GarroDex.Net.Serialization.VelnonorPoint3D entryCentroid;
				entryCentroid.X = existingLog[j].Centroid.X;
				entryCentroid.Y = existingLog[j].Centroid.Y;
				entryCentroid.Z = existingLog[j].Centroid.Z;
				entryCopy = new GarroDex.Net.Serialization.VelnonorEightAxisCompensation(entryCentroid, entryNormal, existingLog[j].RadialError, existingLog[j].VerticalError, existingLog[j].TangentialError, existingLog[j].CompensationDate, existingLog[j].Id);
				tempNewLog.Add(entryCopy);
			}
			if (AccuracySpec > 0f)
			{
				if (compensation.RadialError < AccuracySpec && compensation.VerticalError < AccuracySpec && compensation.TangentialError < AccuracySpec)
				{
					var startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
					var timeSpan = (compensation.CompensationDate.ToUniversalTime() - startTime).TotalSeconds;
					var dl_setID_result = Module1._time32(0L);
				}
			}
			GarroDex.Net.Serialization.VelnonorEightAxisCompensation new_compensation;
			GarroDex.Net.Serialization.VelnonorPoint3D centroid;
            centroid.X = compensation.Centroid.X;
            centroid.Y = compensation.Centroid.Y;
            centroid.Z = compensation.Centroid.Z;
			GarroDex.Net.Serialization.VelnonorVector3D normal;
			normal.I = compensation.Normal.I;
			normal.J = compensation.Normal.J;
			normal.K = compensation.Normal.K;

			// The incoming interface value is converted to the serialization type and given the
			// next free Id, currentHighestId + 1.
			new_compensation = new Serialization.VelnonorEightAxisCompensation(centroid, normal, compensation.RadialError, compensation.VerticalError, compensation.TangentialError, compensation.CompensationDate, currentHighestId + 1);
            tempNewLog.Add(new_compensation);
            bool return_val;
            // The method returns whatever SetLog reports for writing the full list.
            return_val = SetLog(tempNewLog);
            GC.KeepAlive(this);
            return return_val;
            

        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool DeleteCompensation(int id)
        {
            List<GarroDex.Net.Serialization.VelnonorEightAxisCompensation> log_to_set;
            // Unlike AddCompensation, no message pump runs before this read.
            log_to_set = GetSerializableLog();
            int j;
			for (j = 0; j < log_to_set.Count; j++)
			{
				// When the Id matches, that entry is dropped from the list. If nothing matches,
				// the log is written back as it was read.
				if (log_to_set[j].Id == id)
				{
					log_to_set.RemoveAt(j);
				}
			}
			return SetLog(log_to_set);
        }



		/// <summary>
		/// Delegate shape taking an angle and a temperature, the same pair that
		/// VelnonorEightAxisUpdateImplementer stores.
		/// </summary>
		internal delegate void EightAxisUpdateCallback(double angle, double temperature);
		public virtual event EventHandler<GarroDex.Interfaces.VelnonorEightAxisUpdateEventArgs> VelnonorEightAxisUpdate;
		protected virtual void raise_VelnonorEightAxisUpdate(object sender, Interfaces.VelnonorEightAxisUpdateEventArgs e)
		{
			EventHandler<GarroDex.Interfaces.VelnonorEightAxisUpdateEventArgs> handler;
			// Copying the event to a local before the null test means a handler removed on another
			// thread between the test and the call cannot cause a null invocation.
			handler = VelnonorEightAxisUpdate;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

	}

	/// <summary>
	/// Adds angle and temperature properties to GarroDexUpdateImplementer. The API instance goes to
	/// the base constructor and is also kept in a private field.
	/// </summary>
	class VelnonorEightAxisUpdateImplementer : GarroDexUpdateImplementer, IVelnonorEightAxisUpdate
    {
        private GarroDexApiSingleton the_api;
        private double _angle;
        private double _temperature;

		internal VelnonorEightAxisUpdateImplementer(GarroDexApiSingleton A_0) : base(A_0)
        {
            the_api = A_0;
        }

		/// <summary>
		/// Leaves the_api unset, so it stays null.
		/// </summary>
		internal VelnonorEightAxisUpdateImplementer() : base()
        {
	    }

        public virtual double EightAxisAngle
        {
            get
            {
                return _angle;
            }
            set
            {
                _angle = value;
            }
        }
        public virtual double EightAxisTemperature
        {
            get
            {
                return _temperature;
            }
            set
            {
                _temperature = value;
            }
        }
    }
}
