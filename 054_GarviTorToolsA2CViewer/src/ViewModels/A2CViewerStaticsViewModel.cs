/*
 * Drives the static-to-control-point matching screen: it plots the reference control points in
 * both northing/easting orientations and the trajectory statics, and gives all graphs shared axis
 * label widths. It also builds an editable table with one row per static. Everything is read from
 * the shared processor, and this class swaps the processor's control point X/Y when the
 * orientation changes. The host owns the two buttons and the information text, and they are
 * rewritten as the user moves between idle, auto match and manual match, while callbacks report
 * progress back to the host. DisplayData builds the plots, labels and table from the processor's
 * current points.
 */
using GarviTor.Tools.A2CViewer.DataObjects;
using GarviTor.Utilities.WPF.ViewModels;
using GarviTor.WPF.LiveCharts.ViewModels;
using GarviTor.WPF.MVVMComponents;
using System;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using GarviTor.Spatial;
using GarviTor.Revo.DataProcessing;
using GarviTor.Tools.AdjustToControl.Common;
using GarviTor.Tools.A2CViewer;
using GarviTor.A2CViewer.CommonWPF;
using CommonWPF = GarviTor.A2CViewer.CommonWPF.CommonWPF;

namespace GarviTor.Tools.A2CViewer.ViewModels
{
    internal class A2CViewerStaticsViewModel : ViewModel
    {
        #region Configure A2C Information Messages
        /// <summary>
        /// Static readonly initializers run in textual order, so these parts must stay above the
        /// composed messages below; moved after them, they would still be null when read.
        /// </summary>
        private static readonly string s_ManualMatchInformationFirstLine = $"Match the points by selecting the reference point for each static in the table.{Environment.NewLine}";
        private static readonly string s_ManualMatchInformationLastLine = "To abort manual matching, click the Abort Manual Match button.";
        /// <summary>
        /// Reads a const, so its value is fixed at compile time and unaffected by initializer
        /// order; with the value 3 it reads "A minimum of 3 pairings".
        /// </summary>
        private static readonly string s_ManualMatchInformationInsufficientPointsLine = $"A minimum of {s_MinimumPairsForAdjustment} pairings must be selected before matching can be performed.{Environment.NewLine}";
        private static readonly string s_ManualMatchInformationSufficientPointsLine = $"Click the Align button to align the selected points.{Environment.NewLine}";

        private static readonly string s_DefaultInformation =
            $"Swap reference point X/Y (default Northing X) if required.{Environment.NewLine}" +
            $"Click the {s_AutoMatchButtonText} button to automatically calculate matching static and reference point pairs.{Environment.NewLine}" +
            $"Click the {s_ManualMatchButtonText} button to manually match points in the table below.";

        private static readonly string s_ManualMatchInformationInsufficientPoints =
            $"{s_ManualMatchInformationFirstLine}" +
            $"{s_ManualMatchInformationInsufficientPointsLine}" +
            $"{s_ManualMatchInformationLastLine}";

        private static readonly string s_ManualMatchInformationSufficientPoints =
            $"{s_ManualMatchInformationFirstLine}" +
            $"{s_ManualMatchInformationSufficientPointsLine}" +
            $"{s_ManualMatchInformationLastLine}";
        #endregion

        #region Member Variables
        /// <summary>
        /// Number of matched rows at which OnControlPointChange offers the Align button; it is also
        /// quoted in the user message.
        /// </summary>
        private const int s_MinimumPairsForAdjustment = 3;
        private const int s_GraphTicks = 6;

        /// <summary>
        /// Passed, with the tick count, to the shared axis-scaling helper for every graph.
        /// </summary>
        private const double s_XAxisLength = 12.0;
        private const double s_YAxisLength = 9.0;

        private const string s_ManualMatchButtonText = "Manual Match";
        private const string s_AutoMatchButtonText = "Auto Match";
        private const string s_AlignManualMatchButtonText = "Align";
        private const string s_AbortManualButtonText = "Abort Manual Match";

