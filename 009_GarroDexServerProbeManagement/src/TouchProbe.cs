/*
 * Writes a touch probe as legacy XML. The element has a "Touch_Probe" type attribute and a fixed
 * element order, which adds Min_Assert_Time compared with the sensor probe and ends with the
 * compensations. Doubles use the invariant culture and booleans are written as 1 or 0. New touch
 * probes start with the auxiliary switch on, a debounce time of 500 and a minimum assert time of
 * 1. The serial number is set only at construction.
 */
using System;
using System.Globalization;
using System.Xml;

namespace GarroDex.Server.ProbeManagement
{
    internal class TouchProbe : Probe, IHaveSerialNumber, IHaveAuxiliarySwitch
    {
        protected override void OnWriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("type", "Touch_Probe");
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("Serial_Number", SerialNumber);
            writer.WriteElementString("Expansion_Coefficient", ExpansionCoefficient.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Diameter", Diameter.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Debounce_Time", DebounceTime.ToString());
            // The invariant culture keeps the '.' decimal separator; the default value 1 is
            // written as "1".
            writer.WriteElementString("Min_Assert_Time", MinAssertTime.ToString(CultureInfo.InvariantCulture));
            writer.WriteFullElementString("Picture", Image);
            writer.WriteElementString("Aux_Switch", Convert.ToInt32(AuxiliarySwitchEnabled).ToString());
            writer.WriteElementString("Favorite", Convert.ToInt32(IsFavorite).ToString());
            writer.WriteElementString("Read_Only", Convert.ToInt32(IsReadOnly).ToString());
            writer.WriteElementString("Probe_Id", Id.ToString());
            WriteCompensations(writer);
        }

        public TouchProbe(string name, string serialNumber) : base(name, ProbeType.TouchProbe)
        {
            SerialNumber = serialNumber;
            AuxiliarySwitchEnabled = true;
            DebounceTime = 500;
            MinAssertTime = 1;
        }

        public string SerialNumber { get; }
        public double Diameter { get; set; }
        /// <summary>
        /// Seat is kept on the object but is not part of the XML output.
        /// </summary>
        public SeatPosition Seat { get; set; }
        public bool AuxiliarySwitchEnabled { get; set; }
        public long DebounceTime { get; set; }
        public double MinAssertTime { get; set; }
    }
}
