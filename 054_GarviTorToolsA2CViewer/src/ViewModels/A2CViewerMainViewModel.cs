/*
 * Drives a tabbed WPF workflow for adjusting scan data to control: import, scanner setup, statics,
 * auto match, results and A2C configuration. Each child view model gets the shared processor, its
 * own tab's information and button settings, and callbacks into this class. Those callbacks reveal
 * later tabs, collapse tabs whose data is out of date and change the selected tab, which swaps the
 * information panel and the tab button panel to that tab's settings. A global button panel holds
 * Abort and a first button. That button appears once enough pairs exist and a valid survey file is
 * chosen, and either writes the survey file or writes it plus an output report before shutting
 * down. Closing asks for confirmation and, when a launcher file was loaded, writes an abort
 * report.
 */
using GarviTor.Hardware.Mounts;
using GarviTor.Spatial;
using GarviTor.Tools.A2CViewer.DataObjects;
using GarviTor.Tools.AdjustToControl.Common;
using GarviTor.Tools.AdjustToControl.Common.FileHandling;
using GarviTor.Types;
using GarviTor.Utilities.WPF.ViewModels;
using GarviTor.WPF.MVVMComponents;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using GarviTor.Licensing.Utilities;
using GarviTor.A2CViewer.CommonWPF.Dialogues;

namespace GarviTor.Tools.A2CViewer.ViewModels
{
    internal class A2CViewerMainViewModel : ViewModel
    {
        /// <summary>
        /// Shared by every instance for the window title and every dialogue title.
        /// </summary>
        private static readonly A2CViewerAppInfo s_AppInfo = new A2CViewerAppInfo();

        #region Child View Models

        public A2CViewerImportViewModel ImportVM { get; private set; }
        public A2CViewerScannerViewModel ScannerVM { get; private set; }
        public A2CViewerStaticsViewModel StaticsVM { get; private set; }
        public A2CViewerAutoMatchViewModel AutoMatchVM { get; private set; }
        public A2CViewerResultsViewModel ResultsVM { get; private set; }
        public A2CViewerA2CConfigViewModel A2CConfigVM { get; private set; }
        public InformationPanelViewModel InformationPanelVM { get; private set; }
        public TwoButtonPanelViewModel GlobalButtonPanelVM { get; private set; }
        public TwoButtonPanelViewModel TabButtonPanelVM { get; private set; }

        #endregion
        /// <summary>
        /// The int SelectedTabIndex is cast to this enum to look up per-tab settings, so any index
        /// the view can select needs a value here, or the dictionary lookups throw
        /// KeyNotFoundException.
        /// </summary>
        private enum TabIndex
        {
            Import = 0, Scanner = 1, Statics = 2, AutoMatch = 3, Results = 4, A2CConfig = 5
        }

        /// <summary>
        /// Holds one entry per TabIndex value, built in the constructor and handed to the matching
        /// child view model; each entry's change callback reloads the panel with the active tab's
        /// entry.
        /// </summary>
        private Dictionary<TabIndex, TwoButtonSettings> m_TabButtonSettings;
        private Dictionary<TabIndex, InformationSettings> m_TabInformationTexts;

        /// <summary>
        /// Starts at 0, which is the Import tab.
        /// </summary>
        private int m_ActiveTab;
        /// <summary>
        /// Built with a null change callback, so the methods that change it reassign
        /// GlobalButtonPanelVM.ActiveButtonSettings themselves where the panel must refresh.
        /// </summary>
        private TwoButtonSettings m_MainButtonSettings;

        /// <summary>
        /// Null when no launcher file was given or it failed validation; this decides the first
        /// button's label and whether report files are written.
        /// </summary>
        private A2CLauncherFile m_LaunchDetails;

        /// <summary>
        /// The same instance is passed to the import, statics, auto match and results view models,
        /// so they all work on one data set.
        /// </summary>
        private AdjustToControlProcessor m_Processor;

        /// <summary>
        /// Null until offsets are first applied; compared with the current selection so offsets are
        /// applied again only when the mount changes.
        /// </summary>
        private MountDetails m_AppliedMountDetails;

