/*
 * Holds one eight-axis compensation record and a log interface that keeps lists of such records
 * keyed by external axis serial number.
 */
using System;
using System.Collections.Generic;
using GarroDex.Server.Math;

namespace GarroDex.Server
{

    public struct EightAxisCompensation
    {
        public VelnonorPoint3D Centroid;
        public VelnonorVector3D Normal;
        public double RadialError;
        public double VerticalError;
        public double TangentialError;
        public DateTime CompensationDate;
        public int Id;
    }

    public interface IEightAxisCompensationLog
    {
        List<EightAxisCompensation> GetLog(string externalAxisSerialNumber);
        /// <summary>
        /// Both setters report success through their bool; the string overloads move a whole log as
        /// text whose format this interface leaves to implementers.
        /// </summary>
        bool SetLog(string externalAxisSerialNumber, List<EightAxisCompensation> compensationList);
        string GetLogString(string externalAxisSerialNumber);
        bool SetLogString(string externalAxisSerialNumber, string compensationList);
    }

}
