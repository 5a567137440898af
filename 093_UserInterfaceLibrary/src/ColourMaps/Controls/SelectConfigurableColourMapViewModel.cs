/*
 * Backs a colour map picker, where the user picks a map type, a preset or custom range, and a
 * neutral zone, and each accepted change rebuilds the map and its preview. Ranges are held in
 * metres on ColourMapRange objects, while every bound number and neutral-zone string is in
 * millimetres, converted with a factor of 1000. Edits land on SelectedColourMapRange.
 * RefreshColourMap then builds a fresh map from ColourMapFactory, applies that range's limits and
 * neutral zone to it, and swaps in a new renderer view model. The neutral-zone choices depend on
 * the target thickness and on a prefix taken from the map type, so a change to either re-notifies
 * the neutral-zone properties.
 */
using PointsLib.ColourMaps;
using PointsLib.Rendering;
using UserInterfaceLibrary.MVVMComponents;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using UserInterfaceLibrary.Interactivity.NumericUpDown;
using UtilitiesLib.Extensions;
using System;
using System.Collections.ObjectModel;
using Utilities.Enumerations;
using UserInterfaceLibrary.Localisation;

namespace UserInterfaceLibrary.ColourMaps.Controls
{
    public class SelectConfigurableColourMapViewModel : ViewModel, IDisposable
    {
        #region Constants

        /// <summary>
        /// This default neutral zone is in millimetres. It becomes 0.005 m wherever a zero neutral
        /// zone is not allowed.
        /// </summary>
        private const string s_DefaultNeutralZone = "5";
        private const double s_MetresToMillimetres = 1000;
        private const char s_PlusOrMinus = '±';
        private const char s_LessThan = '<';
        /// <summary>
        /// These are the neutral-zone choices in millimetres; only those not above TargetThickness
        /// are offered.
        /// </summary>
        private static readonly int[] s_NeutralZoneValues = new int[] {
            5, // => ±5mm
            10, // => ±10mm
            15, // => ±15mm
            20, // => ±20mm
            25, // => ±25mm
            30 // => ±30mm
        };

        #endregion

        #region ColourMapType Properties
        /// <summary>
        /// This is the text shown for no neutral zone; both ParseNeutralZone overloads map it to
        /// and from 0.
        /// </summary>
        private readonly string s_NoNeutralZoneString = UIStrings.NONE;
        /// <summary>
        /// Holds the map currently shown. RefreshColourMap replaces it on each change, so a
        /// reference taken earlier still points at the old map.
        /// </summary>
        private PointsLib.Rendering.ColourMap m_CurrentColourMap;
        private ColourMapRendererView m_ColourMapViewer = null;
        private ColourMapRange m_SelectedColourMapRange = null;
        private bool m_SingleValueRangeVisibility = false;
        private bool m_MinMaxRangeVisibility = false;
        private bool m_CustomColourRangeVisibility = false;
        private bool m_ForceTargetThickness = false;
        /// <summary>
        /// SetNeutralZoneFormatString sets this to '&lt;' or '±'. It prefixes every neutral-zone
        /// string, so the option text and ParseNeutralZone(double) only match while both use the
        /// same value.
        /// </summary>
        private string m_NeutralZonePrefix = "";
        private ColourMapTypes m_SelectedColourMapType = ColourMapTypes.Jet;
        /// <summary>
        /// Holds the type options with their translated descriptions. The SelectedColourMapType
        /// getter and setter both look values up here, so it must be filled before either runs.
        /// </summary>
        private IEnumerable<EnumerationWithDescription> m_ColourMapTypeOptions;
        public ObservableCollection<string> ColourMapTypeOptions
        {
            get;
            private set;
        }

