/*
 * Collects the control-point, trajectory and optional .garvitor file paths for an import step,
 * taking them either from a launch file or from drag and drop. It holds the static-detection
 * parameters and runs the processor's read on a background task. When the read succeeds, it plots
 * trajectory velocity with the detected statics marked. The file-path setters re-check whether
 * both required files exist and arm or clear the first button. A successful read arms the second
 * button and sets m_HaveProcessedAlready, which then blocks further drops and makes any later read
 * ask for confirmation. The processor must be given its files and velocity settings before
 * ReadCPsAndGetStatics runs, and the plot reads its results only after that call succeeds.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Threading.Tasks;
using GarviTor.Types;
using GarviTor.Revo.DataProcessing;
using GarviTor.DataFiles.Files;
using GarviTor.WPF.MVVMComponents;
using GarviTor.General.FileHandling;
using GarviTor.Utilities.WPF.ViewModels;
using GarviTor.Tools.AdjustToControl.Common;
using GarviTor.Tools.AdjustToControl.Common.FileHandling;
using GarviTor.WPF.DragDrop;
using GarviTor.WPF.Dialogues;
using GarviTor.WPF.LiveCharts.ViewModels;
using GarviTor.A2CViewer.CommonWPF.Dialogues;

namespace GarviTor.Tools.A2CViewer.ViewModels
{
    /// <summary>
    /// Acts as a drop target through OnFileDrop. It drives the owner's shared information text and
    /// two buttons, and never owns the processing itself.
    /// </summary>
    internal class A2CViewerImportViewModel : ViewModel, IFileDragDropTarget
    {
        #region Strings

        private static readonly string s_ImportButtonText = "Read Data";
        private static readonly string s_ConfigureScannerButtonText = "Configure Scanner";
        /// <summary>
        /// Set only by the constructor, when no launch file is supplied.
        /// </summary>
        private static readonly string s_InformationTextBeforeFilesDropped = 
            $"Drag and drop control point and trajectory files to begin.";
        /// <summary>
        /// Shown once both required files exist on disk, and also set unconditionally after a
        /// launch file has been applied.
        /// </summary>
        private static readonly string s_InformationTextBeforeFirstImport =
            $"Select parameters as required and then click on the {s_ImportButtonText} button " +
            $"to read the data files and find the statics in the trajectory.{Environment.NewLine}" +
            $"The trajectory velocity will be plotted with the static locations indicated.";
        /// <summary>
        /// Replaces the earlier text only after a read succeeds.
        /// </summary>
        private static readonly string s_InformationTextAfterFirstImport = 
            $"If the static locations are correct, click on the {s_ConfigureScannerButtonText} button to continue.{Environment.NewLine}" +
            $"Otherwise, modify the parameters and click on the {s_ImportButtonText} button to reprocess.";

        #endregion

        /// <summary>
        /// Is given the import files and velocity settings, then performs the read; its
        /// TrajectoryPoints, Velocities and AllComparisonStaticsBeforeLeverArms feed the plot.
        /// </summary>
        private readonly AdjustToControlProcessor m_Processor;
        /// <summary>
        /// Shared with the owner, so any text written here replaces whatever the owner last showed.
        /// </summary>
        private readonly InformationSettings m_SetInformationText;
        private readonly TwoButtonSettings m_ButtonSettings;
        private readonly string m_MessageTitleText;
        /// <summary>
        /// May be null, because it is invoked with a null-conditional call, unlike
        /// m_OnScannerTypeChange, which is invoked directly.
        /// </summary>
        private readonly Action m_OnImportStart;
        /// <summary>
        /// Runs only through the second button, which is set only after a successful read.
        /// </summary>
        private readonly Action m_OnSuccessfulImport;
        private readonly Action<ScannerType> m_OnScannerTypeChange;

        private string m_DotGarviTorFile;
        private string m_ControlPointFile;
        private string m_TrajFile;

        /// <summary>
        /// Becomes true after the first successful read; nothing here sets it back to false.
        /// </summary>
        private bool m_HaveProcessedAlready;

        #region Bindable Properties

        private double m_VelocityThreshold = TrajectoryMaths.DefaultVelocityThreshold;
        /// <summary>
        /// Held as uint but exposed through a double property so that it can be bound.
        /// </summary>
        private uint m_MinimumStaticDurationS = TrajectoryMaths.DefaultStaticDuration;
        private bool m_RemoveDuplicates = true;
        private Visibility m_SpinnerVisibility = Visibility.Hidden;
        private string m_ProgressInfo = "";
        private bool m_CanEdit = true;
        private DialogueServices m_DialogueService = A2CViewerDialogueServices.A2CViewerDialogues;

        /// <summary>
        /// This property and the next have private setters that raise no notification, so every
        /// change to them is followed by an explicit NotifyPropertyChanged call.
        /// </summary>
        public Visibility PlottingGraphVisibility { get; private set; } = Visibility.Hidden;
        public Visibility VelocityGraphVisibility { get; private set; } = Visibility.Hidden;
        public string DotGarviTorFile
        {
            get { return m_DotGarviTorFile; }
            private set
            {
                m_DotGarviTorFile = value;
                NotifyPropertyChanged("DotGarviTorFile");
            }
        }
        public string ControlPointsFile
        {
            get { return m_ControlPointFile; }
            private set
            {
                m_ControlPointFile = value;
                // The button state is re-evaluated before the UI is notified, so the first button
                // already reflects the new path.
                UpdateCanProcessOnFileChange();
                NotifyPropertyChanged("ControlPointsFile");
            }
        }
        public string TrajFile
        {
            get { return m_TrajFile; }
            private set
            {
                m_TrajFile = value;
                UpdateCanProcessOnFileChange();
                NotifyPropertyChanged("TrajFile");
            }
        }
        public double VelocityThreshold
        {
            get { return m_VelocityThreshold; }
            set
            {
                m_VelocityThreshold = value;
                NotifyPropertyChanged("VelocityThreshold");
            }
        }
        public double MinimumStaticDurationS
        {
            get { return m_MinimumStaticDurationS; }
            set
            {
                // The cast drops any fractional part, so a bound value of 2.7 is stored, and read
                // back, as 2.
                m_MinimumStaticDurationS = (uint)value;
                NotifyPropertyChanged("MinimumStaticDurationS");
            }
        }
        public bool RemoveDuplicates
        {
            get { return m_RemoveDuplicates; }
            set
            {
                m_RemoveDuplicates = value;
                NotifyPropertyChanged("RemoveDuplicates");
            }
        }
        public Visibility SpinnerVisibility
        {
            get { return m_SpinnerVisibility; }
            set
            {
                m_SpinnerVisibility = value;
                NotifyPropertyChanged("SpinnerVisibility");
            }
        }
        public string ProgressInfo
        {
            get { return m_ProgressInfo; }
            set
            {
                m_ProgressInfo = value;
                NotifyPropertyChanged("ProgressInfo");
            }
        }

        public bool CanEdit
        {
            get { return m_CanEdit; }
            set
            {
                m_CanEdit = value;
                NotifyPropertyChanged("CanEdit");
            }
        }

        public GraphsViewModel VelocityGraphVM { get; private set; }

        #endregion

        /// <summary>
        /// When launchDetails is null, only the information text is set and no paths are filled in.
        /// Otherwise the paths go through the property setters, so the button check runs for each
        /// of them.
        /// </summary>
        public A2CViewerImportViewModel(AdjustToControlProcessor processor, A2CLauncherFile launchDetails, 
            InformationSettings informationSettings, TwoButtonSettings buttonSettings, string messageTitleText,
            Action onImportStart, Action onSuccessfulImport, Action<ScannerType> onScannerTypeChange)
        {
            m_Processor = processor;
            m_SetInformationText = informationSettings;
            m_ButtonSettings = buttonSettings;
            m_MessageTitleText = messageTitleText;
            m_OnImportStart = onImportStart;
            m_OnSuccessfulImport = onSuccessfulImport;
            m_OnScannerTypeChange = onScannerTypeChange;
            
            if (launchDetails == null)
            {
                m_SetInformationText.InformationText = s_InformationTextBeforeFilesDropped;
                return;
            }

            //Fill in information if we provided a launch file
            DotGarviTorFile = launchDetails.Options.DotGarviTorFilePath;
            // TrajFile is set before ControlPointsFile. Its button check sees a null control-point
            // path, which File.Exists treats as false, so the button is cleared until the next
            // line sets that path.
            TrajFile = launchDetails.Options.TrajectoryFilePath;
            ControlPointsFile = launchDetails.Options.ControlPointsFilePath;
            m_SetInformationText.InformationText = s_InformationTextBeforeFirstImport;
        }

        #region Callbacks

        /// <summary>
        /// Needs only the control-point and trajectory files; the .garvitor file plays no part. The
        /// information text changes only when the button is armed.
        /// </summary>
        protected virtual void UpdateCanProcessOnFileChange()
        {
            if (File.Exists(ControlPointsFile) && File.Exists(TrajFile))
            {
                m_ButtonSettings.SetButton1(s_ImportButtonText, DoProcessing);
                m_SetInformationText.InformationText = s_InformationTextBeforeFirstImport;
            }
            else m_ButtonSettings.ClearButton1();
        }

        /// <summary>
        /// The count check runs before the processed check, so an oversized drop still shows a
        /// message after processing, while any other drop is ignored silently.
        /// </summary>
        public void OnFileDrop(object sender, string[] filePaths)
        {
            //Import files from drag and drop
            if (filePaths.Length > 3)
            {
                m_DialogueService.ShowInformationDialogue("Trying to drop too many files.", 
                    m_MessageTitleText);
                return;
            }
            if (m_HaveProcessedAlready) return;

            //Check for any invalid files or duplicates - this means you cannot drag and drop
            //existing files and just have the checkboxes but it makes sure only valid files are imported
            string? garviTorFile = "";
            string? controlPointsFile = "";
            string? trajFile = "";
            // Holds the message from the most recent failed check, so an invalid file reports the
            // trajectory check's error, because that check runs last.
            string errorMessage = "";
            foreach (var file in filePaths)
            {
                // Each dropped path is classified in a fixed order: the .garvitor extension first,
                // then a trial control-point read, then the trajectory check. A file that parses
                // as control points is therefore never tested as a trajectory.
                var tmpCPFile = new ControlPointFile(file);
                if (file.HasFileExtension(FileTypeUtilities.DotGarviTorFileExtension))
                {
                    // A second .garvitor file only produces a message. The loop goes on and the
                    // later file replaces the earlier one, whereas duplicate control-point or
                    // trajectory files abort the whole drop.
                    if (!string.IsNullOrEmpty(garviTorFile))
                        m_DialogueService.ShowInformationDialogue("Multiple .garvitor files selected.", 
                            m_MessageTitleText);
                    garviTorFile = file;
                }
                else if (tmpCPFile.Read(out errorMessage))
                {
                    if (!string.IsNullOrEmpty(controlPointsFile))
                    {
                        m_DialogueService.ShowInformationDialogue("Multiple control point files selected.",
                            m_MessageTitleText);
                        return;
                    }
                    controlPointsFile = file;
                }
                else if (RevoTrajectoryPoint.IsAValidTrajectoryFile(file, out errorMessage))
                {
                    if (!string.IsNullOrEmpty(trajFile))
                    {
                        m_DialogueService.ShowInformationDialogue("Multiple trajectory files selected.",
                            m_MessageTitleText);
                        return;
                    }
                    trajFile = file;
                }
                else
                {
                    // Any single invalid file aborts the drop before anything is assigned, so
                    // paths set by earlier drops stay unchanged.
                    m_DialogueService.ShowInformationDialogue(
                        $"Invalid file {Path.GetFileName(file)}: {errorMessage}.", m_MessageTitleText);
                    return;
                }
            }

            // Only categories present in this drop are overwritten. For example, dropping just a
            // trajectory keeps the control-point file from an earlier drop, and the button check
            // then sees both files.
            if (!string.IsNullOrEmpty(controlPointsFile))
                ControlPointsFile = controlPointsFile;
            if (!string.IsNullOrEmpty(trajFile))
                TrajFile = trajFile;
            if (!string.IsNullOrEmpty(garviTorFile))
            {
                DotGarviTorFile = garviTorFile;
                // The scanner type is pushed to the owner only when it can be read from the
                // .garvitor file. Otherwise the current selection is left as it is.
                if (A2CLauncherOptions.AttemptToReadScannerTypeFromDotGarviTorFile(DotGarviTorFile, out var scannerInFile))
                    m_OnScannerTypeChange.Invoke(scannerInFile);
            }
        }

        /// <summary>
        /// Bound to the first button once both required files exist. On a repeat read, declining
        /// the prompt leaves all state unchanged.
        /// </summary>
        private void DoProcessing()
        {
            //Only check if already processed
            if (m_HaveProcessedAlready &&
                !m_DialogueService.ShowYesNoDialogue(
                    "This will reset any current static and matching settings. Continue?",
                    m_MessageTitleText, "Yes", "No")) return;

            CanEdit = false;
            // The second button is restored only on success, so after a failed read there is no
            // button to continue.
            m_ButtonSettings.ClearButton2();//Stop second button from doing stuff while processing

            //Show the plotting area during a read
            PlottingGraphVisibility = Visibility.Visible;
            NotifyPropertyChanged("PlottingGraphVisibility");
            //Make sure graph isn't visible during a read
            VelocityGraphVisibility = Visibility.Hidden;
            NotifyPropertyChanged("VelocityGraphVisibility");

            // Called before the processor is configured, so the owner can reset its own state
            // first.
            m_OnImportStart?.Invoke();

            // Routes the processor's progress messages into ProgressInfo for the spinner area.
            m_Processor.ProgressUpdate = UpdateProgress;
            m_Processor.SetImportFiles(TrajFile, ControlPointsFile, DotGarviTorFile, "");
            //Set up velocity processing info and read the trajectory file
            m_Processor.SetVelocityProcessingInformation(m_VelocityThreshold, m_MinimumStaticDurationS,
                m_RemoveDuplicates);

            //Now do the file reading in another thread
            SpinnerVisibility = Visibility.Visible;
            // Written by the task lambda and read only in the continuation, which starts after
            // that task has finished.
            bool processingOk = false;
            string errorMessage = "";
            // The continuation is scheduled on the synchronization context of the caller, so
            // DoProcessing has to be called from the UI thread.
            Task.Factory.StartNew(() => { processingOk = m_Processor.ReadCPsAndGetStatics(out errorMessage); })
                .ContinueWith( t =>
                {
                    // The continuation runs on the UI thread, so the error dialogue can be shown
                    // and the progress display is hidden after it.
                    if (!processingOk)
                    {
                        m_DialogueService.ShowInformationDialogue($"Error importing: {errorMessage}",
                            m_MessageTitleText);
                        // Reused here only to hide the spinner and the plotting area and to clear
                        // the progress text. The velocity graph stays hidden because it was hidden
                        // before the read started.
                        GraphUpdated();
                        CanEdit = true;
                        return;
                    }

                    // From this point, drops are ignored and pressing the first button asks for
                    // confirmation.
                    m_HaveProcessedAlready = true;

                    //After second read, the button does stuff
                    m_ButtonSettings.SetButton2(s_ConfigureScannerButtonText, m_OnSuccessfulImport);

                    //Show plotting when finished importing - in this call it enables the progress bar to
                    //stop the spinning icon whilst plotting, then switches the graph visible
                    CreateVelocityPlot();

                    m_SetInformationText.InformationText = s_InformationTextAfterFirstImport;

                    CanEdit = true;
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        #endregion

        #region Plotting

        /// <summary>
        /// Dispatcher.Invoke runs the body synchronously on the UI thread. Each call builds a new
        /// GraphsViewModel, so results from an earlier read are replaced rather than merged.
        /// </summary>
        private void CreateVelocityPlot()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => 
            {
                //Write progress so user knows something is happening
                UpdateProgress("Plotting trajectory velocity...");

                // GraphUpdated is handed to the graph as its callback, which is what finally hides
                // the spinner and the plotting area after a successful read.
                VelocityGraphVM = new GraphsViewModel(GraphUpdated);
                // Numbers the statics from 1 in order, so three statics are labelled "1", "2" and
                // "3", matching the circles plotted from the same sequence.
                var timeStampLabels = Enumerable.Range(1, m_Processor.AllComparisonStaticsBeforeLeverArms.Count()).Select(x => x.ToString()).ToList();
                VelocityGraphVM.PlotXYLineAndCircles(
                    //XValues
                    new List<IEnumerable<double>> { m_Processor.TrajectoryPoints.Select(x => x.TimeStamp) },
                    //YValues
                    new List<IEnumerable<double>> { m_Processor.Velocities },
                    //CircleXValues
                    new List<IEnumerable<double>> { m_Processor.AllComparisonStaticsBeforeLeverArms.Select(x => x.Time) },
                    //CircleYValues
                    new List<IEnumerable<double>> { m_Processor.AllComparisonStaticsBeforeLeverArms.Select(x => x.Velocity) },
                    //Labels
                    new List<List<string>> { timeStampLabels }, "Trajectory Velocity and Static Points",
                    new List<string> { "Velocity" }, new List<string> { "Statics" }, "", "");

                // Needed because the property has a private setter that raises no notification.
                NotifyPropertyChanged("VelocityGraphVM");

                VelocityGraphVisibility = Visibility.Visible;
                NotifyPropertyChanged("VelocityGraphVisibility");
            });
        }
        
        /// <summary>
        /// Used both as the graph's completion callback and directly after a failed read.
        /// SpinnerVisibility and ProgressInfo notify through their setters, but
        /// PlottingGraphVisibility needs the explicit call.
        /// </summary>
        private void GraphUpdated()
        {
            //When graph finished updating the components show graph etc
            //Stop progress at 100% and switch the visibility of the graph on top
            PlottingGraphVisibility = Visibility.Hidden;
            SpinnerVisibility = Visibility.Hidden;
            ProgressInfo = "";
            NotifyPropertyChanged("PlottingGraphVisibility");
        }

        /// <summary>
        /// Serves both as the processor's ProgressUpdate callback and for the plotting message. The
        /// ProgressInfo setter raises the change notification.
        /// </summary>
        private void UpdateProgress(string progress)
        {
            ProgressInfo = progress;
        }
        #endregion
    }
}
