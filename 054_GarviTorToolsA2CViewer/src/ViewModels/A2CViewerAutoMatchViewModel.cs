/*
 * Lets the user set point-matching parameters and exclude points, then matches static points to
 * reference control points through the shared processor and reports the outcome. SetData fills
 * both tables from the processor, so it must run before AutoMatch, which reads those tables.
 * AutoMatch passes the parameters to the processor and runs matching on a background task. A
 * continuation then runs alignment and the optional extra search. A final continuation on the
 * captured synchronization context shows result dialogues and restores the UI. CanEdit,
 * SpinnerVisibility and ProgressInfo are switched to their busy state before each run and restored
 * by PostProcessingTidyUp.
 */
using GarviTor.A2CViewer.CommonWPF.DataObjects;
using GarviTor.A2CViewer.CommonWPF.Dialogues;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.PointMatching;
using GarviTor.Tools.AdjustToControl.Common;
using GarviTor.Utilities.FileHandling;
using GarviTor.Utilities.WPF.ViewModels;
using GarviTor.WPF.Dialogues;
using GarviTor.WPF.MVVMComponents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace GarviTor.Tools.A2CViewer.ViewModels
{
    /// <summary>
    /// The main view model for <see cref="Views.A2CViewerAutoMatchView"/>
    /// </summary>
    internal class A2CViewerAutoMatchViewModel : ViewModel
    {
        private const string s_MatchButtonText = "Match";
        /// <summary>
        /// Shared processor: it supplies the table contents, receives the parameters and performs
        /// matching, alignment and best-match searching.
        /// </summary>
        private readonly AdjustToControlProcessor m_Processor;
        private readonly InformationSettings m_SetInformationText;
        private readonly TwoButtonSettings m_ButtonSettings;
        /// <summary>
        /// Used as the title of every result dialogue shown by AutoMatch.
        /// </summary>
        private readonly string m_MessageTitleText;
        /// <summary>
        /// Invoked only after matching and alignment both succeed; may be null, hence the
        /// null-conditional call.
        /// </summary>
        private readonly Action m_OnSuccessfulMatching;

        #region Properties
        /// <summary>
        /// TableGrid binded to static point list information
        /// </summary>
        public ObservableCollection<PointProcessingInformation> StaticPointsList { get; set; }
        /// <summary>
        /// TableGrid binded to object point list information
        /// </summary>
        public ObservableCollection<PointProcessingInformation> ControlPointsList { get; set; }
        /// <summary>
        /// Stored as uint but exposed as double for binding; the setter casts, which drops any
        /// fraction (3.7 becomes 3).
        /// </summary>
        uint m_MinimumControlPoints = 
            PointMatching.DefaultMinimumControlPoints;
        /// <summary>
        /// The search parameter value for the minimum number of control points
        /// </summary>
        public double MinimumControlPoints
        {
            get { return m_MinimumControlPoints; }
            set
            {
                m_MinimumControlPoints = (uint)value;
                NotifyPropertyChanged(nameof(MinimumControlPoints));
            }
        }

        private bool m_UseThreshold = false;
        /// <summary>
        /// Should a <see cref="MatchThreshold"/> be used
        /// </summary>
        public bool UseThreshold
        {
            get { return m_UseThreshold; }
            set
            {
                m_UseThreshold = value;
                NotifyPropertyChanged(nameof(UseThreshold));
                // CanSelectThreshold is derived from this flag, so its binding must be told to
                // refresh too.
                NotifyPropertyChanged(nameof(CanSelectThreshold));
            }
        }
        /// <summary>
        /// Default fraction of 0.5, sent to the processor only while UseThreshold is true;
        /// otherwise null is sent.
        /// </summary>
        private double m_MatchThreshold 
            = 0.5;
        /// <summary>
        /// The fraction match threshold, if <see cref="UseThreshold"/> is set
        /// </summary>
        public double MatchThreshold
        {
            get { return m_MatchThreshold; }
            set
            {
                m_MatchThreshold = value;
                NotifyPropertyChanged(nameof(MatchThreshold));
            }
        }

        private bool m_DoPostAlignmentSearch = false;
        /// <summary>
        /// Should any post-alignment searching be executed
        /// </summary>
        public bool DoPostAlignmentSearch
        {
            get { return m_DoPostAlignmentSearch; }
            set
            {
                m_DoPostAlignmentSearch = value;
                NotifyPropertyChanged(nameof(DoPostAlignmentSearch));
            }
        }

        /// <summary>
        /// Default of 4, used only when DoPostAlignmentSearch is set. It is passed as a matching
        /// parameter and is also the count that decides whether the extra search runs.
        /// </summary>
        uint m_ExpectedControlPoints
            = 4u; 
        /// <summary>
        /// The search parameter value for the expected number of control points for
        /// further searching
        /// </summary>
        public double ExpectedControlPoints
        {
            get { return m_ExpectedControlPoints; }
            set
            {
                m_ExpectedControlPoints = (uint)value;
                NotifyPropertyChanged(nameof(ExpectedControlPoints));
            }
        }

        private bool m_CanEdit = true;
        /// <summary>
        /// Is editing possible
        /// </summary>
        public bool CanEdit
        {
            get { return m_CanEdit; }
            set
            {
                m_CanEdit = value;
                NotifyPropertyChanged(nameof(CanEdit));
                // Turning editing off also hides the threshold input, because CanSelectThreshold
                // requires both CanEdit and UseThreshold.
                NotifyPropertyChanged(nameof(CanSelectThreshold));
            }
        }
        /// <summary>
        /// <see cref="MatchThreshold"/> visibility
        /// </summary>
        public bool CanSelectThreshold => m_CanEdit && m_UseThreshold;
        private Visibility m_SpinnerVisibility = Visibility.Hidden;
        /// <summary>
        /// Gets or sets the processing spinner visibility
        /// </summary>
        public Visibility SpinnerVisibility
        {
            get { return m_SpinnerVisibility; }
            set
            {
                m_SpinnerVisibility = value;
                NotifyPropertyChanged(nameof(SpinnerVisibility));
            }
        }

        string m_ProgressInfo = "";
        /// <summary>
        /// Gets the progress information
        /// </summary>
        public string ProgressInfo
        {
            get { return m_ProgressInfo; }
            set
            {
                m_ProgressInfo = value;
                NotifyPropertyChanged(nameof(ProgressInfo));
            }
        }

        /// <summary>
        /// Every matching result message in this class is shown through this dialogue service.
        /// </summary>
        private DialogueServices m_DialogueService = A2CViewerDialogueServices.A2CViewerDialogues;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public A2CViewerAutoMatchViewModel(AdjustToControlProcessor processor, InformationSettings informationSettings, TwoButtonSettings buttonSettings, string messageTitleText, Action onSuccessfulMatching)
        {
            m_Processor = processor;
            m_SetInformationText = informationSettings;
            m_SetInformationText.InformationText = "Select parameters as required and then click on the Match button to automatically match static and reference points.";
            m_ButtonSettings = buttonSettings;
            m_MessageTitleText = messageTitleText;
            m_OnSuccessfulMatching = onSuccessfulMatching;

            // Button 1 of the shared button bar becomes the Match button and runs AutoMatch.
            m_ButtonSettings.SetButton1(s_MatchButtonText, AutoMatch);
        }

        /// <summary>
        /// Sets static and reference points onto GUI controls
        /// </summary>
        public void SetData()
        {
            // Each call replaces both tables, which clears any Ignore flags the user had set.
            CreateStaticsTable();
            CreateControlPointsTable();
        }

        /// <summary>
        /// Sets comparison static data points
        /// </summary>
        void CreateStaticsTable()
        {
            // A new collection is assigned rather than cleared, so the whole property is notified.
            // Statics have no names here and are labelled "1", "2", … by position.
            StaticPointsList = new ObservableCollection<PointProcessingInformation>();
            int counter = 1;
            foreach (StaticPoint staticPoint in m_Processor.AllComparisonStatics)
            {
                StaticPointsList.Add(new PointProcessingInformation(counter.ToString(), staticPoint.XYZ));
                counter++;
            }
            NotifyPropertyChanged(nameof(StaticPointsList));
        }

        void CreateControlPointsTable()
        {
            ControlPointsList = new ObservableCollection<PointProcessingInformation>();
            // Relies on ControlPointNames being index-aligned with AllReferenceControlPoints and
            // at least as long.
            for (int i = 0; i < m_Processor.AllReferenceControlPoints.Count; i++)
            {
                ControlPointsList.Add(new PointProcessingInformation(m_Processor.ControlPointNames[i], m_Processor.AllReferenceControlPoints[i]));
            }
            NotifyPropertyChanged(nameof(ControlPointsList));
        }

        /// <summary>
        /// Matches points
        /// </summary>
        void AutoMatch()
        {
            
            // A null threshold or null expected count tells the processor that option is off. The
            // minimum count is always passed.
            m_Processor.SetMatchingParameters(UseThreshold?MatchThreshold:null, 
                DoPostAlignmentSearch?m_ExpectedControlPoints:null, m_MinimumControlPoints);

            // Editing is locked and the spinner shown before work starts. Only
            // PostProcessingTidyUp reverses this.
            CanEdit = false;
            SpinnerVisibility = Visibility.Visible;
            ProgressInfo = "Auto-matching...";
            bool matchingOk = false;
            bool alignmentOk = false;
            bool iCPFailed = false;
            string errorMessage = "";
            // Only rows not marked Ignore are collected. The parallel index lists keep each kept
            // point's row in the full table; for example, with row 1 of three ignored, the points
            // come from rows 0 and 2 and the indices are [0, 2].
            List<GeoXYZDataPoint> referencePointsToMatch = new List<GeoXYZDataPoint>();
            List<int> referencePointIndicesBeforeMatch = new List<int>();
            for (int i = 0; i < ControlPointsList.Count; i++)
            {
                if (!ControlPointsList[i].Ignore)
                {
                    referencePointsToMatch.Add(ControlPointsList[i].XYZ);
                    referencePointIndicesBeforeMatch.Add(i);
                }
            }
            List<GeoXYZDataPoint> staticPointsToMatch = new List<GeoXYZDataPoint>();
            List<int> staticPointIndicesBeforeMatch = new List<int>();
            for (int i = 0; i < StaticPointsList.Count; i++)
            {
                if (!StaticPointsList[i].Ignore)
                {
                    staticPointsToMatch.Add(StaticPointsList[i].XYZ);
                    staticPointIndicesBeforeMatch.Add(i);
                }
            }

            // Matching runs on a background task. These locals are captured and written by the
            // task, then read by the later continuations.
            Task.Factory.StartNew(() =>
            {
                matchingOk = m_Processor.MatchPoints(referencePointsToMatch, staticPointsToMatch,
                referencePointIndicesBeforeMatch, staticPointIndicesBeforeMatch, out errorMessage);
            })
            .ContinueWith(t =>
            {
                if (matchingOk)
                {
                    // Alignment is attempted only after a successful match. iCPFailed reports that
                    // the fine stage failed while coarse alignment still counts as success.
                    alignmentOk = m_Processor.AlignControlPointsAllowingCoarseOnly(out iCPFailed,
                        out errorMessage);
                    // The extra search runs only when it is enabled and fewer pairs were matched
                    // than expected; for example, 3 matched against an expected 4 runs
                    // GetBestMatches. Its errorMessage output is not checked afterwards.
                    if (DoPostAlignmentSearch &&
                        m_Processor.MatchedReferenceControlPoints.Count() < m_ExpectedControlPoints)
                        m_Processor.GetBestMatches(out errorMessage);
                }
            })
            .ContinueWith(t =>
            {
                // This continuation runs on the synchronization context captured when AutoMatch
                // ran, so dialogues and bound properties are updated from there. Failures are
                // checked in order: matching, then alignment.
                if (!matchingOk)
                {
                    m_DialogueService.ShowInformationDialogue($"Point matching failure: {errorMessage}{Environment.NewLine}" +
                        "Try editing processing parameters, static/reference point selection or manually match.",
                        m_MessageTitleText,
                        DialogueServices.MessageType.Warning);
                    PostProcessingTidyUp();
                    return;
                }
                if (!alignmentOk)
                {
                    m_DialogueService.ShowInformationDialogue($"Matching okay but error occured attempting to align points.{Environment.NewLine}" +
                        $"Cannot auto-match this data set.",
                        m_MessageTitleText,
                        DialogueServices.MessageType.Warning);
                    PostProcessingTidyUp();
                    return;
                }

                // Reached only when both matching and alignment succeeded.
                ProgressInfo = "Preparing results...";
                // A fine-alignment failure is still treated as success, so it is reported as
                // information rather than a warning.
                if (iCPFailed)
                {
                    m_DialogueService.ShowInformationDialogue($"Matching okay but fine alignment failed.{Environment.NewLine}" +
                        $"Distance values of matched points may be less accurate.",
                        m_MessageTitleText,
                        DialogueServices.MessageType.Information);
                }
                else
                {
                    m_DialogueService.ShowInformationDialogue("Matching and alignment successful.", m_MessageTitleText,
                    DialogueServices.MessageType.Information);
                }
                
                // The success callback runs before the UI is unlocked.
                m_OnSuccessfulMatching?.Invoke();
                PostProcessingTidyUp();
            }, TaskScheduler.FromCurrentSynchronizationContext())
            .ContinueWith(t =>
            {
                // Tidies up only if the UI continuation itself threw; the normal paths have
                // already called PostProcessingTidyUp.
                if (t.Exception != null)
                    PostProcessingTidyUp();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Undoes the busy state set at the start of AutoMatch: editing is re-enabled, the progress
        /// text cleared and the spinner hidden.
        /// </summary>
        void PostProcessingTidyUp()
        {
            CanEdit = true;
            ProgressInfo = "";
            SpinnerVisibility = Visibility.Hidden;
        }
    }
}
