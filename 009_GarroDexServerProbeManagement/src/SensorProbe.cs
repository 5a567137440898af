/*
 * Writes a sensor probe as legacy XML. The element carries a "Sensor_Probe" type attribute, and
 * its child elements follow a fixed order ending with the compensations. Doubles are formatted
 * with the invariant culture, so the decimal separator is always '.', and booleans are written as
 * 1 or 0. New sensor probes start with the auxiliary switch on and a debounce time of 500.
 */
using System;
using System.Globalization;
using System.Xml;

namespace GarroDex.Server.ProbeManagement
{
    internal class SensorProbe : Probe, IHaveSerialNumber, IHaveAuxiliarySwitch
    {
        protected override void OnWriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("type", "Sensor_Probe");
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("Serial_Number", SerialNumber);
            writer.WriteElementString("Expansion_Coefficient", ExpansionCoefficient.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Diameter", Diameter.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Debounce_Time", DebounceTime.ToString());
            writer.WriteFullElementString("Picture", Image);
            // Convert.ToInt32 turns the flag into 1 or 0, the form used for every boolean element
            // here.
            writer.WriteElementString("Aux_Switch", Convert.ToInt32(AuxiliarySwitchEnabled).ToString());
            writer.WriteElementString("Favorite", Convert.ToInt32(IsFavorite).ToString());
            writer.WriteElementString("Read_Only", Convert.ToInt32(IsReadOnly).ToString());
            writer.WriteElementString("Probe_Id", Id.ToString());
            WriteCompensations(writer);
        }

        /// <summary>
        /// Diameter is not set here, so it starts at 0.
        /// </summary>
        public SensorProbe(string name, string serialNumber) : base(name, ProbeType.SensorProbe)
        {
            SerialNumber = serialNumber;
            AuxiliarySwitchEnabled = true;
            DebounceTime = 500;
        }

        public string SerialNumber { get; set; }
        public double Diameter { get; set; }
        public bool AuxiliarySwitchEnabled { get; set; }
        public long DebounceTime { get; set; }
    }
}