        public string SelectedColourMapType
        {
            get
            {
                return m_ColourMapTypeOptions.FirstOrDefault(x => x.EnumerationEquals(m_SelectedColourMapType)).Description;
            }
            set
            {
                // The value must be one of the descriptions in ColourMapTypeOptions.
                ColourMapTypes colourMapType = (ColourMapTypes)m_ColourMapTypeOptions.FirstOrDefault(x => x.DescriptionEquals(value)).Enumeration;
                if (colourMapType == ColourMapTypes.G_Duv)
                {
                    colourMapType = ColourMapTypes.Jet;
                }
                if (colourMapType != m_SelectedColourMapType)
                {
                    m_SelectedColourMapType = colourMapType;
                    // The map is rebuilt before the prefix is changed, and the prefix change
                    // re-notifies the neutral-zone list and selection.
                    RefreshColourMap();
                    SetNeutralZoneFormatString(m_SelectedColourMapType);
                    notifyPropertyChanged();
                }
            }
        }

        public string RangeSettingDisplayName => SingleValueRangeVisibility ? UIStrings.TARGET_THICKNESS_MM : UIStrings.RANGE_MM;

        private bool m_CanEditPresets = false;


        private bool m_AllowNoNeutralZone = false;

        public ObservableCollection<string> NeutralZoneOptions
        {
            get
            {
                List<string> neutralZonesToDisplay = new List<string>();

                if (m_AllowNoNeutralZone)
                {
                    neutralZonesToDisplay.Add(s_NoNeutralZoneString);
                }

                // For example, with TargetThickness 12 and prefix '±' this adds "±5" and "±10"; a
                // thickness below 5 adds nothing.
                neutralZonesToDisplay.AddRange(s_NeutralZoneValues.Where(x => x <= TargetThickness).Select(x => $"{m_NeutralZonePrefix}{x}"));

                if (neutralZonesToDisplay.Count == 0)
                {
                    // we need at least one value in the dropdown - none handling is all for the selected range.
                    // It should not be an editable combo.
                    neutralZonesToDisplay.Add(s_NoNeutralZoneString);
                }

                // Each read builds a new list, so bindings get fresh items whenever this property
                // is notified.
                return neutralZonesToDisplay.ToObservableCollection();
            }
        }