        /// <summary>
        /// Together with m_HaveSufficientPairs this gates the first global button in
        /// CheckForRunA2CStatus.
        /// </summary>
        private bool m_HaveValidSurveyFile;
        private bool m_HaveSufficientPairs;

        /// <summary>
        /// Empty after a successful survey file write; any other value is the error text from the
        /// processor.
        /// </summary>
        private string m_SurveyFileWriteErrorMessage;

        #region Main View Model presentation

        /// <summary>
        /// A new command is created on each read; it lets a window close be cancelled through
        /// WindowClosing.
        /// </summary>
        public Command<CancelEventArgs> WindowClosingCommand
        {
            get
            {
                return new Command<CancelEventArgs>(WindowClosing);
            }
        }

        public string ApplicationTitle => s_AppInfo.ApplicationScreenTitle;

        /// <summary>
        /// Read from the ProductVersion of the executing assembly's file and prefixed with "V".
        /// </summary>
        public string VersionNumber =>
            "V" + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;

        /*
         * Tab control visibility
         */
        private Visibility m_ScannerTabVisibility = Visibility.Hidden;
        public Visibility ScannerTabVisibility
        {
            get => m_ScannerTabVisibility;
            set
            {
                m_ScannerTabVisibility = value;
                NotifyPropertyChanged("ScannerTabVisibility");
            }
        }
        private Visibility m_StaticsTabVisibility = Visibility.Hidden;
        public Visibility StaticsTabVisibility
        {
            get => m_StaticsTabVisibility;
            set
            {
                m_StaticsTabVisibility = value;
                NotifyPropertyChanged("StaticsTabVisibility");
            }
        }

        private Visibility m_AutoMatchTabVisibility = Visibility.Hidden;
        public Visibility AutoMatchTabVisibility
        {
            get => m_AutoMatchTabVisibility;
            set
            {
                m_AutoMatchTabVisibility = value;
                NotifyPropertyChanged("AutoMatchTabVisibility");
            }
        }

        private Visibility m_ResultsTabVisibility = Visibility.Hidden;
        public Visibility ResultsTabVisibility
        {
            get => m_ResultsTabVisibility;
            set
            {
                m_ResultsTabVisibility = value;
                NotifyPropertyChanged("ResultsTabVisibility");
            }
        }

        private Visibility m_A2CConfigTabVisibility = Visibility.Hidden;
        public Visibility A2CConfigTabVisibility
        {
            get => m_A2CConfigTabVisibility;
            set
            {
                m_A2CConfigTabVisibility = value;
                NotifyPropertyChanged("A2CConfigTabVisibility");
            }
        }
        
        /// <summary> The tab to be used after the A2C call has been aborted</summary>
        private int m_TabIndexBeforeConifguringA2C = 2;

        /// <summary>
        /// Called when any tab's information settings change, but it always loads the active tab's
        /// entry, so a change on a hidden tab only shows once that tab is selected.
        /// </summary>
        private void InformationSettingsChanged()
        {
            InformationPanelVM.ActiveInformationSettings = m_TabInformationTexts[(TabIndex)m_ActiveTab];
        }

        private void TabButtonSettingsChanged()
        {
            TabButtonPanelVM.ActiveButtonSettings = m_TabButtonSettings[(TabIndex)m_ActiveTab];
        }

        /// <summary>
        /// Only a real change updates the two panels and raises the notification, so setting the
        /// current index again does nothing.
        /// </summary>
        public int SelectedTabIndex
        {
            get => m_ActiveTab;
            set
            {
                if (value != m_ActiveTab)
                {
                    m_ActiveTab = value;
                    InformationSettingsChanged();
                    TabButtonSettingsChanged();
                    NotifyPropertyChanged("SelectedTabIndex");
                }
            }
        }
        
        /// <summary>
        /// A new import makes all later work stale, so every tab after Import is collapsed until
        /// the import succeeds.
        /// </summary>
        private void OnImportStart()
        {
            ScannerTabVisibility = Visibility.Collapsed;
            StaticsTabVisibility = Visibility.Collapsed;
            AutoMatchTabVisibility = Visibility.Collapsed;
            ResultsTabVisibility = Visibility.Collapsed;
            A2CConfigTabVisibility = Visibility.Collapsed;
        }

