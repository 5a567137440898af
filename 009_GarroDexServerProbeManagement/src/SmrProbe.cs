/*
 * Writes an SMR probe as legacy XML. It uses the IName and ISerial_Number element names, has no
 * type attribute or Picture, and sets the SMR flag to 1. Debounce, assert time and the two IProbe
 * flags are written as fixed literals rather than from properties. Diameter and expansion
 * coefficient use the invariant culture. The serial number is fixed at construction.
 */
using System;
using System.Globalization;
using System.Xml;

namespace GarroDex.Server.ProbeManagement
{
    internal class SmrProbe : Probe, IHaveSerialNumber
    {
        protected override void OnWriteXml(XmlWriter writer)
        {
            writer.WriteElementString("IName", Name);
            writer.WriteElementString("ISerial_Number", SerialNumber);
            writer.WriteElementString("Expansion_Coefficient", ExpansionCoefficient.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Diameter", Diameter.ToString(CultureInfo.InvariantCulture));
            // These elements are written as constants, so the probe's settings have no effect on
            // them.
            writer.WriteElementString("Debounce_Time", "0");
            writer.WriteElementString("Min_Assert_Time", "0.000000");
            writer.WriteElementString("Favorite", Convert.ToInt32(IsFavorite).ToString());
            writer.WriteElementString("Read_Only", Convert.ToInt32(IsReadOnly).ToString());
            writer.WriteElementString("Probe_Id", Id.ToString());
            writer.WriteElementString("IProbe_As_Hard_Probe", "0");
            writer.WriteElementString("Custom_IProbe", "0");
            writer.WriteElementString("SMR", "1");
            WriteCompensations(writer);
        }

        public SmrProbe(string name, string serialNumber) : base(name, ProbeType.SmrProbe)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; }
        public double Diameter { get; set; }
        /// <summary>
        /// Seat is not written by OnWriteXml.
        /// </summary>
        public SeatPosition Seat { get; set; }
    }
}
