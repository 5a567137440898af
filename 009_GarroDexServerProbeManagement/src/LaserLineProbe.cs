/*
 * Writes a laser line probe as one legacy XML probe element. OnWriteXml emits the type attribute,
 * then the identity, the scan settings and the picture, favourite, read-only and id elements, and
 * finally the compensations through WriteCompensations. Enum values go through the
 * XmlValueExtensions mappings. Booleans are written as 1 or 0. The expansion coefficient is
 * written in invariant culture.
 */
using System;
using System.Globalization;
using System.Xml;

namespace GarroDex.Server.ProbeManagement
{
    /// <summary>
    /// Laser line probe in the legacy XML layout, marked with the Laser_Line_Probe type attribute;
    /// its elements are the ones ReadLaserLineProbes reads. Optional settings are nullable and
    /// written only when set.
    /// </summary>
    internal class LaserLineProbe : Probe, IHaveSerialNumber
    {
        /// <summary>
        /// The serial number and the model can be set only here; the probe type is always
        /// LaserLineProbe.
        /// </summary>
        public LaserLineProbe(string name, string serialNumber, LaserLineProbeModel model) : base(name, ProbeType.LaserLineProbe)
        {
            SerialNumber = serialNumber;
            Model = model;
        }

        public string SerialNumber { get; }
        public LaserLineProbeModel Model { get; }
        public LaserLineProbeMode? Mode { get; set; }
        public ScanArmDensity ScanDensity { get; set; }
        public ScanArmRate ScanRate { get; set; }
        public ScanArmAlgorithm Algorithm { get; set; }
        public int Exposure { get; set; }
        public int? NoiseThreshold { get; set; }
        public int? PeakThreshold { get; set; }
        public int? WidthThreshold { get; set; }
        public bool RangeFinderEnabled { get; set; }
        public bool? RangeFinderLaserEnabled { get; set; }
        public bool HighAccuracyEnabled { get; set; }
        public bool? ColorModeAvailable { get; set; }
        public bool? LedEnabled { get; set; }
        public int? ColorExposure { get; set; }

        protected override void OnWriteXml(XmlWriter writer)
        {
            // The attribute has to come before any child element, because XmlWriter rejects
            // attributes once element content has started.
            writer.WriteAttributeString("type", "Laser_Line_Probe");
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("LLP_Serial_Number", SerialNumber);
            // An Undefined model throws here, so the model must be set before the probe can be
            // written.
            writer.WriteElementString("LLP_Model", Model.ToXmlValue());
            // With invariant culture the decimal separator is always a point, so 11.5 is written
            // "11.5" and never "11,5".
            writer.WriteElementString("Expansion_Coefficient", ExpansionCoefficient.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Scan_Density", ScanDensity.ToXmlValue());
            writer.WriteElementString("Scan_Rate", ScanRate.ToXmlValue());
            writer.WriteElementString("Scan_Algorithm", Algorithm.ToXmlValue());
            writer.WriteElementString("Scan_Exposure", Exposure.ToString());
            if (NoiseThreshold.HasValue)
                writer.WriteElementString("Scan_Noise_Threshold", NoiseThreshold.Value.ToString());
            if (PeakThreshold.HasValue)
                writer.WriteElementString("Scan_Peak_Threshold", PeakThreshold.Value.ToString());
            if (WidthThreshold.HasValue)
                writer.WriteElementString("Scan_Width_Threshold", WidthThreshold.Value.ToString());
            // Convert.ToInt32 turns true into 1 and false into 0, so the element holds "1" or "0".
            writer.WriteElementString("Range_Finder", Convert.ToInt32(RangeFinderEnabled).ToString());
            if (RangeFinderLaserEnabled.HasValue)
                writer.WriteElementString("Range_Finder_Laser", Convert.ToInt32(RangeFinderLaserEnabled.Value).ToString());
            writer.WriteElementString("High_Accuracy", Convert.ToInt32(HighAccuracyEnabled).ToString());
            if (ColorModeAvailable.HasValue)
                writer.WriteElementString("Color_Mode_Available", Convert.ToInt32(ColorModeAvailable.Value).ToString());
            if (Mode.HasValue)
                writer.WriteElementString("LLP_Mode", Mode.Value.ToXmlValue());
            if (LedEnabled.HasValue)
                writer.WriteElementString("Led", Convert.ToInt32(LedEnabled.Value).ToString());
            if (ColorExposure.HasValue)
                writer.WriteElementString("Color_Exposure", ColorExposure.Value.ToString());
            writer.WriteFullElementString("Picture", Image);
            writer.WriteElementString("Favorite", Convert.ToInt32(IsFavorite).ToString());
            writer.WriteElementString("Read_Only", Convert.ToInt32(IsReadOnly).ToString());
            writer.WriteElementString("Probe_Id", Id.ToString());
            // The compensations come last, after Probe_Id, and are written by the base class.
            WriteCompensations(writer);
        }
    }
}
