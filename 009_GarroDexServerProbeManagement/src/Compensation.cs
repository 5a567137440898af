/*
 * Holds one probe compensation result and turns it into XML through IXmlSerializable. Reading is
 * rejected, so the type can only be written. WriteXml emits a fixed sequence of child elements and
 * calls ConvertToString to turn Method into a text label.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GarroDex.Server.ProbeManagement
{
    internal class Compensation : IXmlSerializable
    {
        public long Id { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public double TwoSigma { get; set; }
        public double MaxError { get; set; }
        public DateTime Date { get; set; }
        public double Temperature { get; set; }
        public int PointsTaken { get; set; }
        public bool Passed { get; set; }
        public bool IsActive { get; set; }
        public CompensationMethod Method { get; set; }
        public SeatPosition Seat { get; set; }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Any attempt to deserialize a Compensation through XmlSerializer ends here with
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes only the child elements; the enclosing element comes from the caller. Id and Seat
        /// are not part of the output.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Doubles use the invariant culture, so 1.5 is written as "1.5" even on a machine
            // whose locale uses a comma as the decimal separator.
            writer.WriteElementString("X", X.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Y", Y.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Z", Z.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("A", A.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("B", B.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("C", C.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Two_Sigma", TwoSigma.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Max_Error", MaxError.ToString(CultureInfo.InvariantCulture));
            // The DateTimeOffset constructor keeps a Utc Date at offset zero but reads Local or
            // Unspecified dates as local time. A UTC Date one minute after the Unix epoch writes
            // "60".
            writer.WriteElementString("Compensation_Date", new DateTimeOffset(Date).ToUnixTimeSeconds().ToString());
            writer.WriteElementString("Compensation_Method", ConvertToString(Method));
            writer.WriteElementString("Points_Taken", PointsTaken.ToString());
            writer.WriteElementString("Temperature", Temperature.ToString(CultureInfo.InvariantCulture));
            // Booleans are written as "1" for true and "0" for false.
            writer.WriteElementString("Active_Compensation", Convert.ToInt32(IsActive).ToString());
            writer.WriteElementString("Passed", Convert.ToInt32(Passed).ToString());
        }

        /// <summary>
        /// Maps each of the five named methods to a fixed label. Any other value, including an
        /// undefined number cast to the enum, yields "Unknown".
        /// </summary>
        private string ConvertToString(CompensationMethod method)
        {
            switch (method)
            {
                case CompensationMethod.LaserLineProbePlane:
                    return "LLP Plane Compensation";
                case CompensationMethod.LaserLineProbePlaneGuided:
                    return "LLP Plane Compensation Guided";
                case CompensationMethod.LaserLineProbeSphere:
                    return "LLP Sphere Compensation";
                case CompensationMethod.Hole:
                    return "Hole Compensation";
                case CompensationMethod.Sphere:
                    return "Sphere Compensation";
                default:
                    return "Unknown";
            }
        }
    }
}