        private void OnSuccessfulImport()
        {
            ScannerTabVisibility = Visibility.Visible;

            SelectedTabIndex = (int)TabIndex.Scanner;
        }

        private void OnScannerTypeChange(ScannerType scannerType)
        {
            ScannerVM.ScannerType = scannerType;
        }

        /// <summary>
        /// If the chosen mount matches the one already applied, offsets are not applied again and
        /// the later tabs keep their state; on a failed apply the user stays on the scanner tab
        /// with an error.
        /// </summary>
        private void OnScannerConfigured()
        {
            if (m_AppliedMountDetails == null || !m_AppliedMountDetails.DoesTheSameAs(ScannerVM.SelectedMountDetails))
            {
                if (!m_Processor.ApplyScannerOffsets(ScannerVM.SelectedMountDetails, out var errorMessage))
                {
                    A2CViewerDialogueServices.A2CViewerDialogues.ShowInformationDialogue(
                        "Error attempting to apply scanner offsets: " + errorMessage,
                        s_AppInfo.DialogueTitle, GarviTor.WPF.Dialogues.DialogueServices.MessageType.Error);
                    return;
                }

                m_AppliedMountDetails = new MountDetails(ScannerVM.SelectedMountDetails);

                // New offsets change the data, so auto match, results and configuration results
                // built on the old offsets are hidden.
                AutoMatchTabVisibility = Visibility.Collapsed;
                ResultsTabVisibility = Visibility.Collapsed;
                A2CConfigTabVisibility = Visibility.Collapsed;
            }

            // Reached both after a fresh apply and when the mount was unchanged, so the statics
            // are shown again either way.
            StaticsTabVisibility = Visibility.Visible;
            StaticsVM.DisplayData();
            SelectedTabIndex = (int)TabIndex.Statics;
        }

        /// <summary>
        /// The tab is made visible and selected before SetData fills it.
        /// </summary>
        private void GotoAutoMatch()
        {
            A2CConfigTabVisibility = Visibility.Collapsed;
            AutoMatchTabVisibility = Visibility.Visible;
            SelectedTabIndex = (int)TabIndex.AutoMatch;
            AutoMatchVM.SetData();
        }

