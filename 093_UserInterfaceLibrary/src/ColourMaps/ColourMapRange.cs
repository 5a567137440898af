using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UtilitiesLib.Extensions;

namespace UserInterfaceLibrary.ColourMaps
{
    /// <summary>
    /// A object that holds a preset, displayed to the user, of the colour map ranges.
    /// </summary>
    public class ColourMapRange : MVVMComponents.ViewModel
    {
        /// <summary>
        /// The Preset Guid. Unique to each instance of ColourMapRange.
        /// </summary>
        public Guid PresetGuid { get; private set; }

        /// <summary>
        /// The Display name displayed to the user.
        /// </summary>
        public string DisplayName { get => m_DisplayName; set { m_DisplayName = value; notifyPropertyChanged(nameof(DisplayName)); } }
        private string m_DisplayName;

        /// <summary>
        /// The Maximum to be displayed.
        /// </summary>
        public double Maximum { get; set; }

        /// <summary>
        /// The Minimum to be displayed.
        /// </summary>
        public double Minimum { get; set; }

        /// <summary>
        /// The magnitude where colours should be clamped to the same value.
        /// The colours will be symmetric about 0.
        /// </summary>
        public double NeutralZone { get; set; }

        /// <summary>
        /// If true, then this colourmaprange can be used, otherwise false.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// A new preset always gets a fresh Guid, and its display name is computed from the range.
        /// </summary>
        internal ColourMapRange(double colourMapMinimum, double colourMapMaximum, double colourNeutralZone, bool enabled = true) : this(presetGuid: Guid.NewGuid(), colourMapMinimum, colourMapMaximum, colourNeutralZone, enabled)
        {
            RefreshDisplayName();
        }

        /// <summary>
        /// Leaves DisplayName unset, so each caller either refreshes it or copies it.
        /// </summary>
        private ColourMapRange(Guid presetGuid, double colourMapMinimum, double colourMapMaximum, double colourNeutralZone, bool enabled)
        {
            this.PresetGuid = presetGuid;
            this.Minimum = colourMapMinimum;
            this.Maximum = colourMapMaximum;
            this.NeutralZone = colourNeutralZone;
            this.Enabled = enabled;
        }

        /// <summary>
        /// A zero minimum shows only the maximum, for example "0.1". Otherwise it shows "-0.1 to
        /// 0.1". Formatting follows the current culture.
        /// </summary>
        public void RefreshDisplayName()
        {
            if (this.Minimum == 0)
            {
                this.DisplayName = this.Maximum.ToString();
            }
            else
            {
                this.DisplayName = $"{this.Minimum.ToString()} to {this.Maximum.ToString()}";
            }
        }

        /// <summary>
        /// Creates a deep clone of the colour map preset.
        /// </summary>
        public ColourMapRange Clone()
        {
            // Keeps the same PresetGuid, so the clone and the original identify the same preset.
            return new ColourMapRange(this.PresetGuid, this.Minimum, this.Maximum, this.NeutralZone, this.Enabled) { DisplayName = this.DisplayName };
        }

        /// <summary>
        /// Compares only NeutralZone, Minimum and Maximum with exact double equality. PresetGuid,
        /// DisplayName and Enabled are ignored. GetHashCode is not overridden to match.
        /// </summary>
        public override bool Equals(object obj)
        {
            ColourMapRange compObj = obj as ColourMapRange;

            if (compObj == null)
                return false;

            return this.NeutralZone == compObj.NeutralZone && this.Minimum == compObj.Minimum && this.Maximum == compObj.Maximum;
        }

        #region Xml Serialisation

        public const string XMLName = "ColourMapPresetRange";

        /// <summary>
        /// Missing attributes fall back to defaults: an empty Guid, an empty name, zeros, and
        /// Enabled false. Values are parsed with the invariant culture, as SetAttributeValue writes them.
        /// </summary>
        public ColourMapRange(XElement xml) 
        {
            Guid presetGuid = default;
            string displayName = default;
            double minimum = default;
            double maximum = default;
            double neutralZone = default;
            bool enbaled = default;
            PresetGuid = xml.TryGetAttributeAs(XMLNames.PresetGuid, a => Guid.Parse(a), ref presetGuid) ? presetGuid : default;
            DisplayName = xml.TryGetAttributeAsString(XMLNames.DisplayName, ref displayName) ? displayName : "";
            Minimum = xml.TryGetAttributeAs(XMLNames.Minimum, a => double.Parse(a, CultureInfo.InvariantCulture), ref minimum) ? minimum : 0d;
            Maximum = xml.TryGetAttributeAs(XMLNames.Maximum, a => double.Parse(a, CultureInfo.InvariantCulture), ref maximum) ? maximum : 0d;
            NeutralZone = xml.TryGetAttributeAs(XMLNames.NeutralZone, a => double.Parse(a, CultureInfo.InvariantCulture), ref neutralZone) ? neutralZone : 0d;
            Enabled = xml.TryGetAttributeAs(XMLNames.Enabled, a => bool.Parse(a), ref enbaled) ? enbaled : false;
        }

        /// <summary>
        /// Returns new instances with new Guids on every call, all starting at zero with a neutral
        /// zone of 0.005.
        /// </summary>
        public static List<ColourMapRange> GetDefaults()
        {
            return new List<ColourMapRange>
            {
                new ColourMapRange(0.00, 0.10, 0.005),
                new ColourMapRange(0.00, 0.20, 0.005),
                new ColourMapRange(0.00, 0.30, 0.005),
                new ColourMapRange(0.00, 0.50, 0.005),
            };

        }

        /// <summary>
        /// These attribute names are the persisted format, so renaming one makes older saved XML
        /// load its defaults.
        /// </summary>
        static class XMLNames
        {
            public const string PresetGuid = "PresetGuid";
            public const string DisplayName = "DisplayName";
            public const string Maximum = "Maximum";
            public const string Minimum = "Minimum";
            public const string NeutralZone = "NeutralZone";
            public const string Enabled = "Enabled";
        }

        public XElement ToXML()
        {
            XElement element = new XElement(XMLName);

            element.SetAttributeValue(XMLNames.PresetGuid, this.PresetGuid);
            element.SetAttributeValue(XMLNames.DisplayName, this.DisplayName);
            // Maximum is written before Minimum. Attribute order does not matter when reading
            // back.
            element.SetAttributeValue(XMLNames.Maximum, this.Maximum);
            element.SetAttributeValue(XMLNames.Minimum, this.Minimum);
            element.SetAttributeValue(XMLNames.NeutralZone, this.NeutralZone);
            element.SetAttributeValue(XMLNames.Enabled, this.Enabled);

            return element;
        }
        #endregion
    }
}
