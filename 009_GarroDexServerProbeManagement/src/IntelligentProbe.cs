/*
 * An intelligent probe that carries its own serial number and writes the content of an IProbe
 * element, using I-prefixed name and serial tags and no type attribute. Custom_IProbe and SMR are
 * written as 0, so GarroDex's reader rebuilds this class rather than a CustomProbe or SmrProbe.
 */
namespace GarroDex.Server.ProbeManagement
{
    using System;
    using System.Globalization;
    using System.Xml;

    internal class IntelligentProbe : Probe, IHaveSerialNumber
    {
        public IntelligentProbe(string name, string serialNumber) : base(name, ProbeType.IntelligentProbe)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; }
        public double Diameter { get; set; }
        /// <summary>
        /// Seat is not written here and the XML reader does not set it, so after a round trip it
        /// holds its default value.
        /// </summary>
        public SeatPosition Seat { get; set; }
        public bool AsHardProbe { get; set; }

        protected override void OnWriteXml(XmlWriter writer)
        {
            writer.WriteElementString("IName", Name);
            writer.WriteElementString("ISerial_Number", SerialNumber);
            writer.WriteElementString("Expansion_Coefficient", ExpansionCoefficient.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Diameter", Diameter.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Debounce_Time", "0");
            writer.WriteElementString("Min_Assert_Time", "0.000000");
            writer.WriteElementString("Favorite", Convert.ToInt32(IsFavorite).ToString());
            writer.WriteElementString("Read_Only", Convert.ToInt32(IsReadOnly).ToString());
            writer.WriteElementString("Probe_Id", Id.ToString());
            // AsHardProbe is the one flag that survives a round trip, since only the intelligent
            // branch of the reader reads IProbe_As_Hard_Probe.
            writer.WriteElementString("IProbe_As_Hard_Probe", Convert.ToInt32(AsHardProbe).ToString());
            writer.WriteElementString("Custom_IProbe", "0");
            writer.WriteElementString("SMR", "0");

            WriteCompensations(writer);
        }
    }
}