        /// <summary>
        /// Shared with the host; it supplies all points and names, and its control point X/Y is
        /// swapped in place.
        /// </summary>
        private readonly AdjustToControlProcessor m_Processor;
        private readonly InformationSettings m_SetInformationText;
        private readonly TwoButtonSettings m_ButtonSettings;

        private readonly Action<bool> m_SetConfigureA2CStatus;
        private readonly Action m_StartAutoMatch;
        private readonly Action m_StartManualMatch;
        private readonly Action m_AlignManualMatch;
        private readonly Action m_AbortManual;

        /// <summary>
        /// Starts at the enum default, NorthYEastX, so the NEYX graph is the one visible before any
        /// selection.
        /// </summary>
        private NorthingEasting m_SelectedNEOption;
        /// <summary>
        /// Axis ranges written by SetPlotAxisScaling for each graph and read together by
        /// SetGraphXYAxisLabels to size the labels.
        /// </summary>
        private double m_RefCPsNEXYXAxisMin;
        private double m_RefCPsNEXYXAxisMax;
        private double m_RefCPsNEXYYAxisMin;
        private double m_RefCPsNEXYYAxisMax;
        private double m_RefCPsNEYXXAxisMin;
        private double m_RefCPsNEYXXAxisMax;
        private double m_RefCPsNEYXYAxisMin;
        private double m_RefCPsNEYXYAxisMax;
        private double m_StaticsXAxisMin;
        private double m_StaticsXAxisMax;
        private double m_StaticsYAxisMin;
        private double m_StaticsYAxisMax;
        #endregion

        #region Constructor
        public A2CViewerStaticsViewModel(AdjustToControlProcessor processor, 
                                         InformationSettings informationSettings,
                                         TwoButtonSettings buttonSettings,
                                         Action<bool> setConfigureA2CStatus,
                                         Action startAutoMatch,
                                         Action startManualMatch,
                                         Action alignManualMatch,
                                         Action abortManual)
        {
            m_Processor = processor;

            m_SetInformationText = informationSettings;
            m_ButtonSettings = buttonSettings;

            m_SetConfigureA2CStatus = setConfigureA2CStatus;
            m_StartAutoMatch = startAutoMatch;
            m_StartManualMatch = startManualMatch;
            m_AbortManual = abortManual;
            m_AlignManualMatch = alignManualMatch;

            // Placeholder until DisplayData replaces it with the matching instructions.
            m_SetInformationText.InformationText = "Results will be displayed here once data is imported.";
        }
        #endregion

        #region Public Properties
        public GraphsViewModel RefCPsNEXYGraphVM { get; private set; }

        public GraphsViewModel RefCPsNEYXGraphVM { get; private set; }

        public GraphsViewModel StaticsXYGraphVM { get; private set; }

        public ObservableCollection<MatchedPointInformation> MatchedPointsInformationList { get; set; }

        public ObservableCollection<string> MatchedControlPointsList { get; set; }
        
        public MatchingType SelectedMatchingType { get; set; }
        
        public NorthingEasting SelectedNE
        {
            get { return m_SelectedNEOption; }
            set
            {
                // Swaps the processor's control point X/Y only on a real change, so each toggle
                // flips the stored coordinates exactly once and repeated sets of the same value
                // leave them alone. The two visibility properties are recomputed because they
                // depend on this value.
                if (m_SelectedNEOption != value)
                {
                    m_Processor?.SwapControlPointXY();

                    m_SelectedNEOption = value;
                    NotifyPropertyChanged(nameof(SelectedNE));
                    NotifyPropertyChanged(nameof(RefCPsNEXYGraphVisibility));
                    NotifyPropertyChanged(nameof(RefCPsNEYXGraphVisibility));
                }
            }
        }

        public bool TableEditEnabled { get; private set; }

