/*
 * Drives a camera boresight calibration tool: it loads a project, connects the photo, 3D scan,
 * lens scatter and settings panels, runs the calibration and writes the results out. The
 * constructor checks the input file and the licence, builds the child view models and connects
 * them through callbacks. It then loads a project if one was given; otherwise the information
 * panel calls LoadInputFile later. The child panels call back into this class when the selected
 * data set, the picked points, the XYZ point or the profile slicer changes. Those callbacks keep
 * the shared project, the current data-set index and the global button panel consistent.
 * CalibrateDataSet computes the new roll, pitch and heading offsets, lets the user apply or
 * discard them, then writes a backup, the system camera calibration file, the project file and a
 * report, with each step appended to a timestamped log file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

using static GarviTor.Connect.Viewer.ConnectImagePoseFile;
using GarviTor.General.Extensions;
using GarviTor.Licensing.Utilities;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.WPF.ViewModels;
using GarviTor.Vision.BoresightCalibration;
using GarviTor.Vision.Calibration;
using GarviTor.WPF.Dialogues;
using GarviTor.WPF.MVVMComponents;

using UserInterfaceLibrary.WindowServices;

using Vision.CameraCalibrator.Common;
using Vision.CameraCalibrator.Common.Project;
using Vision.CameraCalibrator.Common.Settings;


namespace Vision.CameraCalibrator.ViewModels
{
    public class CalibratorMainViewModel : ViewModel
    {
        private static readonly CalibratorAppInfo s_AppInfo = new CalibratorAppInfo();

        private DialogueServices m_Dialogues = ApplicationDialogueService.AppDialogues;


        /// <summary>
        /// Caption of the global first button, which appends a new XYZ data set through
        /// AddNewDataSet.
        /// </summary>
        private const string s_NewPoint = "New Point";
        /// <summary>
        /// Caption of the global second button, which starts CalibrateDataSet; it is offered only
        /// once enough data sets hold calibration data.
        /// </summary>
        private const string s_Calibrate = "Calculate Calibration";
        private const string s_CalbrationButtonHelp = @"Select the 'Calculate Calibration' button to perform a calibration on the data set.";
        /// <summary>
        /// A data set whose scan point has this name is a placeholder, so the panels always have at
        /// least one entry to index.
        /// </summary>
        private const string s_DummyPointName = " ";//can't use empty string, so use a space

        /// <summary>
        /// One button and one information entry exist for every TabIndex value, so any tab can be
        /// looked up; switching tabs swaps which entry the shared panels show.
        /// </summary>
        private Dictionary<TabIndex, TwoButtonSettings> m_TabButtonSettings;
        private Dictionary<TabIndex, InformationSettings> m_TabInformationTexts;
      
        /// <summary>
        /// Index of the visible tab, cast to TabIndex to pick the matching button and information
        /// settings.
        /// </summary>
        private int m_ActiveTab = 0;


        private CalibrationProject m_Project;
        /// <summary>
        /// Index into m_Project.XYZDataSets of the set shown in the photo panel. Setting it to -1
        /// forces the next SelectedDataSetChanged call to switch sets even when the index is the
        /// same.
        /// </summary>
        private int m_CurrentDataSetIndex;

        /// <summary>
        /// Buttons for the global panel, rebuilt by PickingPointsChanged to offer "New Point" and,
        /// when enough data exists, "Calculate Calibration".
        /// </summary>
        private TwoButtonSettings m_MainButtonSettings;


        private CalibratorSettings m_CalibratorSettings;

        /// <summary>
        /// Empty until a file is loaded or chosen in the save dialogue; SaveTheProject asks for a
        /// path while it is empty.
        /// </summary>
        private string m_ProjectFilePath;

        /// <summary>
        /// Calibration file that the next new calibration file is generated from. It starts as the
        /// project's original file and becomes the system file after a successful copy.
        /// </summary>
        private string m_CurrentCameraCalFilePath;


        /// <summary>
        /// Roll, pitch and heading offsets that calibration starts from. It is null until the first
        /// calibration reads them from the original camera calibration file, and is replaced by
        /// each applied result, so later calibrations build on the last one applied.
        /// </summary>
        private ImagePose m_BaseCalibrationOffsets;
        /// <summary>
        /// Initial mismatch of the first successful calibration in this session; it is kept for
        /// every later report.
        /// </summary>
        private double? m_FirstCalibrationMismatch;

        /// <summary>
        /// Log file for this session, named with its start time in yyMMdd_HHmmss format; every log
        /// line is appended to it.
        /// </summary>
        private string m_LogFilePath;


        public InformationPanelViewModel InformationPanelVM { get; private set; }

        public TwoButtonPanelViewModel GlobalButtonPanelVM { get; private set; }

        public TwoButtonPanelViewModel TabButtonPanelVM { get; private set; }


        public MainTabbedSectionViewModel MainTabbedSectionVM { get; private set; }

        public SelectedPointsViewModel SelectedPointsVM { get; private set; }


        public SettingsPanelViewModel SettingsVM { get; private set; }


        /// <summary>
        /// A new command that wraps WindowClosing is created on each read of the property.
        /// </summary>
        public Command<CancelEventArgs> WindowClosingCommand => new Command<CancelEventArgs>(WindowClosing);



        private PhotoImagesViewModel PhotoImagesVM { get; set; }

        private ThreeDScanViewModel ThreeDScanVM { get; set; }

        private LensScatterViewModel LensScatterVM { get; set; }



        public string ApplicationTitle { get { return s_AppInfo.ApplicationScreenTitle; } }

        /// <summary>
        /// Product version of the executing assembly with a leading "V".
        /// </summary>
        public string VersionNumber
        {
            get
            {
                return "V" +
                    FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
            }
        }


        /// <summary>
        /// If inputFile is empty, no project is loaded now, and the information panel is given the
        /// means to load one later.
        /// </summary>
        public CalibratorMainViewModel(string inputFile)
        {
            if (!string.IsNullOrEmpty(inputFile))
            {
                // An invalid file is reported and then treated as no file, so the information
                // panel below still receives the loader callbacks.
                if (!ProjectUtilities.IsInputFileValid(inputFile))
                {
                    m_Dialogues.ShowInformationDialogue("The input file is invalid.", s_AppInfo.DialogueTitle,
                        DialogueServices.MessageType.Warning);
                    inputFile = "";
                }
            }

            FeatureLicenceHandler licenceHandler = new WibuFeatureLicenceHandler(new VisionCalibratorToolInfo(), "");
            // When the licence check fails, the user is warned and shutdown is requested with exit
            // code 0; a licence that is valid but carries a warning shows that warning as
            // information.
            if (!licenceHandler.IsLicenceValid(out string licenceError, out string licenceWarning))
            {
                m_Dialogues.ShowInformationDialogue("No valid licence found - application will close.", s_AppInfo.DialogueTitle,
                    DialogueServices.MessageType.Warning);
                Application.Current.Shutdown(0);
            }
            else if (!string.IsNullOrEmpty(licenceWarning))
            {
                m_Dialogues.ShowInformationDialogue(licenceWarning, s_AppInfo.DialogueTitle,
                    DialogueServices.MessageType.Information);
            }

            // Both dictionaries are filled from every TabIndex value, so indexing by any tab in
            // TabChanged and in the child view models finds an entry.
            TabIndex[] tabs = (TabIndex[])Enum.GetValues(typeof(TabIndex));

            m_TabButtonSettings = tabs.ToDictionary(x => x, x => new TwoButtonSettings(TabButtonSettingsChanged));
            m_TabInformationTexts = tabs.ToDictionary(x => x, x => new InformationSettings(InformationSettingsChanged));


            if (string.IsNullOrEmpty(inputFile))
            {
                // With no file given, the panel receives the validator and LoadInputFile, so a
                // file supplied later goes through the same checks and load path.
                InformationPanelVM = new InformationPanelViewModel(ProjectUtilities.IsInputFileValid, LoadInputFile);
            }
            else
            {
                InformationPanelVM = new InformationPanelViewModel();
            }

            // The global buttons notify through TabButtonSettingsChanged, the same handler as the
            // per-tab buttons, so a change re-applies the active tab's buttons.
            m_MainButtonSettings = new TwoButtonSettings(TabButtonSettingsChanged);
            GlobalButtonPanelVM = new TwoButtonPanelViewModel() { ActiveButtonSettings = m_MainButtonSettings };
            TabButtonPanelVM = new TwoButtonPanelViewModel();


            LensScatterVM = new LensScatterViewModel(
                m_TabInformationTexts[TabIndex.Lens]);


            // The settings are loaded before the photo, scan and settings panels are built,
            // because all three share this one instance.
            m_CalibratorSettings = CalibratorSettings.RetrieveOptions();

            PhotoImagesVM = new PhotoImagesViewModel(m_CalibratorSettings,
                m_TabInformationTexts[TabIndex.Photos], m_TabButtonSettings[TabIndex.Photos],
                SelectedPointsChanged, PickingPointsChanged);

            // The scan view model gets the callbacks for its events: a new placeholder after all
            // sets are deleted, a change of data set, changes to picked points or the picking
            // state, the XYZ point being set or changed, and the profile slicer toggling.
            ThreeDScanVM = new ThreeDScanViewModel(m_CalibratorSettings,
                m_TabInformationTexts[TabIndex.Scan], m_TabButtonSettings[TabIndex.Scan],
                AddDummyDataAfterDeleteAll, SelectedDataSetChanged,
                SelectedPointsChanged, PickingPointsChanged, XYZFirstSet, XYZChanged, ProfileSlicerChanged);

            // Built after the photo and scan view models because it takes both.
            SelectedPointsVM = new SelectedPointsViewModel(PhotoImagesVM, ThreeDScanVM);

            SettingsVM = new SettingsPanelViewModel(m_CalibratorSettings,
                m_TabInformationTexts[TabIndex.Settings]);


            MainTabbedSectionVM = new MainTabbedSectionViewModel(PhotoImagesVM, ThreeDScanVM, LensScatterVM, SettingsVM, TabChanged);


            // Until a project is loaded and picking ends, no global buttons are offered.
            m_MainButtonSettings.ClearAllButtons();







            // The log path must be set before LoadInputFile below, because loading writes log
            // lines to it.
            m_LogFilePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "GarviTor",
                VisionCalibratorToolInfo.ProgramDataSubFolder,
                "Logs",
                $"Calibration Log {DateTime.Now:yyMMdd_HHmmss}.txt");


            if (!string.IsNullOrEmpty(inputFile))
            {
                LoadInputFile(inputFile);
            }

        }

        /// <summary>
        /// Loads one of two formats. A full project brings its data sets and reloads the saved
        /// picks; a project-files file brings only the input and output paths and starts a new
        /// project named from its metadata.
        /// </summary>
        private void LoadInputFile(string inputFilePath)
        {
            if (CalibrationProject.IsAValidFile(inputFilePath, out CalibrationProject projectFile))
            {
                m_Project = projectFile;
                // An empty set list gets a placeholder, because the next steps index
                // XYZDataSets[0].
                if (m_Project.XYZDataSets.IsNullOrEmpty())
                {
                    AddDummyDataSet();
                }
                ThreeDScanVM.InitialiseDataPointSet(m_Project.XYZDataSets);

                ThreeDScanVM.ViewDataFromFile(m_Project.ProjectFiles.InputFiles.PointCloudFilePath);
                PhotoImagesVM.LoadPoseAndCalFilesAndImages(m_Project.ProjectFiles.InputFiles.ImageFolderPath,
                    m_Project.ProjectFiles.InputFiles.PoseFilePath, m_Project.ProjectFiles.InputFiles.OriginalCameraCalFilePath);

                // The first data set is given to the photo panel to apply once its images have
                // loaded, and the scatter plot shows the image points already stored in the
                // project.
                PhotoImagesVM.SetDataSetToLoadOnLoaded(m_Project.XYZDataSets[0]);

                PhotoImagesVM.DisableMasterImages();



                LensScatterVM.PlotPoints(GetAllSelectedXYs());

            }
            else if (CalibrationProjectFilesFile.IsAValidFile(inputFilePath, out CalibrationProjectFilesFile projectFilesFile))
            {
                // If the metadata or its name is missing, the project name stays empty.
                var projectName = "";
                if (projectFilesFile.Metadata?.Name != null)
                {
                    projectName = projectFilesFile.Metadata.Name;
                }

                m_Project = new CalibrationProject(projectName)
                {
                    ProjectFiles = projectFilesFile.ProjectFiles
                };

                // A new project built this way normally has no data sets, so it starts with a
                // single placeholder set.
                if (m_Project.XYZDataSets.IsNullOrEmpty())
                {
                    AddDummyDataSet();
                }
                ThreeDScanVM.InitialiseDataPointSet(m_Project.XYZDataSets);
                PhotoImagesVM.SetDataSet(m_Project.XYZDataSets[0]);

                ThreeDScanVM.ViewDataFromFile(m_Project.ProjectFiles.InputFiles.PointCloudFilePath);

                ThreeDScanVM.InitialiseDataPointSet(m_Project.XYZDataSets);
                PhotoImagesVM.LoadPoseAndCalFilesAndImages(m_Project.ProjectFiles.InputFiles.ImageFolderPath,
                    m_Project.ProjectFiles.InputFiles.PoseFilePath, m_Project.ProjectFiles.InputFiles.OriginalCameraCalFilePath);
            }



            // Calibration starts from the project's original camera calibration file; once a
            // system file has been written, CalibrateDataSet moves this to the system path.
            m_CurrentCameraCalFilePath = m_Project.ProjectFiles.InputFiles.OriginalCameraCalFilePath;

            // A later save writes back to the loaded file. This includes a project-files file,
            // which SaveTheProject then overwrites in whichever format the project's content calls
            // for.
            m_ProjectFilePath = inputFilePath;

            LogCalibrationInformation($"Loaded project file: {m_ProjectFilePath}");
            LogCalibrationInformation($"Project ID: {m_Project.ProjectID}");
            LogCalibrationInformation($"Point cloud file: {m_Project.ProjectFiles.InputFiles.PointCloudFilePath}");
            LogCalibrationInformation($"Image folder: {m_Project.ProjectFiles.InputFiles.ImageFolderPath}");
            LogCalibrationInformation($"Pose file: {m_Project.ProjectFiles.InputFiles.PoseFilePath}");
            LogCalibrationInformation($"Original cal file: {m_Project.ProjectFiles.InputFiles.OriginalCameraCalFilePath}");
        }

        /// <summary>
        /// When the only set is the placeholder, it is reused for the new point rather than adding
        /// a second set. Otherwise a set is appended and selected. For example, with 3 sets a
        /// fourth is added, the index is reset to -1 and SelectedDataSetChanged(3) switches the
        /// photo panel to it.
        /// </summary>
        private void AddNewDataSet()
        {
            if (!ContainsOnlyDummySet(m_Project))
            {
                m_Project.XYZDataSets.Add(new XYZPointDataSet());
                m_CurrentDataSetIndex = -1;
                SelectedDataSetChanged(m_Project.XYZDataSets.Count - 1);
            }

            ThreeDScanVM.UpdateWhenNewPointAdded();






            // The first button is removed while the new point is being defined;
            // PickingPointsChanged offers it again when picking ends.
            m_MainButtonSettings.ClearButton1();

            GlobalButtonPanelVM.ActiveButtonSettings = m_MainButtonSettings;
        }

        /// <summary>
        /// The placeholder is told apart from real sets only by its scan point name.
        /// </summary>
        private void AddDummyDataSet()
        {
            var dataSet = new XYZPointDataSet();
            dataSet.ScanPoint.Name = s_DummyPointName;
            m_Project.XYZDataSets.Add(dataSet);
            ThreeDScanVM.InitialiseDataPointSet(m_Project.XYZDataSets);
        }

        /// <summary>
        /// Called by the scan panel after every set is deleted. The index is reset to -1 so the new
        /// placeholder at the end of the list is always selected and passed to the photo panel.
        /// </summary>
        private void AddDummyDataAfterDeleteAll()
        {
            AddDummyDataSet();
            m_CurrentDataSetIndex = -1;
            SelectedDataSetChanged(m_Project.XYZDataSets.Count - 1);
        }

        private bool IsADummySet(XYZPointDataSet dataSet)
        {
            return dataSet.ScanPoint.Name == s_DummyPointName;
        }

        /// <summary>
        /// A null project counts as not placeholder-only; this is true only when exactly one set
        /// exists and it is the placeholder.
        /// </summary>
        private bool ContainsOnlyDummySet(CalibrationProject project)
        {
            if (project == null)
            {
                return false;
            }

            return project.XYZDataSets.Count == 1 &&
                IsADummySet(project.XYZDataSets[0]);
        }


        /// <summary>
        /// The photo panel switches sets only when the index really changes, so repeating the same
        /// selection does nothing.
        /// </summary>
        private void SelectedDataSetChanged(int index)
        {
            if (m_CurrentDataSetIndex != index)
            {
                m_CurrentDataSetIndex = index;
                PhotoImagesVM.ChangeDataSet(m_Project.XYZDataSets[m_CurrentDataSetIndex]);

            }

        }

        /// <summary>
        /// This indexes the current set directly, so it relies on a set having been selected (an
        /// index of 0 or more).
        /// </summary>
        private void XYZFirstSet()
        {
            PhotoImagesVM.XYZNowSet(m_Project.XYZDataSets[m_CurrentDataSetIndex]);
        }

        /// <summary>
        /// It skips the update while no data set is selected (index -1).
        /// </summary>
        private void XYZChanged()
        {
            if (m_CurrentDataSetIndex >= 0)
            {
                PhotoImagesVM.XYZChanged();
            }
        }

        /// <summary>
        /// After every change to the picked points, the lens scatter plot is redrawn from all image
        /// points and the user is offered a save.
        /// </summary>
        private void SelectedPointsChanged()
        {
            LensScatterVM.PlotPoints(GetAllSelectedXYs());

            if (m_Dialogues.ShowYesNoDialogue("Save the project?",
                s_AppInfo.DialogueTitle, "Yes", "No"))
            {
                SaveTheProject(out string _);
            }
        }

        /// <summary>
        /// Rebuilds the global buttons from scratch. While picking, none are shown. Once picking
        /// ends, "New Point" is offered when the current scan point is not set yet, or is set and
        /// has at least one image point. "Calculate Calibration" is added when at least the minimum
        /// number of sets hold calibration data. For example, a set scan point with no picks offers
        /// neither button, so the user must pick image points first.
        /// </summary>
        private void PickingPointsChanged(bool picking)
        {
            m_MainButtonSettings.ClearAllButtons();
            ThreeDScanVM.ClearCalibrationMessage(s_CalbrationButtonHelp);
            PhotoImagesVM.ClearCalibrationMessage(s_CalbrationButtonHelp);
            if (!picking)
            {
                bool selectedImagePointsExist = !m_Project.XYZDataSets[m_CurrentDataSetIndex].ImagePoints.IsNullOrEmpty();

                if ((m_Project.XYZDataSets[m_CurrentDataSetIndex].ScanPoint.HasBeenSet && selectedImagePointsExist) ||
                   !m_Project.XYZDataSets[m_CurrentDataSetIndex].ScanPoint.HasBeenSet)
                {
                    m_MainButtonSettings.SetButton1(s_NewPoint, AddNewDataSet);
                    ThreeDScanVM.NewDataSetButtonAvailable();

                    if (m_Project.XYZDataSets.Count(x => x.HasDataForCalibration) >= CalibratorInterface.MinimumDataSetsForCalibration)
                    {
                        m_MainButtonSettings.SetButton2(s_Calibrate, CalibrateDataSet);
                        ThreeDScanVM.SetCalibrationMessage(s_CalbrationButtonHelp);
                        PhotoImagesVM.SetCalibrationMessage(s_CalbrationButtonHelp);
                    }
                }
            }

            GlobalButtonPanelVM.ActiveButtonSettings = m_MainButtonSettings;
            // The XYZ point selector is disabled while picking and enabled again afterwards.
            ThreeDScanVM.SetWhetherXYZPointSelectorDisabled(picking);
        }

        /// <summary>
        /// While the profile slicer is active, the global buttons and the scan panel's calibration
        /// message are cleared. Turning it off restores them through the normal end-of-picking
        /// logic.
        /// </summary>
        private void ProfileSlicerChanged(bool slicer)
        {
            if (slicer)
            {
                m_MainButtonSettings.ClearAllButtons();
                GlobalButtonPanelVM.ActiveButtonSettings = m_MainButtonSettings;

                ThreeDScanVM.ClearCalibrationMessage(s_CalbrationButtonHelp);
            }
            else
            {
                PickingPointsChanged(false);
            }
        }

        /// <summary>
        /// Runs the full calibration sequence. Each failure shows a warning and stops. Applied
        /// offsets are committed before any file is written, so a failed file write still leaves
        /// the in-memory calibration updated.
        /// </summary>
        private void CalibrateDataSet()
        {
            string error = null;
            BoresightCalibrator calibrator = null;

            LogCalibrationInformation($"Performing calibration calculation with {m_Project.XYZDataSets.Count} scan points " +
                $"and total of {m_Project.XYZDataSets.Sum(x => x.ImagePoints.Count)} picked points.");

            // The base offsets are read from the original calibration file only on the first run,
            // because the condition stops the call once they exist. A read failure leaves them
            // null, so the next attempt tries again.
            if (m_BaseCalibrationOffsets == null &&
                !BoresightCalibrator.GetCameraCalRPH(m_Project.ProjectFiles.InputFiles.OriginalCameraCalFilePath,
                    out m_BaseCalibrationOffsets, out error))
            {
                m_Dialogues.ShowInformationDialogue($"Could not initialise calibration: {error}",
                    s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);
                return;
            }

            LogCalibrationInformation($"RPH offsets before calibration: Roll {m_BaseCalibrationOffsets.Roll.Value.ToString("f3")}" +
                $"   Pitch {m_BaseCalibrationOffsets.Pitch.Value.ToString("f3")}" +
                $"   Heading {m_BaseCalibrationOffsets.Heading.Value.ToString("f3")}");

            if (!CalibratorInterface.CalibrateDataSet(m_Project.XYZDataSets, m_Project.ProjectFiles.InputFiles.PoseFilePath,
                m_BaseCalibrationOffsets, out calibrator, out error))
            {
                string message = $"Calibration failed: {error}";
                m_Dialogues.ShowInformationDialogue(message, s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);

                LogCalibrationInformation(message);
                return;
            }

            // Only the first successful result of the session is kept, so reports compare against
            // where calibration began.
            if (!m_FirstCalibrationMismatch.HasValue)
            {
                m_FirstCalibrationMismatch = calibrator.InitialMismatch;
            }


            LogCalibrationInformation($"Calibration successful." + Environment.NewLine +
                $"Average Distance Error:  " +
                $"Before: {calibrator.InitialMismatch.ToString("f3")}cm    " +
                $"After: {calibrator.CalibratedMismatch.ToString("f3")}cm" + Environment.NewLine +

                $"                  Roll:  " +
                $"Before: {calibrator.PreCalRoll.ToString("f3")}°     " +
                $"After: {calibrator.OptimisedRoll.ToString("f3")}°" + Environment.NewLine +

                $"                 Pitch:  " +
                $"Before: {calibrator.PreCalPitch.ToString("f3")}°     " +
                $"After: {calibrator.OptimisedPitch.ToString("f3")}°" + Environment.NewLine +

                $"               Heading:  " +
                $"Before: {calibrator.PreCalHeading.ToString("f3")}°     " +
                $"After: {calibrator.OptimisedHeading.ToString("f3")}°");

            // The dialogue returns true for "Apply"; "Discard" leaves the base offsets and the
            // point distances unchanged.
            if (!m_Dialogues.ShowYesNoDialogue
                ($"Calibration successful." + Environment.NewLine + Environment.NewLine +

                "Average Distance Error:" + Environment.NewLine +
                $"Before: {calibrator.InitialMismatch.ToString("f3").PadLeft(6)}cm   " +
                $"After: {calibrator.CalibratedMismatch.ToString("f3").PadLeft(6)}cm" + Environment.NewLine +

                Environment.NewLine + "Angles:" + Environment.NewLine +

                $"Roll:  " +
                $"Before: {calibrator.PreCalRoll.ToString("f3").PadLeft(6)}°   " +
                $"After: {calibrator.OptimisedRoll.ToString("f3").PadLeft(6)}°" + Environment.NewLine +

                $"Pitch:  " +
                $"Before: {calibrator.PreCalPitch.ToString("f3").PadLeft(6)}°   " +
                $"After: {calibrator.OptimisedPitch.ToString("f3").PadLeft(6)}°" + Environment.NewLine +

                $"Heading:  " +
                $"Before: {calibrator.PreCalHeading.ToString("f3").PadLeft(6)}°   " +
                $"After: {calibrator.OptimisedHeading.ToString("f3").PadLeft(6)}°",
                
                s_AppInfo.DialogueTitle, "Apply", "Discard"))
            {
                LogCalibrationInformation("User discarded the calibration.");
                return;
            }

            LogCalibrationInformation("User applied the calibration.");

            // The optimised angles become the base for distance calculations and for any later
            // calibration.
            m_BaseCalibrationOffsets = new ImagePose()
            {
                Roll = calibrator.OptimisedRoll,
                Pitch = calibrator.OptimisedPitch,
                Heading = calibrator.OptimisedHeading
            };

            // The image point distances are recomputed with the new offsets before the file
            // prompt, so the photo panel shows the calibrated errors even if the user declines to
            // write the file.
            if (!UpdateCalibration(out error))
            {
                string message = $"Could not update calibration data ({error}).";
                m_Dialogues.ShowInformationDialogue(message, s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);

                LogCalibrationInformation(message);
                return;
            }

            if (!m_Dialogues.ShowYesNoDialogue("Update camera calibration file?", s_AppInfo.DialogueTitle, "Yes", "No"))
            {
                LogCalibrationInformation("User selected not to update the calibration file.");
                return;
            }
            else
            {
                LogCalibrationInformation("User selected to update the calibration file.");
            }

            // Keeps a copy of the original calibration file before any system file is replaced.
            CreateFirstCalibrationBackup();

            string message1 =
              $"System Calibration pose updated by " +
              $"{Path.GetFileName(Assembly.GetEntryAssembly().CodeBase)} " +
              $"on {DateTime.Now:dd-MMM-yy} using project ID {m_Project.ProjectID}.";

            // One timestamp, taken once, is appended to both the new calibration file and the
            // report, so the two output files of a run pair up by name.
            string fileDateTimeTag = DateTime.Now.ToString("_yyMMdd_HHmmss");
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_Project.ProjectFiles.OutputFiles.SystemCameraCalFilePath));
            }
            catch (Exception ex)
            {
                m_Dialogues.ShowInformationDialogue(
                    "Could not create folder for new camera calibration file: " + ex.Message,
                    s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);
                return;
            }


            // The new file is first written beside the backups under a timestamped name, so each
            // applied calibration leaves its own file.
            string newCameraCalFilePath =
                m_Project.ProjectFiles.OutputFiles.CameraCalBackupBaseFilePath.AppendToFileName(fileDateTimeTag);

            // The new file is generated from the current calibration file, so after the first
            // update it builds on the system file written last.
            if (!calibrator.WriteNewCameraCalFile(m_CurrentCameraCalFilePath,
                newCameraCalFilePath, message1, out error))
            {
                string message = "Could not update camera calibration file: " + error;
                m_Dialogues.ShowInformationDialogue(message, s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);
                LogCalibrationInformation(message);
                return;
            }
            else
            {
                LogCalibrationInformation($"New calibration file written to {newCameraCalFilePath}");
            }

            try
            {
                // The timestamped file is then copied over the system calibration file,
                // overwriting any existing one.
                File.Copy(newCameraCalFilePath, m_Project.ProjectFiles.OutputFiles.SystemCameraCalFilePath, true);
            }
            catch (Exception ex)
            {

                string message = "Could not copy new camera calibration file to system path: " + ex.Message;
                m_Dialogues.ShowInformationDialogue(message, s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);
                LogCalibrationInformation(message);
                return;
            }
            LogCalibrationInformation($"New calibration file written to {m_Project.ProjectFiles.OutputFiles.SystemCameraCalFilePath}");


            m_Dialogues.ShowInformationDialogue("Camera calibration file sucessfully updated.",
                s_AppInfo.DialogueTitle, DialogueServices.MessageType.Information);
            // Later calibrations in this session generate their new file from the system file just
            // written.
            m_CurrentCameraCalFilePath = m_Project.ProjectFiles.OutputFiles.SystemCameraCalFilePath;

            if (m_Dialogues.ShowYesNoDialogue("Save the project?",
                s_AppInfo.DialogueTitle, "Yes", "No"))
            {
                if (!SaveTheProject(out error))
                {
                    LogCalibrationInformation($"Error trying to update the project file ({error}).");
                }
                else
                {
                    LogCalibrationInformation("Project file updated.");
                }
            }


            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_Project.ProjectFiles.OutputFiles.CalibrationReportBaseFilePath));
            }
            catch (Exception ex)
            {
                string message = "Could not create folder for calibration report file: " + ex.Message;
                m_Dialogues.ShowInformationDialogue(message, s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);
                LogCalibrationInformation(message);
                return;
            }

            // The result is not checked; if reading fails, the serial number stays empty and the
            // report is still written with it.
            ReadCameraSerialNumber(m_Project.ProjectFiles.InputFiles.OriginalCameraCalFilePath, out var cameraSerialNumber, out var _);

            // The report is passed the session's first mismatch, which is null only if no
            // calibration has succeeded yet; at this point one has.
            if (!calibrator.WriteCalibrationReport(
                m_Project.ProjectFiles.OutputFiles.CalibrationReportBaseFilePath.AppendToFileName(fileDateTimeTag),
                cameraSerialNumber, m_FirstCalibrationMismatch, out error))
            {
                m_Dialogues.ShowInformationDialogue("Could not write calibration report file: " + error,
                    s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);
            }
            else
            {
                LogCalibrationInformation("Calibration report written to " +
                    m_Project.ProjectFiles.OutputFiles.CalibrationReportBaseFilePath.AppendToFileName(fileDateTimeTag) + ".");
            }




        }

        /// <summary>
        /// Builds a new calibrator from the pose file using the current base offsets and attaches
        /// it to every image point. Distances are recomputed only for points whose XY is set; the
        /// photo panel is then refreshed with the current set, which needs a valid
        /// m_CurrentDataSetIndex.
        /// </summary>
        private bool UpdateCalibration(out string errorMessage)
        {
            var calibrator = new BoresightCalibrator(m_Project.ProjectFiles.InputFiles.PoseFilePath);
            if (!calibrator.InitialiseForIndividualDistanceCalculations(m_BaseCalibrationOffsets, out errorMessage))
            {
                return false;
            }

            foreach (var dataSet in m_Project.XYZDataSets)
            {
                foreach (var imagePoint in dataSet.ImagePoints)
                {
                    imagePoint.Calibrator = calibrator;
                    if (imagePoint.HasXYSet)
                    {
                        imagePoint.SetDistance(dataSet.ScanPoint);
                    }
                }
            }

            PhotoImagesVM.UpdateCalibrator(calibrator);
            PhotoImagesVM.ChangeDataSet(m_Project.XYZDataSets[m_CurrentDataSetIndex]);


            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Returns false only when the backup folder cannot be created. A failed copy is reported
        /// and logged but still returns true.
        /// </summary>
        private bool CreateFirstCalibrationBackup()
        {
            string firstCalibrationFileDirectoryPath = Path.GetDirectoryName(
                m_Project.ProjectFiles.OutputFiles.CameraCalBackupBaseFilePath);

            if (!Directory.Exists(firstCalibrationFileDirectoryPath))
            {
                try
                {
                    Directory.CreateDirectory(firstCalibrationFileDirectoryPath);
                }
                catch (Exception ex)
                {
                    m_Dialogues.ShowInformationDialogue("Could not create folder for camera calibration file backup: " + ex.Message,
                        s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);
                    return false;
                }
            }

            string firstCalibrationFilePath = Path.Combine(firstCalibrationFileDirectoryPath, "camera_cal_first.json");
            // The copy happens only while no backup exists and never overwrites, so the backup
            // keeps the calibration from before the first update, even across later sessions.
            if (!File.Exists(firstCalibrationFilePath))
            {
                try
                {
                    File.Copy(m_Project.ProjectFiles.InputFiles.OriginalCameraCalFilePath, firstCalibrationFilePath, false);
                }
                catch (Exception ex)
                {
                    string message = "Could not backup first camera calibration file: " + ex.Message;
                    m_Dialogues.ShowInformationDialogue(message, s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);
                    LogCalibrationInformation(message);
                }
            }

            return true;
        }

        /// <summary>
        /// On any failure the serial number is left empty and errorMessage says why. A non-empty
        /// message from the JSON reader is treated as failure before the result is checked for
        /// null, and the metadata and hardware sections must both be present.
        /// </summary>
        private bool ReadCameraSerialNumber(string cameraCalFilePath, out string cameraSerialNumber, out string errorMessage)
        {
            cameraSerialNumber = "";

            try
            {
                CameraCalibrationFile calibrationFile = GarviTor.General.JsonUtilities.JsonFileIO<CameraCalibrationFile>
                    .ReadFromFile(cameraCalFilePath, "camera calibration", out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return false;
                }

                if (calibrationFile == null)
                {
                    errorMessage = $"Could not read from the camera calibration file.";
                    return false;
                }

                if (calibrationFile.MetaData == null)
                {
                    errorMessage = $"Could not find the Metadata in the camera calibration file.";
                    return false;
                }

                if (calibrationFile.MetaData.Hardware == null)
                {
                    errorMessage = $"Could not find the Hardware information in the camera calibration file.";
                    return false;
                }

                cameraSerialNumber = calibrationFile.MetaData.Hardware.CameraSerialNumber;

                return true;
            }
            catch (Exception e)
            {
                errorMessage = $"Unable to read camera calibration file ({e.Message}).";
                return false;
            }


        }

        /// <summary>
        /// Asks for a path only when none is known yet; cancelling the dialogue leaves the path
        /// empty and the save fails. A placeholder-only project is saved as a project-files file,
        /// so the placeholder set is never written; on reload, LoadInputFile creates it again.
        /// </summary>
        private bool SaveTheProject(out string errorMessage)
        {
            if (string.IsNullOrEmpty(m_ProjectFilePath))
            {
                var config = WindowsServiceConfigFactory.CreateFileDialogConfig(false,
                    true, false, CalibrationProject.ProjectFileFilter);

                string projectFilePath = "";
                // The callback fills projectFilePath only when a file is chosen, so an empty value
                // means the dialogue was cancelled.
                WindowsServiceFactory.CreateFileDialogService(config, (path) => projectFilePath = path).ShowDialog();
                if (string.IsNullOrEmpty(projectFilePath))
                {
                    errorMessage = "No project file selected to write to.";
                    m_Dialogues.ShowInformationDialogue("Project not saved.", s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);
                    return false;
                }
                m_ProjectFilePath = projectFilePath;
            }

            if (ContainsOnlyDummySet(m_Project))
            {
                if (!CalibrationProjectFilesFile.WriteToFileFromProject(m_ProjectFilePath, m_Project, out errorMessage))
                {
                    m_Dialogues.ShowInformationDialogue(errorMessage, s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);
                    return false;
                }
                return true;
            }

            if (!m_Project.WriteToFile(m_ProjectFilePath, out errorMessage))
            {
                m_Dialogues.ShowInformationDialogue(errorMessage, s_AppInfo.DialogueTitle, DialogueServices.MessageType.Warning);
                return false;
            }



            return true;

        }

        /// <summary>
        /// Returns null when the project has no data sets; otherwise it returns every image point
        /// that has both X and Y across all sets, skipping points with only one coordinate.
        /// </summary>
        private IEnumerable<Point> GetAllSelectedXYs()
        {
            if (m_Project.XYZDataSets.IsNullOrEmpty())
            {
                return null;
            }

            var points = new List<Point>();
            foreach (var dataSet in m_Project.XYZDataSets)
            {
                if (!dataSet.ImagePoints.IsNullOrEmpty())
                {
                    foreach (var imagePoint in dataSet.ImagePoints)
                    {
                        if (imagePoint.X != null)
                        {
                            if (imagePoint.Y != null)
                            {
                                points.Add(new Point(imagePoint.X.Value, imagePoint.Y.Value));
                            }
                        }
                    }
                }
            }

            return points;
        }

        /// <summary>
        /// After the tab index is stored, the shared button and information panels are switched to
        /// that tab's settings. Only tab 0 also notifies the scan view model.
        /// </summary>
        private void TabChanged(int activeTab)
        {
            m_ActiveTab = activeTab;
            TabButtonSettingsChanged();
            InformationSettingsChanged();


            if (m_ActiveTab == 0)
            {
                ThreeDScanVM.TabChanged();
            }
        }

        private void TabButtonSettingsChanged()
        {
            // The int index is cast to TabIndex, so it must match one of the enum's values to find
            // a dictionary entry.
            TabButtonPanelVM.ActiveButtonSettings = m_TabButtonSettings[(TabIndex)m_ActiveTab];
        }

        private void InformationSettingsChanged()
        {
            InformationPanelVM.ActiveInformationSettings = m_TabInformationTexts[(TabIndex)m_ActiveTab];
        }

        /// <summary>
        /// Appends one line with an HHmmss prefix, creating the log folder if needed. Any exception
        /// is swallowed, so logging can never stop a calibration or a load.
        /// </summary>
        private void LogCalibrationInformation(string message)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_LogFilePath));

                string fileMessage = $"{DateTime.Now:HHmmss}: {message}";
                using (var fileStream = new StreamWriter(m_LogFilePath, true))
                {
                    fileStream.WriteLine(fileMessage);
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// The close is never cancelled; if a project is loaded, the user is only offered a save,
        /// and a failed save does not keep the window open.
        /// </summary>
        private void WindowClosing(CancelEventArgs e)
        {
            if (m_Project == null)
            {
                return;
            }

            if (m_Dialogues.ShowYesNoDialogue("Save the project?",
                s_AppInfo.DialogueTitle, "Yes", "No"))
            {
                SaveTheProject(out string _);
            }
        }
    }
}
