/*
 * Maps one scan settings profile to and from a legacy Settings element. ReadXml copies the whole
 * element into an XmlDocument and reads each child by XPath into the matching property. WriteXml
 * writes the same child names in a fixed order, with booleans as 1 or 0 and the movement filter in
 * invariant culture, so a written profile reads back with equal values. Id is never part of the
 * XML, so the caller has to assign it.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GarroDex.Server.ProbeManagement
{
    /// <summary>
    /// One named set of laser line scan settings for a probe model. In the legacy settings file each
    /// profile is a Settings element; its Id is the position in that file and is not written.
    /// </summary>
    internal class LaserLineProbeProfile : IXmlSerializable
    {
        /// <summary>
        /// Only Name is set here; every other property keeps its default (0, false or the enum's
        /// zero value) until it is assigned or read.
        /// </summary>
        public LaserLineProbeProfile(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The Id is assigned by the caller, for example by the repository or from a position in
        /// the file, because ReadXml and WriteXml never touch it.
        /// </summary>
        public long Id { get; set; }
        public string Name { get; set; }
        public LaserLineProbeModel Model { get; set; }
        public ScanArmRate ScanRate { get; set; }
        public ScanArmDensity ScanDensity { get; set; }
        public ScanArmAlgorithm Algorithm { get; set; }
        public int MaximumExposure { get; set; }
        public int Exposure { get; set; }
        public int NoiseThreshold { get; set; }
        public int WidthThreshold { get; set; }
        public int PeakThreshold { get; set; }
        public int LaserIntensity { get; set; }
        public bool ReflectionFilterEnabled { get; set; }
        public int ReflectionFilter { get; set; }
        public bool MovementFilterEnabled { get; set; }
        public double MovementFilter { get; set; }
        public bool IsCurrentSetting { get; set; }
        public int AngularFilter { get; set; }
        public bool HighDensityEnabled { get; set; }
        public int MaxScanRate { get; set; }
        public bool DarkAndShinyMode { get; set; }

        /// <summary>
        /// Returning null is what the IXmlSerializable contract expects.
        /// </summary>
        XmlSchema IXmlSerializable.GetSchema() => null;

        /// <summary>
        /// Reads the Settings element the reader is on; a missing required element throws.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // MoveToContent skips whitespace, comments and the declaration. If the reader is not
            // on a Settings element, the method returns without advancing the reader, and every
            // property keeps its current value.
            if (reader.MoveToContent() != XmlNodeType.Element || reader.LocalName != "Settings") return;

            var doc = new XmlDocument();
            // ReadOuterXml consumes the whole element and moves the reader past its end tag, so
            // the caller continues at the next sibling.
            doc.LoadXml(reader.ReadOuterXml());
            // The navigator starts at the document root, so "Settings" selects the element that
            // was just loaded.
            var settings = doc.CreateNavigator().SelectSingleNode("Settings");

            Name = settings.SelectSingleNode("Name").Value;
            Model = settings.SelectSingleNode("LLP_Model").ValueAsLaserLineModel();
            ScanRate = settings.SelectSingleNode("Scan_Rate").ValueAsScanArmRate();
            ScanDensity = settings.SelectSingleNode("Scan_Density").ValueAsScanArmDensity();
            Algorithm = settings.SelectSingleNode("Scan_Algorithm").ValueAsScanArmAlgorithm();
            // ValueAsInt throws a FormatException when the text is not a valid integer, for
            // example an empty element.
            MaximumExposure = settings.SelectSingleNode("Maximum_Exposure").ValueAsInt;
            Exposure = settings.SelectSingleNode("Scan_Exposure").ValueAsInt;
            NoiseThreshold = settings.SelectSingleNode("Scan_Noise_Threshold").ValueAsInt;
            WidthThreshold = settings.SelectSingleNode("Scan_Width_Threshold").ValueAsInt;
            PeakThreshold = settings.SelectSingleNode("Scan_Peak_Threshold").ValueAsInt;
            LaserIntensity = settings.SelectSingleNode("Laser_Intensity").ValueAsInt;
            // ValueAsBoolean accepts "1", "0", "true" and "false", which covers the 1 or 0 that
            // WriteXml writes.
            ReflectionFilterEnabled = settings.SelectSingleNode("Reflection_Filter_Enabled").ValueAsBoolean;
            ReflectionFilter = settings.SelectSingleNode("Reflection_Filter").ValueAsInt;
            MovementFilterEnabled = settings.SelectSingleNode("Movement_Filter_Enabled").ValueAsBoolean;
            // ValueAsDouble parses without regard to culture, so it matches the invariant-culture
            // text that WriteXml produces.
            MovementFilter = settings.SelectSingleNode("Movement_Filter").ValueAsDouble;
            IsCurrentSetting = settings.SelectSingleNode("Current_Setting").ValueAsBoolean;
            // Settings files written before these options existed lack them; they read as off.
            AngularFilter = settings.SelectSingleNode("Angular_Filter")?.ValueAsInt ?? 0;
            HighDensityEnabled = settings.SelectSingleNode("High_Density")?.ValueAsBoolean ?? false;
            MaxScanRate = settings.SelectSingleNode("Max_Scan_Rate")?.ValueAsInt ?? 0;
            DarkAndShinyMode = settings.SelectSingleNode("Dark_And_Shiny")?.ValueAsBoolean ?? false;
        }

        /// <summary>
        /// Only the child elements are written here; the enclosing Settings element comes from the
        /// serializer that calls this method.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("LLP_Model", Model.ToXmlValue());
            writer.WriteElementString("Scan_Rate", ScanRate.ToXmlValue());
            writer.WriteElementString("Scan_Density", ScanDensity.ToXmlValue());
            writer.WriteElementString("Scan_Algorithm", Algorithm.ToXmlValue());
            writer.WriteElementString("Maximum_Exposure", MaximumExposure.ToString());
            writer.WriteElementString("Scan_Exposure", Exposure.ToString());
            writer.WriteElementString("Scan_Noise_Threshold", NoiseThreshold.ToString());
            writer.WriteElementString("Scan_Width_Threshold", WidthThreshold.ToString());
            writer.WriteElementString("Scan_Peak_Threshold", PeakThreshold.ToString());
            writer.WriteElementString("Laser_Intensity", LaserIntensity.ToString());
            // Written as 1 or 0, which ValueAsBoolean reads back on load.
            writer.WriteElementString("Reflection_Filter_Enabled", Convert.ToInt32(ReflectionFilterEnabled).ToString());
            writer.WriteElementString("Reflection_Filter", ReflectionFilter.ToString());
            writer.WriteElementString("Movement_Filter_Enabled", Convert.ToInt32(MovementFilterEnabled).ToString());
            // Invariant culture keeps the point as the decimal separator, so 0.5 is always written
            // "0.5".
            writer.WriteElementString("Movement_Filter", MovementFilter.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Current_Setting", Convert.ToInt32(IsCurrentSetting).ToString());
            // The four optional elements are always written, so files produced here never fall
            // back to the defaults in ReadXml.
            writer.WriteElementString("Angular_Filter", AngularFilter.ToString());
            writer.WriteElementString("High_Density", Convert.ToInt32(HighDensityEnabled).ToString());
            writer.WriteElementString("Max_Scan_Rate", MaxScanRate.ToString());
            writer.WriteElementString("Dark_And_Shiny", Convert.ToInt32(DarkAndShinyMode).ToString());
        }
    }
}