        public Visibility RefCPsNEXYGraphVisibility
        {
            get
            {
                // For the two defined values, exactly one of the two reference graphs is visible,
                // chosen by the current orientation.
                return m_SelectedNEOption == NorthingEasting.NorthXEastY ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility RefCPsNEYXGraphVisibility
        {
            get
            {
                return m_SelectedNEOption == NorthingEasting.NorthYEastX ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion

        #region Public Methods
        public void DisplayData()
        {
            // The plots must be built first because they fill the axis range fields that
            // SetGraphXYAxisLabels reads; Dispatcher.Invoke is synchronous, so those fields are
            // set when each call returns.
            CreateReferenceCPsPlots();
            CreateStaticsPlot();
            SetGraphXYAxisLabels();

            // Rebuilds the table and returns the buttons and text to their idle state.
            ResetMatching();
        }
        #endregion

        #region Private Methods
        private void ResetMatching()
        {
            CreateTable();
            // Replaces whatever the host buttons did before with Auto Match and Manual Match.
            m_ButtonSettings.SetButton1(s_AutoMatchButtonText, AutoMatch);
            m_ButtonSettings.SetButton2(s_ManualMatchButtonText, ManualMatch);

            m_SetInformationText.InformationText = s_DefaultInformation;
        }

        #region Graphs
        private void CreateReferenceCPsPlots()
        {
            CreateReferenceCPsNEXYPlot();
            CreateReferenceCPsNEYXPlot();
        }

        private void CreateReferenceCPsNEXYPlot()
        {
            RefCPsNEXYGraphVM = new GraphsViewModel();

            // Runs synchronously on the UI thread, so the range fields are filled before the
            // method returns.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var xyValues = m_Processor.AllReferenceControlPoints.Select(x => x.Y);
                var northCoords = m_Processor.AllReferenceControlPoints.Select(x => x.X);
                var identifiers = m_Processor.ControlPointNames.ToList();
                // Passes the Y values in the first coordinate slot and the X values in the second,
                // the reverse of the NEYX plot below.
                RefCPsNEXYGraphVM.PlotDotsAndCircles(null, null, new System.Collections.Generic.List<System.Collections.Generic.IEnumerable<double>>() { xyValues }, new System.Collections.Generic.List<System.Collections.Generic.IEnumerable<double>>() { northCoords }, new System.Collections.Generic.List<System.Collections.Generic.List<string>>() { identifiers.ToList() }, "Reference Control Points");

                // The scaling helper reads the processor's points directly, so they are swapped to
                // match this plot's order for the range calculation. They are then swapped back,
                // leaving the processor in the orientation SelectedNE expects.
                m_Processor.SwapControlPointXY();
                CommonWPF.A2CSharedMethods.SetPlotAxisScaling(RefCPsNEXYGraphVM, m_Processor.AllReferenceControlPoints.ToList(), s_XAxisLength, s_YAxisLength, s_GraphTicks, out m_RefCPsNEXYXAxisMin, out m_RefCPsNEXYXAxisMax, out m_RefCPsNEXYYAxisMin, out m_RefCPsNEXYYAxisMax);
                m_Processor.SwapControlPointXY();
            }));
        }

        private void CreateReferenceCPsNEYXPlot()
        {
            RefCPsNEYXGraphVM = new GraphsViewModel();

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var xyValues = m_Processor.AllReferenceControlPoints.Select(x => x.Y);
                var northCoords = m_Processor.AllReferenceControlPoints.Select(x => x.X);
                var identifiers = m_Processor.ControlPointNames.ToList();
                RefCPsNEYXGraphVM.PlotDotsAndCircles(null, null, new System.Collections.Generic.List<System.Collections.Generic.IEnumerable<double>>() { northCoords }, new System.Collections.Generic.List<System.Collections.Generic.IEnumerable<double>>() { xyValues }, new System.Collections.Generic.List<System.Collections.Generic.List<string>>() { identifiers.ToList() }, "Reference Control Points");

                // Uses the points unswapped, matching this plot's order of X values then Y values.
                CommonWPF.A2CSharedMethods.SetPlotAxisScaling(RefCPsNEYXGraphVM, m_Processor.AllReferenceControlPoints, s_XAxisLength, s_YAxisLength, s_GraphTicks, out m_RefCPsNEYXXAxisMin, out m_RefCPsNEYXXAxisMax, out m_RefCPsNEYXYAxisMin, out m_RefCPsNEYXYAxisMax);
            }));
        }

        private void CreateStaticsPlot()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                StaticsXYGraphVM = new GraphsViewModel();

                // Labels are 1-based positions, the same numbers CreateTable gives each static's
                // row, so a plot label and a table row refer to the same static.
                var identifiers = Enumerable.Range(1, m_Processor.AllComparisonStatics.Count()).Select(x => x.ToString()).ToList();
                StaticsXYGraphVM.PlotDotsAndCircles(null, null, new System.Collections.Generic.List<System.Collections.Generic.IEnumerable<double>>() { m_Processor.AllComparisonStatics.Select(x => x.XYZ.X) }, new System.Collections.Generic.List<System.Collections.Generic.IEnumerable<double>>() { m_Processor.AllComparisonStatics.Select(x => x.XYZ.Y) }, new System.Collections.Generic.List<System.Collections.Generic.List<string>>() { identifiers }, "Trajectory Static Points");

                SetStaticsPlotAxisScaling();
            }));
        }

        /// <summary>
        /// Called inside CreateStaticsPlot's dispatcher action, after the statics graph is created.
        /// </summary>
        private void SetStaticsPlotAxisScaling()
        {
            CommonWPF.A2CSharedMethods.SetPlotAxisScaling(StaticsXYGraphVM, 
                                                   m_Processor.AllComparisonStatics.Select(x => x.XYZ).ToList(),
                                                   s_XAxisLength,
                                                   s_YAxisLength,
                                                   s_GraphTicks,
                                                   out m_StaticsXAxisMin,
                                                   out m_StaticsXAxisMax,
                                                   out m_StaticsYAxisMin,
                                                   out m_StaticsYAxisMax);
        }

        private void SetGraphXYAxisLabels()
        {
            string xAxisFormatString;
            string yAxisFormatString;

            // One width covers every graph's X axis, and the Y axes get their own width below, so
            // labels line up across graphs.
            GetGraphsAxisFormatString(new System.Collections.Generic.List<double>() { m_RefCPsNEXYXAxisMin, m_RefCPsNEXYXAxisMax, m_RefCPsNEYXXAxisMin, m_RefCPsNEYXXAxisMax, m_StaticsXAxisMin, m_StaticsXAxisMax},
                                      out xAxisFormatString);

            RefCPsNEXYGraphVM.XAxisLabelFormatter = (x => string.Format(xAxisFormatString, x));
            RefCPsNEYXGraphVM.XAxisLabelFormatter = (x => string.Format(xAxisFormatString, x));
            StaticsXYGraphVM.XAxisLabelFormatter = (x => string.Format(xAxisFormatString, x));

            GetGraphsAxisFormatString(new System.Collections.Generic.List<double>() { m_RefCPsNEXYYAxisMin, m_RefCPsNEXYYAxisMax, m_RefCPsNEYXYAxisMin, m_RefCPsNEYXYAxisMax, m_StaticsYAxisMin, m_StaticsYAxisMax },
                          out yAxisFormatString);

            RefCPsNEXYGraphVM.YAxisLabelFormatter = (x => string.Format(yAxisFormatString, x));
            RefCPsNEYXGraphVM.YAxisLabelFormatter = (x => string.Format(yAxisFormatString, x));
            StaticsXYGraphVM.YAxisLabelFormatter = (x => string.Format(yAxisFormatString, x));

            // The graph view models were replaced, so bindings are told to pick up the new
            // instances.
            NotifyPropertyChanged(nameof(RefCPsNEXYGraphVM));
            NotifyPropertyChanged(nameof(RefCPsNEYXGraphVM));
            NotifyPropertyChanged(nameof(StaticsXYGraphVM));
        }
        
        private void GetGraphsAxisFormatString(System.Collections.Generic.List<double> axisMinMaxes, out string formatString)
        {
            // Width is the digit count of the integer part of the largest absolute bound: for
            // 12345.6, log10 is about 4.09, floor gives 4, and plus one gives 5, producing the
            // format "{0,5}", which right-aligns to five characters.
            int maxLabelLength = (int) Math.Floor(Math.Log10(axisMinMaxes.Max(x => Math.Abs(x)))) + 1;
            // Largest magnitudes below 1, such as 0.5 (floor of -0.30 is -1, plus one is 0), give
            // an empty format string.
            if (maxLabelLength < 1)
            {
                formatString = "";
                return;
            }

            formatString = "{0," + maxLabelLength + "}";
        }
        #endregion

        #region Automatic/Manual Matching
        private void CreateTable()
        {
            // The collection initializer adds the no-match entry after the copied names, so it is
            // the last choice in the list.
            MatchedControlPointsList = new ObservableCollection<string>(m_Processor.ControlPointNames)
            {
                MatchedPointInformation.NoMatchCPName
            };

            MatchedPointsInformationList = new ObservableCollection<MatchedPointInformation>();

            var controlPointDictionary = new System.Collections.Generic.Dictionary<string, GeoXYZDataPoint>();
            // Pairs names and points by index, so ControlPointNames and AllReferenceControlPoints
            // must share the same order; a repeated name makes Dictionary.Add throw.
            for (int j = 0; j < m_Processor.ControlPointNames.Count; j++)
            {
                controlPointDictionary.Add(m_Processor.ControlPointNames[j], m_Processor.AllReferenceControlPoints[j]);
            }

            int index = 1;
            foreach (StaticPoint point in m_Processor.AllComparisonStatics)
            {
                // Every row shares the one dictionary and reports name changes to
                // OnControlPointChange; rows start unmatched, so building the table raises no
                // callbacks.
                var matchedPointInfo = new MatchedPointInformation(controlPointDictionary, OnControlPointChange)
                {
                    StaticName = $"{index}",
                    AlignedStaticXYZ = point.XYZ
                };

                MatchedPointsInformationList.Add(matchedPointInfo);
                index++;
            }

            NotifyPropertyChanged(nameof(MatchedPointsInformationList));
        }

        private void OnControlPointChange()
        {
            // Recounts all rows on every change: with the minimum of 3, two matched rows keep the
            // Align button hidden and a third brings it onto button 2.
            var hasSufficientMatchedPoints = (MatchedPointsInformationList.Count(x => x.IsMatched) >= s_MinimumPairsForAdjustment);

            if (hasSufficientMatchedPoints)
            {
                m_SetInformationText.InformationText = s_ManualMatchInformationSufficientPoints;
                m_ButtonSettings.SetButton2(s_AlignManualMatchButtonText, m_AlignManualMatch);
            }
            else
            {
                m_SetInformationText.InformationText = s_ManualMatchInformationInsufficientPoints;
                m_ButtonSettings.ClearButton2();
            }

            // Tells the host whether enough pairs exist.
            m_SetConfigureA2CStatus?.Invoke(hasSufficientMatchedPoints);
        }

        private void AutoMatch()
        {
            // Set without a change notice before the host's auto match starts.
            SelectedMatchingType = MatchingType.Auto;

            m_StartAutoMatch?.Invoke();
        }

        private void ManualMatch()
        {
            // The host is told first; then the table is unlocked for editing and only the Abort
            // button remains.
            m_StartManualMatch?.Invoke();

            // Notified by hand because the property has no notifying setter.
            TableEditEnabled = true;
            NotifyPropertyChanged(nameof(TableEditEnabled));

            m_ButtonSettings.ClearAllButtons();
            m_ButtonSettings.SetButton1(s_AbortManualButtonText, AbortManualMatch);

            m_SetInformationText.InformationText = s_ManualMatchInformationInsufficientPoints;
        }

        private void AbortManualMatch()
        {
            // Rebuilding the table discards all manual picks and restores the idle buttons before
            // the host's abort callback runs.
            ResetMatching();

            TableEditEnabled = false;
            NotifyPropertyChanged(nameof(TableEditEnabled));

            m_AbortManual?.Invoke();

            m_SetInformationText.InformationText = s_DefaultInformation;
        }
        #endregion
        #endregion
    }
}
