/*
 * Holds one arm update as settable values, with nothing computed, checked or converted, so readers
 * get back exactly what the producer set. One constructor keeps the driver API singleton, and the
 * other leaves the_api null.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// One arm position update as the driver reports it: tip position and orientation, joint angles, temperatures, buttons and status. Values are stored as set.
    /// </summary>
    internal class GarroDexUpdateImplementer : IGarroDexUpdate
    {
        private GarroDexApiSingleton the_api;

        internal GarroDexUpdateImplementer(GarroDexApiSingleton api)
        {
            the_api = api;
        }

        internal GarroDexUpdateImplementer()
        {
        }

        /// <summary>
        /// X, Y, Z and A, B, C are stored without units or frame; those are whatever the code
        /// filling them uses.
        /// </summary>
        public virtual double X { get; set; }
        public virtual double Y { get; set; }
        public virtual double Z { get; set; }
        public virtual double A { get; set; }
        public virtual double B { get; set; }
        public virtual double C { get; set; }
        /// <summary>
        /// Unset properties keep their defaults, 0 and false, so a slot the producer never writes
        /// reads as 0.
        /// </summary>
        public virtual double Angle1 { get; set; }
        public virtual double Angle2 { get; set; }
        public virtual double Angle3 { get; set; }
        public virtual double Angle4 { get; set; }
        public virtual double Angle5 { get; set; }
        public virtual double Angle6 { get; set; }
        public virtual double Angle7 { get; set; }
        public virtual double Temperature { get; set; }
        /// <summary>
        /// TimeStamp, EndStops and Buttons are plain ints; any meaning given to their bits comes
        /// from the producer.
        /// </summary>
        public virtual int TimeStamp { get; set; }
        public virtual int EndStops { get; set; }
        public virtual int Buttons { get; set; }
        public virtual bool ArmAtRest { get; set; }
        public virtual bool EncodersReferenced { get; set; }
        public virtual double RawEnc1Temperature { get; set; }
        public virtual double RawEnc2Temperature { get; set; }
        public virtual double RawEnc3Temperature { get; set; }
        public virtual double RawEnc4Temperature { get; set; }
        public virtual double RawEnc5Temperature { get; set; }
        public virtual double RawEnc6Temperature { get; set; }
        public virtual double RawEnc7Temperature { get; set; }
        public virtual double RawEnc8Temperature { get; set; }
        public virtual double RawEnc9Temperature { get; set; }
    }
}
