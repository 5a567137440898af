/*
 * Represents a user-defined probe that carries its own serial number and writes it as XML, putting
 * its own fields first and then the compensations written by the base class.
 */
using System.Globalization;
using System.Xml;

namespace GarroDex.Server.ProbeManagement
{
    internal class CustomProbe : Probe, IHaveSerialNumber
    {
        /// <summary>
        /// The serial number is fixed at construction, and the base constructor always receives
        /// ProbeType.CustomProbe.
        /// </summary>
        public CustomProbe(string name, string serialNumber) : base(name, ProbeType.CustomProbe)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; }
        public double Diameter { get; set; }
        public SeatPosition Seat { get; set; }

        protected override void OnWriteXml(XmlWriter writer)
        {
            writer.WriteElementString("IName", Name);
            writer.WriteElementString("ISerial_Number", SerialNumber);
            writer.WriteElementString("Expansion_Coefficient", ExpansionCoefficient.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Diameter", Diameter.ToString(CultureInfo.InvariantCulture));
            // Debounce_Time, Min_Assert_Time, IProbe_As_Hard_Probe and SMR are written as constant
            // zeros, and Custom_IProbe as 1, whatever the object holds.
            writer.WriteElementString("Debounce_Time", "0");
            writer.WriteElementString("Min_Assert_Time", "0.000000");
            writer.WriteElementString("Favorite", System.Convert.ToInt32(IsFavorite).ToString());
            writer.WriteElementString("Read_Only", System.Convert.ToInt32(IsReadOnly).ToString());
            writer.WriteElementString("Probe_Id", Id.ToString());
            writer.WriteElementString("IProbe_As_Hard_Probe", "0");
            writer.WriteElementString("Custom_IProbe", "1");
            writer.WriteElementString("SMR", "0");

            // Compensations are written after every fixed field, so they come last in the element.
            WriteCompensations(writer);
        }
    }
}