        public string SelectedNeutralZone
        {
            get
            {
                // Matching is by text: the stored neutral zone is turned into the same prefixed
                // millimetre string that the options use.
                string selectedZone = NeutralZoneOptions.FirstOrDefault(x => x == ParseNeutralZone(SelectedColourMapRange.NeutralZone));

                if (selectedZone == null)
                {
                    // When the stored zone is no longer offered, for example 10 mm after
                    // TargetThickness drops to 8, the first option is used instead: the none text
                    // if allowed, otherwise "±5".
                    selectedZone = NeutralZoneOptions.FirstOrDefault();
                }

                double selectedZoneValue = ParseNeutralZone(selectedZone);

                // The getter writes the fallback back into SelectedColourMapRange, so simply
                // reading it can change the range's neutral zone without a map refresh.
                if (SelectedColourMapRange.NeutralZone != selectedZoneValue)
                {
                    SelectedColourMapRange.NeutralZone = selectedZoneValue;
                }

                return selectedZone;
            }
            set
            {
                // Comparing against the current text form means re-selecting the shown item does
                // nothing; null is ignored.
                if (value != null && value != ParseNeutralZone(SelectedColourMapRange.NeutralZone))
                {
                    SelectedColourMapRange.NeutralZone = ParseNeutralZone(value);
                    RefreshColourMap();
                    notifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Turns an option string into metres. The '±' or '&lt;' prefix is trimmed, and the none
        /// text or blank text gives 0, while "&lt;15" gives 0.015. double.Parse uses the current
        /// culture and throws on any other non-numeric text.
        /// </summary>
        private double ParseNeutralZone(string selectedNeutralZoneString)
        {
            if (selectedNeutralZoneString == null)
            {
                return 0;
            }

            selectedNeutralZoneString = selectedNeutralZoneString.TrimStart(s_PlusOrMinus);
            selectedNeutralZoneString = selectedNeutralZoneString.TrimStart(s_LessThan);

            if (selectedNeutralZoneString == s_NoNeutralZoneString || string.IsNullOrWhiteSpace(selectedNeutralZoneString))
            {
                return 0;
            }

            return double.Parse(selectedNeutralZoneString) / s_MetresToMillimetres;
        }

        /// <summary>
        /// This is the inverse of the string form: 0 gives the none text, and anything else gives
        /// the prefix plus millimetres, so 0.005 with '±' becomes "±5".
        /// </summary>
        private string ParseNeutralZone(double selectedNeutralZone)
        {
            if (selectedNeutralZone == 0)
            {
                return s_NoNeutralZoneString;
            }

            return m_NeutralZonePrefix + (selectedNeutralZone * s_MetresToMillimetres).ToString();
        }

        public double CustomRangeStart
        {
            get
            {
                return SelectedColourMapRange.Minimum * s_MetresToMillimetres;
            }
            set
            {
                // The value arrives in millimetres and is kept only if it changes and stays below
                // Maximum. For example, 25 is refused while Maximum is 0.02 m.
                double newInMetres = value / s_MetresToMillimetres;

                if (newInMetres != SelectedColourMapRange.Minimum && SelectedColourMapRange.Maximum > newInMetres)
                {
                    SelectedColourMapRange.Minimum = newInMetres;
                    RefreshColourMap();
                    RefreshRangeDisplayName(SelectedColourMapRange);
                    notifyPropertyChanged();
                }
            }
        }

        public double CustomRangeEnd
        {
            get
            {
                return SelectedColourMapRange.Maximum * s_MetresToMillimetres;
            }
            set
            {
                double newInMetres = value / s_MetresToMillimetres;

                // A new end must exceed Minimum. TargetThickness is re-notified because it is
                // derived from Maximum.
                if (newInMetres != SelectedColourMapRange.Maximum && newInMetres > SelectedColourMapRange.Minimum)
                {
                    SelectedColourMapRange.Maximum = newInMetres;
                    RefreshColourMap();
                    RefreshRangeDisplayName(SelectedColourMapRange);
                    notifyPropertyChanged();
                    notifyPropertyChanged(nameof(TargetThickness));
                }
            }
        }

        public uint TargetThickness
        {
            get
            {
                // Returns half of Maximum in whole millimetres. The cast happens before the
                // division, so integer division drops any half, and a 21 mm maximum gives 10.
                return (uint)(SelectedColourMapRange.Maximum * s_MetresToMillimetres) / 2;
            }
            set
            {
                // Dividing the uint by the double constant gives a double, so 10 becomes 0.01 m
                // and Maximum is set to 0.02 m; Minimum is left as it is.
                double newInMetresDouble = value / s_MetresToMillimetres;

                if (newInMetresDouble * 2 != SelectedColourMapRange.Maximum)
                {
                    SelectedColourMapRange.Maximum = newInMetresDouble * 2;
                    RefreshRangeDisplayName(SelectedColourMapRange);
                    notifyPropertyChanged();
                    notifyPropertyChanged(nameof(CustomRangeEnd));
                    // The neutral-zone options are filtered by TargetThickness, so the list and
                    // the selection are re-notified. Reading SelectedNeutralZone may then snap the
                    // zone to a value that is still offered.
                    notifyPropertyChanged(nameof(NeutralZoneOptions));
                    notifyPropertyChanged(nameof(SelectedNeutralZone));
                    RefreshColourMap();
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return SelectedColourMapRange.Enabled;
            }
            set
            {
                if (value != SelectedColourMapRange.Enabled)
                {
                    SelectedColourMapRange.Enabled = value;
                    RefreshColourMap();
                    notifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Holds the presets offered for selection, built once by SetColourRangePresets.
        /// </summary>
        public ObservableCollection<ColourMapRange> ColourRange { get; private set; } = null;

        public bool ActiveCheckboxVisible { get; private set; }

        public ColourMapRange SelectedColourMapRange
        {
            get
            {
                return m_SelectedColourMapRange;
            }
            set
            {
                // Null only hides the custom range panel. The previous range stays selected, so
                // properties that read it keep a value.
                if (value == null)
                {
                    CustomColourRangeVisibility = false;
                }
                else
                {
                    if (m_SelectedColourMapRange != value)
                    {
                        m_SelectedColourMapRange = value;
                        CustomColourRangeVisibility = true;
                        notifyPropertyChanged();
                        // Every property derived from the range is re-notified before the map is
                        // rebuilt from it.
                        notifyPropertyChanged(nameof(NeutralZoneOptions));
                        notifyPropertyChanged(nameof(SelectedNeutralZone));
                        notifyPropertyChanged(nameof(CustomRangeEnd));
                        notifyPropertyChanged(nameof(CustomRangeStart));
                        notifyPropertyChanged(nameof(Enabled));
                        notifyPropertyChanged(nameof(TargetThickness));
                        RefreshColourMap();
                    }
                }
            }
        }

        public bool CustomColourRangeVisibility
        {
            get
            {
                return m_CustomColourRangeVisibility;
            }
            private set
            {
                // When presets cannot be edited, the panel stays hidden whatever is requested. The
                // property is notified on every set, even when nothing changes.
                if (m_CanEditPresets == false)
                {
                    m_CustomColourRangeVisibility = m_CanEditPresets;
                }
                else
                {
                    m_CustomColourRangeVisibility = value;
                }

                notifyPropertyChanged();
            }
        }

        public bool SingleValueRangeVisibility
        {
            get
            {
                return m_SingleValueRangeVisibility;
            }
            private set
            {
                // Each flag clears the other through its field rather than its property, so
                // neither setter calls back into the other. RangeSettingDisplayName switches its
                // label with them.
                if (value != m_SingleValueRangeVisibility)
                {
                    m_SingleValueRangeVisibility = value;
                    // Mutually exclusive window display properties
                    m_MinMaxRangeVisibility = !m_SingleValueRangeVisibility;
                    notifyPropertyChanged();
                    notifyPropertyChanged(nameof(MinMaxRangeVisibility));
                    notifyPropertyChanged(nameof(RangeSettingDisplayName));
                }
            }
        }

        public bool MinMaxRangeVisibility
        {
            get
            {
                return m_MinMaxRangeVisibility;
            }
            private set
            {
                if (value != m_MinMaxRangeVisibility)
                {
                    m_MinMaxRangeVisibility = value;
                    // Mutually exclusive window display properties
                    m_SingleValueRangeVisibility = !m_MinMaxRangeVisibility;
                    notifyPropertyChanged();
                    notifyPropertyChanged(nameof(SingleValueRangeVisibility));
                    notifyPropertyChanged(nameof(RangeSettingDisplayName));
                }
            }
        }

        /// <summary>
        /// Builds the label for a range: half the maximum when target thickness is forced, the
        /// maximum alone when Minimum is 0, and otherwise UIStrings.X_TO_Y filled with both ends.
        /// For example, 0.005 to 0.02 m passes "5" and "20" to that format.
        /// </summary>
        public void RefreshRangeDisplayName(ColourMapRange colourMapRange)
        {
            if (m_ForceTargetThickness)
            {
                colourMapRange.DisplayName = ((colourMapRange.Maximum * s_MetresToMillimetres) / 2).ToString();
            }
            else if (colourMapRange.Minimum == 0)
            {
                colourMapRange.DisplayName = (colourMapRange.Maximum * s_MetresToMillimetres).ToString();
            }
            else
            {
                colourMapRange.DisplayName = string.Format(
                    UIStrings.X_TO_Y,
                    (colourMapRange.Minimum * s_MetresToMillimetres).ToString(),
                    (colourMapRange.Maximum * s_MetresToMillimetres).ToString());
            }

            notifyPropertyChanged(nameof(ColourRange));
            notifyPropertyChanged(nameof(SelectedColourMapRange));
            notifyPropertyChanged(nameof(DisplayName));
        }

        public ColourMapRendererView ColourMapViewer
        {
            get
            {
                return m_ColourMapViewer;
            }
            set
            {
                if (m_ColourMapViewer != value)
                {
                    m_ColourMapViewer = value;
                    notifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// A read-only view of the map last built by RefreshColourMap, re-notified on each rebuild.
        /// </summary>
        public PointsLib.Rendering.ColourMap ChangeColourMap
        {
            get
            {
                return m_CurrentColourMap;
            }
        }

        #endregion


        /// <summary>
        /// Throws ArgumentNullException for a null colourMap. The flags are stored first because
        /// SetColourRangePresets reads m_AllowNoNeutralZone, and through RefreshRangeDisplayName it
        /// also reads m_ForceTargetThickness.
        /// </summary>
        public SelectConfigurableColourMapViewModel(PointsLib.Rendering.ColourMap colourMap, List<ColourMapRange> colourMapPresets = null, bool forceTargetThickness = false, bool canEditPresets = true, bool activeCheckboxVisible = true, bool allowNoNeutralZone = false)
            : base(false)
        {
            if (colourMap == null)
            {
                throw new ArgumentNullException(nameof(colourMap));
            }

            m_CanEditPresets = canEditPresets;

            m_CurrentColourMap = colourMap;
            m_ColourMapViewer = new ColourMapRendererView();
            m_ForceTargetThickness = forceTargetThickness;
            ActiveCheckboxVisible = activeCheckboxVisible;

            m_AllowNoNeutralZone = allowNoNeutralZone;

            // Setup the colour map range settings
            SetColourRangePresets(colourMapPresets);

            // Only Jet and Grayscale are offered, and this list must exist before
            // SelectedColourMapType is assigned below.
            m_ColourMapTypeOptions = new List<EnumerationWithDescription>
            {
                new EnumerationWithDescription(ColourMapTypes.Jet, ColourMapTypes.Jet.TranslatedDescription()),
                new EnumerationWithDescription(ColourMapTypes.Grayscale, ColourMapTypes.Grayscale.TranslatedDescription())
            };
            ColourMapTypeOptions = m_ColourMapTypeOptions.Select(x => x.Description).ToObservableCollection();

            // Assigning through the property runs RefreshColourMap when the type changes, and the
            // prefix setup is always run afterwards.
            // SelectedColourMapRange is still null here, so the preview uses the incoming map's
            // limits.
            ColourMapTypes initialColourMapType = m_CurrentColourMap.Type == ColourMapTypes.G_Duv ? ColourMapTypes.Jet : m_CurrentColourMap.Type;
            // When the incoming type is Jet, which already is the field's value, the setter
            // changes nothing, and the first rebuild happens when the range is assigned below.
            SelectedColourMapType = initialColourMapType.TranslatedDescription();
            SetNeutralZoneFormatString(m_SelectedColourMapType);

            double neutralZone = colourMap.NeutralZone;

            // A zero neutral zone on the incoming map becomes 5 mm (0.005 m) unless no neutral
            // zone is allowed.
            if (!allowNoNeutralZone && colourMap.NeutralZone == 0)
            {
                neutralZone = ParseNeutralZone(s_DefaultNeutralZone);
            }

            ColourMapRange passedInCMapRange = new ColourMapRange(colourMap.Minimum, colourMap.Maximum, neutralZone, true);

            // Setup the current selected range
            SelectedColourMapRange = ColourRange.FirstOrDefault(x => x.Equals(passedInCMapRange)) ?? passedInCMapRange;
        }

        private void SetNeutralZoneFormatString(ColourMapTypes colourMapType)
        {
            // Grayscale or forced target thickness gives the '<' prefix, and any other case gives
            // '±'. The neutral-zone list and selection are re-notified because their text changes.
            if (colourMapType == ColourMapTypes.Grayscale || m_ForceTargetThickness)
            {
                m_NeutralZonePrefix = '<'.ToString();

            }
            else
            {
                m_NeutralZonePrefix = '±'.ToString();
            }

            notifyPropertyChanged(nameof(NeutralZoneOptions));
            notifyPropertyChanged(nameof(SelectedNeutralZone));
        }

        private void RefreshColourMap()
        {
            if (SelectedColourMapType != null)
            {
                // The range is captured before the factory call because the fresh map replaces
                // m_CurrentColourMap. With no range selected yet, the old map's limits and neutral
                // zone are wrapped in a temporary range.
                ColourMapRange tempRange;

                if (SelectedColourMapRange != null)
                {
                    tempRange = SelectedColourMapRange;
                }
                else
                {
                    tempRange = new ColourMapRange(m_CurrentColourMap.Minimum, m_CurrentColourMap.Maximum, m_CurrentColourMap.NeutralZone, true);
                }

                m_CurrentColourMap = ColourMapFactory.CreateColourMap(m_SelectedColourMapType);

                // Forced target thickness wins over the map's own range type. A map that allows
                // neither type leaves both flags as they were.
                if (m_CurrentColourMap.AllowedCustomRangeType == CustomColourMapTypes.SingleValue || m_ForceTargetThickness)
                {
                    SingleValueRangeVisibility = true;
                }
                else if (m_CurrentColourMap.AllowedCustomRangeType == CustomColourMapTypes.MinMax)
                {
                    MinMaxRangeVisibility = true;

                }

                UpdateColourMapParameters(tempRange);

                // The old renderer view model is disposed before the new one is assigned.
                if (ColourMapViewer.DataContext != null)
                {
                    ((ColourMapRendererViewModel)ColourMapViewer.DataContext).Dispose();
                }

                ColourMapViewer.DataContext = new ColourMapRendererViewModel(m_CurrentColourMap);
                notifyPropertyChanged(nameof(ChangeColourMap));
                notifyPropertyChanged(nameof(ColourMapViewer));
            }
        }

        private void UpdateColourMapParameters(ColourMapRange newColourMapRange)
        {
            if (newColourMapRange != null)
            {
                // In min-max mode, a range whose Maximum is not above Minimum is skipped whole,
                // neutral zone included, so the fresh map keeps the limits ColourMapFactory gave
                // it. For example, 0.02 to 0.01 m changes nothing.
                if ((m_MinMaxRangeVisibility && newColourMapRange.Maximum > newColourMapRange.Minimum) || !m_MinMaxRangeVisibility)
                {
                    m_CurrentColourMap.ChangeLimits(newColourMapRange.Minimum, newColourMapRange.Maximum);
                }
                else
                {
                    return;
                }

                m_CurrentColourMap.SetNeutralZone(newColourMapRange.NeutralZone);
            }
        }

        private void SetColourRangePresets(List<ColourMapRange> colourMapPresets)
        {
            // Null or empty presets fall back to ColourMapRange.GetDefaults, and each default is
            // given a display name. Supplied presets are cloned and their names are not touched.
            if (colourMapPresets == null || colourMapPresets.Count < 1)
            {
                ColourRange = ColourMapRange.GetDefaults().ToObservableCollection();

                foreach (ColourMapRange range in ColourRange)
                {
                    RefreshRangeDisplayName(range);
                }
            }
            else
            {
                List<ColourMapRange> presets = colourMapPresets.Select(x => x.Clone()).ToList();

                // Unless a zero neutral zone is allowed, cloned presets with a zero neutral zone
                // get the 5 mm default.
                if (m_AllowNoNeutralZone == false)
                {
                    foreach (ColourMapRange colourRange in presets.Where(x => x.NeutralZone == 0))
                    {
                        colourRange.NeutralZone = ParseNeutralZone(s_DefaultNeutralZone);
                    }
                }

                ColourRange = presets.ToObservableCollection();
            }

            notifyPropertyChanged(nameof(ColourRange));
        }

        #region IDisposable

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue turns every Dispose call after the first into a no-op.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only the renderer view model held by the viewer is released; the viewer
                    // itself stays in place.
                    if (ColourMapViewer.DataContext != null)
                    {
                        ((ColourMapRendererViewModel)ColourMapViewer.DataContext).Dispose();
                    }
                }

                // no unmanaged resources to dispose

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