        /// <summary>
        /// Starting a manual match hides every tab that depends on a finished match.
        /// </summary>
        private void OnStartManualMatch()
        {
            AutoMatchTabVisibility = Visibility.Collapsed;
            ResultsTabVisibility = Visibility.Collapsed;
            A2CConfigTabVisibility = Visibility.Collapsed;
        }
        private void OnAbortManualMatch()
        {
            A2CConfigTabVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Clears the global first button so a run offered for earlier results is withdrawn until
        /// the pair check enables it again.
        /// </summary>
        private void OnSuccessfulMatching()
        {
            m_MainButtonSettings.ClearButton1();

            ResultsTabVisibility = Visibility.Visible;
            SelectedTabIndex = (int)TabIndex.Results;

            ResultsVM.ShowCurrentResults();
        }

        /// <summary>
        /// Like OnSuccessfulMatching, but the results are aligned from the statics tab's manually
        /// matched control points and their match information.
        /// </summary>
        private void OnAlignManualMatch()
        {
            m_MainButtonSettings.ClearButton1();

            ResultsTabVisibility = Visibility.Visible;
            SelectedTabIndex = (int)TabIndex.Results;

            ResultsVM.AlignManualMatch(StaticsVM.MatchedControlPointsList, StaticsVM.MatchedPointsInformationList);
        }

        /// <summary>
        /// Called by the statics and results view models to report whether enough matched pairs
        /// exist.
        /// </summary>
        private void SetConfigureA2CStatus(bool enable)
        {
            m_HaveSufficientPairs = enable;
            CheckForRunA2CStatus();
        }

        /// <summary>
        /// Remembers the current tab so OnAbortConfigureA2C can return to it, and clears the first
        /// button until a valid survey file is reported.
        /// </summary>
        private void ConfigureA2C()
        {
            m_TabIndexBeforeConifguringA2C = m_ActiveTab;

            m_MainButtonSettings.ClearButton1();

            A2CConfigVM.SetData(ImportVM.ControlPointsFile);

            A2CConfigTabVisibility = Visibility.Visible;
            SelectedTabIndex = (int)TabIndex.A2CConfig;
            GlobalButtonPanelVM.ActiveButtonSettings = m_MainButtonSettings;
        }

        private void OnAbortConfigureA2C()
        {
            A2CConfigTabVisibility = Visibility.Collapsed;
            SelectedTabIndex = m_TabIndexBeforeConifguringA2C;
        }

        private void OnValidSurveyFile()
        {
            m_HaveValidSurveyFile = true;
            CheckForRunA2CStatus();
        }

        /// <summary>
        /// Example: with sufficient pairs, a valid survey file and launcher details, the button
        /// reads "Accept Configuration" and runs RunA2C; without launcher details it reads "Write
        /// Survey File"; if either flag is false the button is removed.
        /// </summary>
        private void CheckForRunA2CStatus()
        {
            if (m_HaveSufficientPairs && m_HaveValidSurveyFile)
            {
                if (m_LaunchDetails != null)
                {
                    m_MainButtonSettings.SetButton1("Accept Configuration",
                        RunA2C);
                } else
                {
                    m_MainButtonSettings.SetButton1("Write Survey File",
                        WriteSurveyFileWithoutRunning);
                }
            } else
            {
                m_MainButtonSettings.ClearButton1();
            }
            GlobalButtonPanelVM.ActiveButtonSettings = m_MainButtonSettings;
        }

        /// <summary>
        /// The exit prompt only appears when the write left no error message; after a failed write
        /// the error dialogue from WriteSurveyFile has already been shown.
        /// </summary>
        private void WriteSurveyFileWithoutRunning()
        {
            WriteSurveyFile();
            if (string.IsNullOrEmpty(m_SurveyFileWriteErrorMessage))
            {
                if (A2CViewerDialogueServices.A2CViewerDialogues.ShowYesNoDialogue("Survey file written - exit application?",
                    s_AppInfo.DialogueTitle, "Yes", "No")) {
                    CloseWindow();
                }
            }
        }

        /// <summary>
        /// Resets the error text first so a message from an earlier attempt cannot make this
        /// attempt look failed.
        /// </summary>
        private void WriteSurveyFile()
        {
            m_SurveyFileWriteErrorMessage = "";
            if (StaticsVM.SelectedMatchingType == MatchingType.Auto)
            {
                WriteSurveyFileForAuto();
            } else
            {
                WriteSurveyFileForManual();
            }
            if (!string.IsNullOrEmpty(m_SurveyFileWriteErrorMessage))
            {
                A2CViewerDialogueServices.A2CViewerDialogues.ShowInformationDialogue(
                    "Error attempting to write survey file: " + m_SurveyFileWriteErrorMessage,
                    s_AppInfo.DialogueTitle, GarviTor.WPF.Dialogues.DialogueServices.MessageType.Error);
            }
        }

        /// <summary>
        /// The report is written only after a good survey file write; once reached, the application
        /// shuts down even if the report write shows an error.
        /// </summary>
        private void RunA2C()
        {
            WriteSurveyFile();
            if (string.IsNullOrEmpty(m_SurveyFileWriteErrorMessage))
            {
                WriteOutputReportFile();
                CloseWindow();
            }
        }

        private void WriteSurveyFileForAuto()
        {
            m_Processor.WriteSurveyFile(
                A2CConfigVM.SurveyFile, ScannerVM.SelectedMountDetails, out m_SurveyFileWriteErrorMessage);
        }

        /// <summary>
        /// Builds three parallel lists from the matched entries only, so index i in names,
        /// controlPoints and times refers to the same pair.
        /// </summary>
        private void WriteSurveyFileForManual()
        {
            var names = new List<string>();
            var controlPoints = new List<GeoXYZDataPoint>();
            var times = new List<double>();
            for (int i = 0; i < StaticsVM.MatchedPointsInformationList.Count; i++)
            {
                var matchedPointInfo = StaticsVM.MatchedPointsInformationList[i];
                if (matchedPointInfo.IsMatched)
                {
                    names.Add(matchedPointInfo.ControlPointName);

                    // Each matched name must appear in the processor's ControlPointNames; a
                    // missing name gives -1 and the indexer throws.
                    int index = m_Processor.ControlPointNames.IndexOf(matchedPointInfo.ControlPointName);
                    controlPoints.Add(m_Processor.AllReferenceControlPoints[index]);

                    // StaticName is read as a 1-based number, so "3" selects the static at index
                    // 2; a non-numeric name makes int.Parse throw.
                    int timeIndex = int.Parse(matchedPointInfo.StaticName) - 1;
                    times.Add(m_Processor.AllComparisonStatics[timeIndex].Time);
                }
            }

            m_Processor.WriteSurveyFile(
                A2CConfigVM.SurveyFile, names, controlPoints, times, ScannerVM.SelectedMountDetails, out m_SurveyFileWriteErrorMessage);
        }

        /// <summary>
        /// Skipped entirely when there are no launcher details; a failed write is reported but does
        /// not stop the caller.
        /// </summary>
        private void WriteOutputReportFile()
        {
            if (m_LaunchDetails != null && !A2CConfigOutputFile.WriteToFile(
                m_LaunchDetails.OutputFilePath, m_LaunchDetails.Name, true, A2CConfigVM.SurveyFile,
                A2CConfigVM.A2CMethod, ScannerVM.ScannerType,
                m_Processor.ControlPointCaptureType, out var errorMessage)) {
                A2CViewerDialogueServices.A2CViewerDialogues.ShowInformationDialogue(
                    "Error attempting to write output report file: " + errorMessage,
                    s_AppInfo.DialogueTitle,
                    GarviTor.WPF.Dialogues.DialogueServices.MessageType.Error);
            }
        }

        /// <summary>
        /// Writes the abort form of the report to the launcher's output path, only when launcher
        /// details exist.
        /// </summary>
        private void WriteOutputReportFileOnAbort()
        {
            if (m_LaunchDetails != null && !A2CConfigOutputFile.WriteOnAbort(
                m_LaunchDetails.OutputFilePath, out var errorMessage))
            {
                A2CViewerDialogueServices.A2CViewerDialogues.ShowInformationDialogue(
                    "Error attempting to write output report file: " + errorMessage,
                    s_AppInfo.DialogueTitle,
                    GarviTor.WPF.Dialogues.DialogueServices.MessageType.Error);
            }
        }

        /// <summary>
        /// Bound to the Abort button; the application ends only if the user confirms.
        /// </summary>
        private void CloseWindowWithRequest()
        {
            if (VerifyCloseRequest()) {
                CloseWindow();
            }
        }
        /// <summary>
        /// Shuts down the whole WPF application rather than only this window.
        /// </summary>
        private void CloseWindow()
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// A "No" answer cancels the close; a "Yes" answer has already written the abort report
        /// inside VerifyCloseRequest.
        /// </summary>
        private void WindowClosing(CancelEventArgs e)
        {
            if (!VerifyCloseRequest()) {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Writing the abort report is a side effect of confirming, so every confirmed abort path
        /// writes it once through this method.
        /// </summary>
        private bool VerifyCloseRequest()
        {
            if (A2CViewerDialogueServices.A2CViewerDialogues.ShowYesNoDialogue(
                "Are you sure you want to abort Adjust to Control?",
                s_AppInfo.DialogueTitle, "Yes", "No")) {
                WriteOutputReportFileOnAbort();
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Order matters: the licence check runs first, the per-tab settings and launcher details
        /// must exist before the child view models that take them, and Abort is added last.
        /// </summary>
        public A2CViewerMainViewModel(string launcherFile)
        {
            var handler = new WibuFeatureLicenceHandler(new AdjustToControlToolInfo(), "");
            if (!handler.IsLicenceValid(out _, out _))
            {
                A2CViewerDialogueServices.A2CViewerDialogues.ShowInformationDialogue("No valid licence found - application will close.",
                    s_AppInfo.DialogueTitle,
                    GarviTor.WPF.Dialogues.DialogueServices.MessageType.Error);

                // Returning here leaves every child view model and panel unset, since nothing
                // after the check runs.
                Application.Current.Shutdown();
                return;
            }

            // Creates one information entry and one button entry for every TabIndex value, so the
            // lookups in the change callbacks always find a key for a defined tab.
            TabIndex[] tabIndices = (TabIndex[])System.Enum.GetValues(typeof(TabIndex));
            m_TabInformationTexts =
                        tabIndices.ToDictionary(x => x, x => new InformationSettings(InformationSettingsChanged));
            m_TabButtonSettings =
                        tabIndices.ToDictionary(x => x, x => new TwoButtonSettings(TabButtonSettingsChanged));

            InformationPanelVM = new InformationPanelViewModel();

            m_MainButtonSettings = new TwoButtonSettings(null);
 
   
            TabButtonPanelVM = new TwoButtonPanelViewModel();

            m_LaunchDetails = null;
            // A null or empty path skips validation and leaves the launcher details null; an
            // invalid file shows its error and the application carries on without launcher
            // details.
            if (!string.IsNullOrEmpty(launcherFile) && 
                !A2CLauncherFile.IsAValidFile(launcherFile, out m_LaunchDetails, out var errorMessage))
            {
                A2CViewerDialogueServices.A2CViewerDialogues.ShowInformationDialogue(
                    $"The input file is invalid.{System.Environment.NewLine}({errorMessage})",
                    s_AppInfo.DialogueTitle,
                    GarviTor.WPF.Dialogues.DialogueServices.MessageType.Error);

                // Reset because the validation call may have set the out value before rejecting
                // the file.
                m_LaunchDetails = null;
            }

            m_Processor = new AdjustToControlProcessor();

            ImportVM = new A2CViewerImportViewModel(
                m_Processor, m_LaunchDetails,
                m_TabInformationTexts[TabIndex.Import], m_TabButtonSettings[TabIndex.Import],
                s_AppInfo.DialogueTitle,
                OnImportStart, OnSuccessfulImport, OnScannerTypeChange);

            ScannerVM = new A2CViewerScannerViewModel(
                m_LaunchDetails,
                m_TabInformationTexts[TabIndex.Scanner], m_TabButtonSettings[TabIndex.Scanner],
                OnScannerConfigured);

            StaticsVM = new A2CViewerStaticsViewModel(
                m_Processor,
                m_TabInformationTexts[TabIndex.Statics], m_TabButtonSettings[TabIndex.Statics],
                SetConfigureA2CStatus, GotoAutoMatch, OnStartManualMatch, OnAlignManualMatch, OnAbortManualMatch);

            AutoMatchVM = new A2CViewerAutoMatchViewModel(
                m_Processor,
                m_TabInformationTexts[TabIndex.AutoMatch], m_TabButtonSettings[TabIndex.AutoMatch],
                s_AppInfo.DialogueTitle, OnSuccessfulMatching);

            ResultsVM = new A2CViewerResultsViewModel(
                m_Processor,
                m_TabInformationTexts[TabIndex.Results], m_TabButtonSettings[TabIndex.Results],
                s_AppInfo.DialogueTitle, SetConfigureA2CStatus, ConfigureA2C);

            A2CConfigVM = new A2CViewerA2CConfigViewModel(m_LaunchDetails,
                m_TabInformationTexts[TabIndex.A2CConfig], m_TabButtonSettings[TabIndex.A2CConfig],
                OnValidSurveyFile, OnAbortConfigureA2C);
            
            // Abort is the second button from the start; the first button stays empty until
            // CheckForRunA2CStatus sets it.
            m_MainButtonSettings.SetButton2("Abort", CloseWindowWithRequest);
            GlobalButtonPanelVM = new TwoButtonPanelViewModel
            {
                ActiveButtonSettings = m_MainButtonSettings
            };
        }
    }
}
