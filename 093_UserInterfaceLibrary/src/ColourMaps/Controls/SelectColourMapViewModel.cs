/*
 * Backs a colour map selection control where the user picks a map type, a range (a preset or a
 * custom value) and a neutral zone. Each change is written straight into the ColourMap being
 * edited. The map is then shown through a freshly built ColourMapRendererViewModel placed in
 * ColourMapViewer. Values appear in the UI in millimetres and reach the map in metres, scaled by
 * 1000. A custom range is either one value or a minimum/maximum pair, chosen by the map's
 * AllowedCustomRangeType and tracked by two opposite visibility flags that decide which custom
 * setters take effect.
 */
using PointsLib.ColourMaps;
using PointsLib.Monitoring.Colour;
using PointsLib.Rendering;
using System.Collections.ObjectModel; 
using System.Collections.Generic;
using System;
using System.Linq;
using UserInterfaceLibrary.Localisation;
using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.ColourMaps.Controls
{
    /// <summary>
    /// Represents the view model for selecting a colour map.
    /// </summary>
    public class SelectColourMapViewModel : ViewModel
    {
        /// <summary>
        /// Factor between the map's metre values and the millimetre values shown: multiply going to
        /// the UI, divide going to the map, e.g. 50 mm ↔ 0.05 m.
        /// </summary>
        private const double s_MetresToMillimetres = 1000;
        /// <summary>
        /// Prefix on neutral zone options; it is trimmed off before a selection is parsed.
        /// </summary>
        private const char s_PlusOrMinus = '±';

        private readonly string s_NoNeutralZoneString = UIStrings.NONE;
        /// <summary>
        /// One instance of each selectable map type; the constructor picks the entry whose runtime
        /// type equals that of the map passed in.
        /// </summary>
        private ObservableCollection<ColourMap> m_SelectableColourMaps = new ObservableCollection<ColourMap>
        {
            new ColourMapGradients(), 
            new ColourMapDynamicGradients(), 
            new ColourMapShotcreteThickness()
        };

        /// <summary>
        /// The map being edited; range, limit and neutral zone changes go into this instance, and
        /// ChangeColourMap returns it.
        /// </summary>
        private ColourMap m_CurrentColourMap;
        private ColourMap m_SelectedColourMap;

        #region Colour Map Viewer

        private ColourMapRendererView m_ColourMapViewer;
        public string CustomString { get { return UIStrings.CUSTOM; } }
        public ObservableCollection<ColourMap> SelectableColourMaps
        {
            get { return m_SelectableColourMaps; }
        }
        public ColourMap SelectedColourMap
        {
            get { return m_SelectedColourMap; }
            set
            {
                // Both fields point at the list entry, so from here on edits go to that instance
                // and not to the map given to the constructor.
                m_SelectedColourMap = value;
                m_CurrentColourMap = value;

                // Keeps the current range mode. In custom mode the new map's allowed range type
                // picks single or min/max, and the stored millimetre values are applied. Otherwise
                // the last preset range is applied.
                if (CustomColourRangeVisibility)
                {
                    if (m_CurrentColourMap.AllowedCustomRangeType == CustomColourMapTypes.SINGLE)
                        SingleValueRangeVisibility = true;
                    else if(m_CurrentColourMap.AllowedCustomRangeType == CustomColourMapTypes.MIN_MAX)
                        MinMaxRangeVisibility = true;

                    CreateCustomColourMap();
                }
                else
                {
                    CreatePredefinedColourMap();
                }

                // Presets and the ± prefix depend on the new map, so the option lists and the
                // neutral zone text are refreshed.
                SetPresets();
                SetNeutralZoneString();
                
                notifyPropertyChanged(nameof(NeutralZoneOptions));
                notifyPropertyChanged(nameof(SelectedNeutralZone));
                notifyPropertyChanged(nameof(SelectedColourMap));
            }
        }

        #endregion

        #region Neutral Zone

        private double m_CustomColourRangeEnd = 100.0; // in millimetres
        private double m_SingleValueCustomColourRange = 100.0; // in millimetres
        private string m_NeutralZonePrefix = "";
        private string m_SelectedNeutralZone;
        /// <summary>
        /// Built anew on each read from the current prefix, so raising a change after the prefix
        /// changes refreshes the options; the first entry means no neutral zone.
        /// </summary>
        public List<string> NeutralZoneOptions
        {
            get
            {
                return new List<string>
                {
                    s_NoNeutralZoneString,
                    m_NeutralZonePrefix + "5",
                    m_NeutralZonePrefix + "10",
                    m_NeutralZonePrefix + "15",
                    m_NeutralZonePrefix + "20",
                    m_NeutralZonePrefix + "25",
                    m_NeutralZonePrefix + "30"
                };
            }
        }

        /// <summary>
        /// Gets/sets selected neutral zone.
        /// </summary>
        public string SelectedNeutralZone
        {
            get
            {
                // Stored without prefix, e.g. a stored "10" with prefix "±" reads as "±10".
                if (m_SelectedNeutralZone == s_NoNeutralZoneString)
                    return m_SelectedNeutralZone; 

                return m_NeutralZonePrefix + m_SelectedNeutralZone;
            }
            set
            {
                // Null clears the zone on the map but leaves the stored selection and the renderer
                // as they are.
                if (value == null)
                {
                    m_CurrentColourMap.SetNeutralZone(0.0);
                    return;
                }
                else
                {
                    // E.g. "±15" is stored as "15" and set on the map as 15 / 1000 = 0.015 m; the
                    // none value sets 0.
                    m_SelectedNeutralZone = value.TrimStart(s_PlusOrMinus);

                    if (value == s_NoNeutralZoneString)
                    {
                        m_CurrentColourMap.SetNeutralZone(0.0);
                    }
                    else
                    {
                        m_CurrentColourMap.SetNeutralZone(double.Parse(m_SelectedNeutralZone) / s_MetresToMillimetres);
                    }
                }

                // The old renderer view model is disposed and replaced so the viewer draws the
                // updated map.
                if (ColourMapViewer.DataContext != null)
                {
                    ((ColourMapRendererViewModel)ColourMapViewer.DataContext).Dispose();
                }

                ColourMapViewer.DataContext = new ColourMapRendererViewModel(m_CurrentColourMap);

                notifyPropertyChanged(nameof(ColourMapViewer));
            }
        }

        #endregion

        #region Custom Colour Options

        private double m_CustomColourRangeStart = 0.0;
        public double CustomRangeStart
        {
            get
            {
                return m_CustomColourRangeStart;
            }
            set
            {
                // Accepted only in min/max mode and only below the current end; otherwise it is
                // ignored without notification, e.g. with end 100 a start of 150 is dropped.
                if (m_MinMaxRangeVisibility && m_CustomColourRangeEnd > value)
                {
                    m_CustomColourRangeStart = value; 

                    CreateCustomColourMap();
                }
            }
        }

        public double CustomRangeEnd
        {
            get
            {
                return m_CustomColourRangeEnd;
            }
            set
            {
                // Mirror of CustomRangeStart: needs min/max mode and must exceed the start.
                if (m_MinMaxRangeVisibility && value > m_CustomColourRangeStart)
                {
                    m_CustomColourRangeEnd = value; 

                    CreateCustomColourMap();
                }
            }
        }

        public double SingleValueCustomRange
        {
            get
            {
                return m_SingleValueCustomColourRange; 
            }
            set
            {
                // Ignored unless single value mode is on.
                if (m_SingleValueRangeVisibility)
                {
                    m_SingleValueCustomColourRange = value; 

                    CreateCustomColourMap();
                }
            }
        }

        #endregion

        #region Colour Range

        /// <summary>
        /// Preset range in millimetres, applied by CreatePredefinedColourMap.
        /// </summary>
        private double m_SelectedColourRange;
        public string SelectedColourRange
        {
            get
            {
                // In custom mode the combo shows the Custom entry instead of a number.
                if (!CustomColourRangeVisibility)
                    return m_SelectedColourRange.ToString();

                return CustomString; 
                
            }
            set
            {
                if (value == null)
                    return;

                // Custom switches to custom mode and applies the stored millimetre values; any
                // other entry is parsed as millimetres, e.g. "50" gives a range of 0.05 m.
                if (value == CustomString)
                {
                    CustomColourRangeVisibility = true;

                    if (m_CurrentColourMap.AllowedCustomRangeType == CustomColourMapTypes.SINGLE)
                        SingleValueRangeVisibility = true;
                    else if (m_CurrentColourMap.AllowedCustomRangeType == CustomColourMapTypes.MIN_MAX)
                        MinMaxRangeVisibility = true;

                    CreateCustomColourMap();
                }
                else
                {
                    m_SelectedColourRange = double.Parse(value); 
                    CreatePredefinedColourMap();

                    CustomColourRangeVisibility = false;
                }

                notifyPropertyChanged(nameof(SelectedColourRange)); 
            }
        }

        #endregion

        #region Visibility Toggles

        /// <summary>
        /// The single and min/max flags are kept opposite by their setters.
        /// </summary>
        private bool m_SingleValueRangeVisibility;
        private bool m_MinMaxRangeVisibility;
        private bool m_CustomColourRangeVisibility;

        public bool CustomColourRangeVisibility
        {
            get
            {
                return m_CustomColourRangeVisibility;
            } 
            set
            {
                m_CustomColourRangeVisibility = value;

                notifyPropertyChanged(nameof(CustomColourRangeVisibility)); 
            }
        }

        public bool SingleValueRangeVisibility
        {
            get
            {
                return m_SingleValueRangeVisibility;
            }
            set
            {
                // Setting true clears min/max and rebuilds the map; setting false turns min/max on
                // but does not rebuild.
                m_SingleValueRangeVisibility = value;
                m_MinMaxRangeVisibility = !value;

                notifyPropertyChanged(nameof(SingleValueRangeVisibility));
                notifyPropertyChanged(nameof(MinMaxRangeVisibility));
                
                if (m_SingleValueRangeVisibility)
                {
                    CreateCustomColourMap();

                    notifyPropertyChanged(nameof(ChangeColourMap));
                }
            }
        }

        public bool MinMaxRangeVisibility
        {
            get
            {
                return m_MinMaxRangeVisibility;
            }
            set
            {
                // Same pattern as SingleValueRangeVisibility with the roles swapped.
                m_MinMaxRangeVisibility = value;
                m_SingleValueRangeVisibility = !value;

                notifyPropertyChanged(nameof(MinMaxRangeVisibility));
                notifyPropertyChanged(nameof(SingleValueRangeVisibility));

                if (m_MinMaxRangeVisibility)
                {
                    CreateCustomColourMap();

                    notifyPropertyChanged(nameof(ChangeColourMap));
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets/sets generic options for colour range. 
        /// </summary>
        public List<string> ColourRange { get; set; }

        /// <summary>
        /// Gets/sets the colour map viewer.
        /// </summary>
        public ColourMapRendererView ColourMapViewer
        {
            get
            {
                return m_ColourMapViewer;
            }
            set
            {
                // Raises a change only when a different view is assigned.
                if(m_ColourMapViewer != value)
                {
                    m_ColourMapViewer = value;

                    notifyPropertyChanged(nameof(ColourMapViewer));
                }
            }
        }

        /// <summary>
        /// The edited map, for callers reading the result.
        /// </summary>
        public ColourMap ChangeColourMap
        {
            get
            {
                return m_CurrentColourMap; 
            }
        }

        public SelectColourMapViewModel(ColourMap colourMap) : 
            base(false)
        {
            if (colourMap == null)
                throw new ArgumentNullException(nameof(colourMap));

            m_CurrentColourMap = colourMap;
            // Null when the passed map's type is not among the selectable ones;
            // SetNeutralZoneString then uses the ± prefix.
            m_SelectedColourMap = m_SelectableColourMaps
                .SingleOrDefault(x => x.GetType() == colourMap.GetType());

            SetNeutralZoneString();

            // Converted to millimetre text, e.g. 0.01 m gives "10". It must be set before
            // SelectedColourRange below, because rebuilding the map parses it.
            m_SelectedNeutralZone = m_CurrentColourMap.NeutralZone == 0.0 ? 
                s_NoNeutralZoneString : 
                (m_CurrentColourMap.NeutralZone * s_MetresToMillimetres).ToString(); 
            

            if (ColourMapViewer != null && ColourMapViewer.DataContext != null)
            {
                ((ColourMapRendererViewModel)ColourMapViewer.DataContext).Dispose();
            }

            // The viewer must exist before SelectedColourRange is assigned, because every rebuild
            // replaces its DataContext.
            ColourMapRendererView rangeBarViewer = new ColourMapRendererView
            {
                DataContext = new ColourMapRendererViewModel(m_CurrentColourMap)
            };

            ColourMapViewer = rangeBarViewer;

            SetPresets(); 

            // A non-preset map loads its limits or nominal range into the millimetre fields (e.g.
            // a minimum of 0.02 m becomes 20) and enters custom mode, which reapplies them. A
            // preset map selects its nominal range in millimetres.
            if (!m_CurrentColourMap.IsAPreset())
            {
                if (colourMap.AllowedCustomRangeType == CustomColourMapTypes.MIN_MAX)
                {
                    m_CustomColourRangeStart = m_CurrentColourMap.Minimum * s_MetresToMillimetres;
                    m_CustomColourRangeEnd = m_CurrentColourMap.Maximum * s_MetresToMillimetres;
                }
                else if (colourMap.AllowedCustomRangeType == CustomColourMapTypes.SINGLE)
                {
                    m_SingleValueCustomColourRange = colourMap.NominalRange * s_MetresToMillimetres;
                }

                SelectedColourRange = CustomString;
                CustomColourRangeVisibility = true;
            }
            else
            {
                SelectedColourRange = (m_CurrentColourMap.NominalRange * s_MetresToMillimetres).ToString();
                CustomColourRangeVisibility = false; 
            }
        }

        /// <summary>
        /// Non-temporal maps, and the case with no matched selection, show neutral zones as ±
        /// values; temporal maps show them unsigned.
        /// </summary>
        private void SetNeutralZoneString()
        {
            if (m_SelectedColourMap == null || m_SelectedColourMap.Type != ColourMapTypes.TEMPORAL)
                m_NeutralZonePrefix = s_PlusOrMinus.ToString();
            else
                m_NeutralZonePrefix = ""; 
        }

        private void CreateCustomColourMap()
        {
            // Min/max needs start < end, e.g. 20 and 80 mm gives ChangeLimits(0.02, 0.08). When
            // neither branch applies, the map is left as it is.
            if (m_MinMaxRangeVisibility && m_CustomColourRangeEnd > m_CustomColourRangeStart)
            {
                m_CurrentColourMap.ChangeLimits(m_CustomColourRangeStart / s_MetresToMillimetres, m_CustomColourRangeEnd / s_MetresToMillimetres);

                CreateColourMap();
            }
            else if (m_SingleValueRangeVisibility)
            {
                m_CurrentColourMap.ChangeRange(m_SingleValueCustomColourRange / s_MetresToMillimetres);

                CreateColourMap();
            }
        }

        private void CreatePredefinedColourMap()
        {
            // E.g. a selected range of 50 mm becomes ChangeRange(0.05).
            m_CurrentColourMap.ChangeRange(m_SelectedColourRange / s_MetresToMillimetres);

            CreateColourMap();
        }

        private void CreateColourMap()
        {
            // Reapplies the chosen neutral zone after each range change; when none is selected,
            // the map's zone is not touched here.
            if (m_SelectedNeutralZone != s_NoNeutralZoneString)
                m_CurrentColourMap.SetNeutralZone(double.Parse(m_SelectedNeutralZone) / s_MetresToMillimetres);

            // The previous renderer view model is released, then a new one is bound to the updated
            // map.
            if (ColourMapViewer.DataContext != null)
            {
                ((ColourMapRendererViewModel)ColourMapViewer.DataContext).Dispose();
            }

            ColourMapViewer.DataContext = new ColourMapRendererViewModel(m_CurrentColourMap);

            notifyPropertyChanged(nameof(ColourMapViewer));
        }

        private void SetPresets()
        {
            // Presets are in metres, e.g. 0.05 and 0.1 give "50" and "100", with the Custom entry
            // added last.
            var values = new List<string>();

            foreach(var value in m_CurrentColourMap.Presets)
            {
                values.Add((value * s_MetresToMillimetres).ToString());
            }

            values.Add(CustomString);
            ColourRange = values;   

            notifyPropertyChanged(nameof(ColourRange)); 
        }
    }
}
