/*
 * Shows a scan point cloud in a 3D viewer so that the user can pick an XYZ coordinate for each
 * calibration data set, and can open a side viewer that shows a 2D slice through the cloud. A file
 * is read on a background task, which also collects the 16-bit intensity range, and the cloud is
 * then shown top-down with greyscale intensity colouring that the sliders can adjust. Picking mode
 * hooks click handlers onto the viewers' selection events, the 'Use Point' button writes the
 * picked point into the selected data set, and StopSelection unhooks them again. Help text and the
 * two action buttons are driven through the shared settings objects given to the constructor, and
 * InitialiseDataPointSet must supply the data sets before any member that indexes
 * SelectedXYZPoints runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GarviTor.Utilities.WPF.ViewModels;
using GarviTor.WPF.ControlUtilities;
using GarviTor.WPF.Dialogues;
using GarviTor.WPF.MVVMComponents;
using MathsLib;
using PointsLib;
using PointsLib.CAD;
using PointsLib.Monitoring;
using UserInterfaceLibrary._3DViewer;
using UserInterfaceLibrary._3DViewer.Layers;
using UserInterfaceLibrary.Graphics;
using UserInterfaceLibrary.Progress;
using Utilities.ProgressUpdater;
using Utilities.ProgressUpdater.Interfaces;
using Vision.CameraCalibrator.Common;
using Vision.CameraCalibrator.Common.Settings;

namespace Vision.CameraCalibrator.ViewModels;

public class ThreeDScanViewModel : ViewModel, IDisposable
{
    /// <summary>
    /// Holds the help text that was showing when profile mode started, so that leaving profile mode
    /// can put it back; it is empty at other times.
    /// </summary>
    private string m_TemporaryInformationText = string.Empty;

    /// <summary>
    /// Intensity colouring maps the lower limit to black and the upper limit to white.
    /// </summary>
    private static readonly Color s_MinimumGreyScale = Color.FromArgb(0, 0, 0);
    private static readonly Color s_MaximumGreyScale = Color.FromArgb(255, 255, 255);

    /// <summary>
    /// Static readonly fields initialise in textual order, so this text must stay above the
    /// new-point help texts that append it. The interpolated button captions are constants, so
    /// their position does not matter.
    /// </summary>
    private static readonly
        string s_PointPickedForThisDataSetHelp = $"Click the '{s_EditPoint}' button to repick the XYZ for the current point.{Environment.NewLine}" +
                                                 $"To rename a data set for a scan point, select it then right-click and choose 'Rename'." +
                                                 $"{Environment.NewLine}" +
                                                 $"To remove a data set for a scan point, select it then right-click and choose 'Delete'.{Environment.NewLine}" +
                                                 $"Click the '{s_ProfileButton}' button to create a 2D slice through the data.";

    private static readonly string s_HelpDuringProfileSlicer =
        $"Select a point in the scan and drag the mouse to draw a line and create a profile." +
        $"{Environment.NewLine}Click again to redraw the line until satisfied with the created profile." +
        $"{Environment.NewLine}To end the profile creation and return to point picking deselect the '{s_ProfileButton}' button.";

    private static readonly string s_NewPointHelpBeforeImagesPicked = "Select associated points in the images in the Images tab." +
                                                                      Environment.NewLine + s_PointPickedForThisDataSetHelp;

    private static readonly
        string s_NewPointHelpAfterImagesPicked = $"Start a new data set or edit an existing set.{Environment.NewLine}{s_PointPickedForThisDataSetHelp}";

    private static readonly string s_SelectionModeHelp =
        "Find the point in the scan to be picked in the images." +
        $"{Environment.NewLine}Mouse controls: click left to select, hold left to rotate, hold right to pan, wheel to zoom." +
        $"{Environment.NewLine}Use toolbar buttons to change view.{Environment.NewLine}After selecting a point, click the '{s_UsePoint}' button to add to the list.";

    /// <summary>
    /// Relies on s_SelectionModeHelp being declared above it, for the same textual-order reason.
    /// </summary>
    private static readonly string s_SelectionModeWithAbortHelp = s_SelectionModeHelp + Environment.NewLine +
                                                                  $"Click on the '{s_AbortSelection}' button to cancel editing.";

    private const double s_DefaultZoomLevel = 1.0;
    /// <summary>
    /// Point sizes run from 0.2 to 3.0 in steps of 0.2, starting at 0.7. From 0.7, nine increases
    /// give about 2.5, 2.7 and 2.9, and the next step of about 3.1 is clamped to 3.0. Going down,
    /// 0.7 gives 0.5, then 0.3, and the step to about 0.1 is clamped to 0.2.
    /// </summary>
    private const float s_MinimumPointCloudPointSize = 0.2f;
    private const float s_PointCloudPointSizeIncrement = 0.2f;
    private const float s_MaximumPointCloudPointSize = 3.0f;
    private const float s_DefaultPointCloudPointSize = 0.7f;
    /// <summary>
    /// Grid length strings bound to the profile viewer's column: "0" hides it and "3*" gives it
    /// three star shares of the width.
    /// </summary>
    private const string s_ProfileViewerCollapsedSize = "0";
    private const string s_ProfileViewerExpandedSize = "3*";

    private static readonly Cursor s_DefaultCursor = Cursors.Arrow;

    private const string s_UsePoint = "Use Point";
    private const string s_EditPoint = "Edit XYZ";
    private const string s_AbortSelection = "Abort Edit";
    private const string s_DialogueTitle = "Scan Point Editor";
    private const string s_ProfileButton = "Profile";

    /// <summary>
    /// Used both for the profile viewer's point layer and for the marker layer added to the main
    /// view. Lookups in the main view by this name find the marker layer.
    /// </summary>
    private const string s_ProfileLayerName = "ProfileSlicer";

    /// <summary>
    /// Callbacks into the host. All but m_AddDummyDataSet are invoked with ?., so they may be null.
    /// </summary>
    private readonly Action m_AddDummyDataSet;
    private readonly Action<int> m_OnScanIndexChanged;
    private readonly Action m_OnSelectedPointsChanged;
    private readonly Action<bool> m_OnPickingPointsChanged;
    private readonly Action m_OnXYZFirstSet;
    private readonly Action m_OnXYZChanged;
    private readonly Action<bool> m_OnProfileSlicerChange;

    private readonly CalibratorSettings m_CalibratorSettings;
    /// <summary>
    /// Shared help-text holder. This class reads and overwrites its InformationText to show the
    /// help for the current mode.
    /// </summary>
    private InformationSettings m_SetInformationText;
    /// <summary>
    /// Button1 carries 'Use Point'. Button2 carries either 'Edit XYZ' or 'Abort Edit'.
    /// </summary>
    private TwoButtonSettings? m_ButtonSettings;

    /// <summary>
    /// Set by intensity colouring and cleared by height colouring. It decides whether the intensity
    /// controls are visible and how a newly loaded profile is coloured.
    /// </summary>
    private bool m_PointsColouredByIntensity;
    /// <summary>
    /// Intensity range of the loaded data, found in LoadDataAsync. It stays 0..0 until a file has
    /// been read.
    /// </summary>
    private ushort m_MinimumIntensityFromData;
    private ushort m_MaximumIntensityFromData;

    private float m_PointCloudPointSize = s_DefaultPointCloudPointSize;
    private float m_ProfilePointCloudPointSize = s_DefaultPointCloudPointSize;

    /// <summary>
    /// Manual slider limits, in the 0..65535 range of UpperIntensityLimit, so they fit in a ushort
    /// when cast for colouring.
    /// </summary>
    private int m_LowerIntensity;
    private int m_UpperIntensity;
    /// <summary>
    /// Index into SelectedXYZPoints. Only some members guard against -1 or an out-of-range value.
    /// </summary>
    private int m_SelectedXYZPointsIndex;
    private bool m_PickingPoint;
    private I3DCoordinate? m_SelectedPoint;
    private bool m_DisposedValue;
    /// <summary>
    /// The cameras are created in InitialiseViewer and InitialiseProfileViewer. OnCameraChange
    /// refreshes the matching viewer.
    /// </summary>
    private ICamera m_Camera = default!;
    private ICamera m_ProfileCamera = default!;

    private IPointViewLayer m_PointLayer = default!;
    private IPointViewLayer m_ProfilePointLayer = default!;
    private ProgressUpdaterManager? m_ProgressUpdaterManager;
    /// <summary>
    /// The calibration help currently appended to the information text, kept so it can be removed
    /// or appended again after the text is replaced.
    /// </summary>
    private string? m_CalbrationButtonHelp;

    public IViewPortControl Viewer { get; private set; } = default!;

    public IViewPortControl ProfileViewer { get; private set; } = default!;

    public IViewable<IPoint3DViewModel>? View { get; set; }

    public IViewable<IPoint3DViewModel>? ProfileView { get; set; }

    public LoadingProgressViewModel LoadingProgressVM { get; private set; }

    public string ProfileViewerWidth { get; set; } = s_ProfileViewerCollapsedSize;

    /// <summary>
    /// Shows the picked point to two decimal places, for example "X:1.50   Y:-2.25   Z:0.00", or an
    /// empty string when nothing is picked.
    /// </summary>
    public string XYZDisplay => m_SelectedPoint == null ? "" : $"X:{m_SelectedPoint.X:f2}   Y:{m_SelectedPoint.Y:f2}   Z:{m_SelectedPoint.Z:f2}";

    public ObservableCollection<XYZPointDataSet> SelectedXYZPoints { get; private set; }

    public int SelectedXYZPointsIndex
    {
        get => m_SelectedXYZPointsIndex;
        // A negative value, such as the -1 a list sends when nothing is selected, skips every
        // update except the notification. A non-negative value must be a valid index, or the
        // lookup throws.
        set
        {
            m_SelectedXYZPointsIndex = value;
            if (m_SelectedXYZPointsIndex >= 0)
            {
                // To update information about the current scan position when changed.
                m_OnScanIndexChanged?.Invoke(m_SelectedXYZPointsIndex);

                // Don't trigger if there hasn't been any points set
                if (SelectedXYZPoints[m_SelectedXYZPointsIndex].ScanPoint.HasBeenSet)
                {
                    SetEditPointButton();
                }
                else
                {
                    ClearEditPointButton();
                }

                // Ignore the selected point index while picking points as this will be a problem
                // when the currently added point gets selected automatically and the name is inaccessible
                XYZPointSelectorEnabled = AllowPopupForDataSet();
            }
            
            NotifyPropertyChanged(nameof(SelectedXYZPointsIndex));
        }
    }

    private bool m_XYZPointSelectorEnabled = true;

    /// <summary>
    /// Each get builds a new command instance, so a binding gets whichever instance it read.
    /// </summary>
    public Command<KeyEventArgs> XYZListPreviewKeyUpCommand => new(XYZListPreviewKeyUp);

    public Command RenamePointCommand => new(RenamePoint);

    public Command DeleteXYZCommand => new(DeleteXYZ);

    public bool XYZPointSelectorEnabled
    {
        get => m_XYZPointSelectorEnabled;
        set
        {
            m_XYZPointSelectorEnabled = value;
            NotifyPropertyChanged(nameof(XYZPointSelectorEnabled));
        }
    }
        
    /// <summary>
    /// True from StartPicking until StopSelection. Handlers only offer 'Use Point' while it is
    /// true.
    /// </summary>
    public bool IsPickingPoints
    {
        get => m_PickingPoint;
        private set
        {
            m_PickingPoint = value;
            NotifyPropertyChanged(nameof(IsPickingPoints));
        }
    }

    public ICommand TopDownViewCommand => new Command(SetTopDownView);

    public ICommand BottomUpViewCommand => new Command(SetBottomUpView);

    public ICommand LeftViewCommand => new Command(SetLeftView);

    public ICommand RightViewCommand => new Command(SetRightView);

    public ICommand FrontViewCommand => new Command(SetFrontView);

    public ICommand BackViewCommand => new Command(SetBackView);

    public ICommand ResetViewCommand => new Command(ResetView);

    public ICommand ColourByIntensityCommand => new Command(ColourByIntensity);

    public ICommand ColourByHeightCommand => new Command(ColourByHeight);

    public ICommand IncreasePointSizeCommand => new Command(IncreasePointSize);

    public ICommand DecreasePointSizeCommand => new Command(DecreasePointSize);

    public ICommand IncreaseProfilePointSizeCommand => new Command(IncreaseProfilePointSize);

    public ICommand DecreaseProfilePointSizeCommand => new Command(DecreaseProfilePointSize);

    public ICommand CloseProfileViewerCommand => new Command(CloseProfileViewer);

    public bool ViewerVisible { get; set; }

    public bool DataLoaded { get; set; }

    public bool ProfileViewerLoaded { get; set; }

    /// <summary>
    /// SliderWidth and UpperIntensityLimit feed the pixel maths in SetIntensityLimitTextPositions.
    /// 65535 is the largest 16-bit intensity.
    /// </summary>
    public int SliderWidth { get; } = 260;

    public double UpperIntensityLimit { get; } = 65535;

    public int IntensityLabelFontSize { get; } = 10;

    /// <summary>
    /// Visible only once a file has loaded and intensity colouring is active.
    /// </summary>
    public Visibility IntensityControlVisibility => DataLoaded && m_PointsColouredByIntensity ? Visibility.Visible : Visibility.Collapsed;

    public int LowerIntensity
    {
        get => m_LowerIntensity;
        // Each slider move starts a background recolour and moves the value label. When auto is
        // on, ColourPointsByIntensity still uses the data range.
        set
        {
            m_LowerIntensity = value;
            NotifyPropertyChanged(nameof(LowerIntensity));
            NotifyPropertyChanged(nameof(LowerIntensityText));
            ColourByIntensity();
            SetIntensityLimitTextPositions();
        }
    }

    public int UpperIntensity
    {
        get => m_UpperIntensity;
        set
        {
            m_UpperIntensity = value;
            NotifyPropertyChanged(nameof(UpperIntensity));
            NotifyPropertyChanged(nameof(UpperIntensityText));
            ColourByIntensity();
            SetIntensityLimitTextPositions();
        }
    }

    /// <summary>
    /// The sliders are locked while the automatic data range is in use.
    /// </summary>
    public bool IntensitySliderEnabled => !m_AutoIntensitySelected;

    public Thickness LowerIntensityMargin { get; set; }

    public Thickness UpperIntensityMargin { get; set; }

    public string LowerIntensityText => m_LowerIntensity.ToString();

    public string UpperIntensityText => m_UpperIntensity.ToString();

    private bool m_AutoIntensitySelected = true;

    public bool AutoIntensitySelected
    {
        get => m_AutoIntensitySelected;
        set
        {
            m_AutoIntensitySelected = value;
            NotifyPropertyChanged(nameof(AutoIntensitySelected));
            // Worked out before SetSliderToDataLimits overwrites the limits, so it records whether
            // the manual limits differed from the data range. For example, manual 100..4000
            // against data 50..60000 recolours in either direction. If the limits already match
            // the data, the colours would not change, so the recolour is skipped.
            var needsColourUpdating = m_LowerIntensity != m_MinimumIntensityFromData || m_UpperIntensity != m_MaximumIntensityFromData;
            if (m_AutoIntensitySelected)
            {
                SetSliderToDataLimits();
            }

            if (needsColourUpdating)
            {
                ColourByIntensity();
            }
                
            NotifyPropertyChanged(nameof(IntensitySliderEnabled));
        }
    }

    public Cursor ViewerCursor { get; set; } = s_DefaultCursor;

    public Cursor ProfileViewerCursor { get; set; } = s_DefaultCursor;

    private bool m_IsProfileSelected;

    public bool IsProfileSelected
    {
        get => m_IsProfileSelected;
        // With no view model, only the flag and the notifications change. Turning the mode on
        // clears selections and buttons, switches the main view to drag-a-line selection at the
        // configured width, and routes selections to HandleProfileSelection. Turning it off
        // reverses each of those steps, restores the edit button if the current set has an XYZ,
        // and reports the picking state to the host.
        set
        {
            m_IsProfileSelected = value;
            if (View?.Model != null)
            {
                if (m_IsProfileSelected)
                {
                    View.Model.ClearSelectedPoints();
                    ClearAllButtons();
                    View.Model.ProfileSelectionModeOn(selectionWidth: m_CalibratorSettings.DefaultProfileWidth);
                    View.Model.PointSelectionUpdated += HandleProfileSelection;
                    // Saved before the text is overwritten, so that turning the mode off can
                    // restore it.
                    m_TemporaryInformationText = m_SetInformationText.InformationText;
                    m_SetInformationText.InformationText = s_HelpDuringProfileSlicer;
                }
                else
                {
                    View.Model.RestoreDefaultSelectionMethod(false);
                    View.Model.PointSelectionUpdated -= HandleProfileSelection;
                    View.Model.ClearSelectedPoints();
                    if (SelectedXYZPoints[m_SelectedXYZPointsIndex].ScanPoint.HasBeenSet)
                    {
                        SetEditPointButton();
                    }
                        
                    // Reports the current IsPickingPoints, which StartPicking has not yet set when
                    // it turns profile mode off.
                    m_OnPickingPointsChanged?.Invoke(IsPickingPoints);
                    m_SetInformationText.InformationText = m_TemporaryInformationText;
                    m_TemporaryInformationText = string.Empty;
                }
            }

            NotifyPropertyChanged(nameof(IsProfileSelected));
            m_OnProfileSlicerChange?.Invoke(m_IsProfileSelected);
        }
    }

    /// <summary>
    /// The viewer control is built here, before any file is loaded, so a binding has a control to
    /// host. The information text starts empty.
    /// </summary>
    public ThreeDScanViewModel(
        CalibratorSettings calibratorSettings,
        InformationSettings informationSettings,
        TwoButtonSettings? buttonSettings,
        Action addDummyDataSet,
        Action<int> onScanIndexChanged,
        Action onSelectedPointsChanged,
        Action<bool> onPickingPointsChanged,
        Action onXYZFirstSet,
        Action onXYZChanged,
        Action<bool> onProfileSlicerChange)
    {
        // These should never change for a given session
        m_CalibratorSettings = calibratorSettings;
        m_SetInformationText = informationSettings;
        m_ButtonSettings = buttonSettings;
        m_AddDummyDataSet = addDummyDataSet;
        m_OnScanIndexChanged = onScanIndexChanged;
        m_OnSelectedPointsChanged = onSelectedPointsChanged;
        m_OnPickingPointsChanged = onPickingPointsChanged;
        m_OnXYZFirstSet = onXYZFirstSet;
        m_OnXYZChanged = onXYZChanged;
        m_OnProfileSlicerChange = onProfileSlicerChange;
            
        m_ProgressUpdaterManager = new ProgressUpdaterManager();
        LoadingProgressVM = new LoadingProgressViewModel(m_ProgressUpdaterManager);

        InitialiseViewer();
        m_SetInformationText.InformationText = "";
    }

    /// <summary>
    /// The collection is kept by reference, so replacements written into it here reach the caller's
    /// collection. The selector state is then worked out for the current index.
    /// </summary>
    public void InitialiseDataPointSet(ObservableCollection<XYZPointDataSet> xyzDataSets)
    {
        SelectedXYZPoints = xyzDataSets;

        NotifyPropertyChanged(nameof(SelectedXYZPoints));
        XYZPointSelectorEnabled = AllowPopupForDataSet();
    }

    /// <summary>
    /// Selects the last entry, taken to be the new one, and enters picking mode. StartPicking does
    /// nothing until a file has loaded.
    /// </summary>
    public void UpdateWhenNewPointAdded()
    {
        NotifyPropertyChanged(nameof(SelectedXYZPoints));
        SelectedXYZPointsIndex = SelectedXYZPoints.Count - 1;
        NotifyPropertyChanged(nameof(SelectedXYZPointsIndex));
        StartPicking();
    }

    /// <summary>
    /// Re-enabling does not simply set true: the selector is enabled only if the selected set has a
    /// non-blank name.
    /// </summary>
    public void SetWhetherXYZPointSelectorDisabled(bool disabled)
    {
        if (disabled)
        {
            XYZPointSelectorEnabled = false;
        }
        else
        {
            XYZPointSelectorEnabled = AllowPopupForDataSet();
        }
    }

    /// <summary>
    /// Replaces the help text, so any active calibration help is appended again afterwards.
    /// </summary>
    public void NewDataSetButtonAvailable()
    {
        m_SetInformationText.InformationText = s_NewPointHelpAfterImagesPicked;
        AppendCalibrationButtonHelpIfActive();
    }

    /// <summary>
    /// A load failure shows an alert and returns, leaving the existing view as it was. On success
    /// the layer is coloured before the view model is built, the view zooms to the extent and turns
    /// top-down, and DataLoaded is raised. The final check indexes SelectedXYZPoints at the current
    /// index, so data sets must be initialised first.
    /// </summary>
    public async void ViewDataFromFile(string filePath)
    {
        var pointProvider = GenericPointProviderFactory.CreateGenericPointProvider<IMonitorable>();
        try
        {
            pointProvider.PointSource = await LoadDataAsync(filePath);
        }
        catch (Exception exception)
        {
            ApplicationDialogueService.AppDialogues.ShowInformationDialogue($"Cannot load point cloud file: {exception.Message}",
                s_DialogueTitle, DialogueServices.MessageType.Alert);
            return;
        }

        // The file path serves as the layer name.
        m_PointLayer = ViewLayerFactory.CreateViewLayerForPoints(filePath, pointProvider);
        List<IPointViewLayer> layers = [m_PointLayer];

        // m_AutoIntensitySelected starts true, so the first colouring uses the range found while
        // loading.
        ColourPointsByIntensity();

        Viewer.ViewModel = Viewer3DViewModel.Create(layers);

        View = (IViewable<IPoint3DViewModel>)Viewer.View;

        View!.ZoomToExtent();
        View.Paint();

        SetTopDownView();

        Viewer.RefreshView();
            
        ViewerVisible = true;

        NotifyPropertyChanged(nameof(ViewerVisible));

        DataLoaded = true;
        NotifyPropertyChanged(nameof(DataLoaded));
        NotifyPropertyChanged(nameof(IntensityControlVisibility));

        if (SelectedXYZPoints[SelectedXYZPointsIndex].ScanPoint.HasBeenSet)
        {
            SetEditPointButton();
        }

        m_OnPickingPointsChanged?.Invoke(IsPickingPoints);
    }

    /// <summary>
    /// Removes the previously appended message first, so repeated calls do not pile up. Calling
    /// with "A" and then "B" leaves the base text followed by a new line and "B".
    /// </summary>
    public void SetCalibrationMessage(string calbrationButtonHelp)
    {
        ClearCalibrationMessage(m_CalbrationButtonHelp);
        m_SetInformationText.InformationText += Environment.NewLine + calbrationButtonHelp;
        m_CalbrationButtonHelp = calbrationButtonHelp;
    }

    /// <summary>
    /// Replace removes every occurrence of a new line followed by the given text. The stored
    /// message is cleared even when nothing was given or removed.
    /// </summary>
    public void ClearCalibrationMessage(string? calbrationButtonHelp)
    {
        if (!string.IsNullOrEmpty(calbrationButtonHelp))
            m_SetInformationText.InformationText = m_SetInformationText.InformationText.Replace(Environment.NewLine + calbrationButtonHelp, "");
        m_CalbrationButtonHelp = "";
    }

    private void ColourPointsByIntensity()
    {
        // Does nothing before a file has loaded. Both ranges map onto the same black-to-white
        // scale.
        if (m_PointLayer != null)
        {
            if (m_AutoIntensitySelected)
            {
                m_PointLayer.ColourByIntensity(m_MinimumIntensityFromData, m_MaximumIntensityFromData, s_MinimumGreyScale, s_MaximumGreyScale);
            }
            else
            {
                m_PointLayer.ColourByIntensity((ushort)m_LowerIntensity, (ushort)m_UpperIntensity, s_MinimumGreyScale, s_MaximumGreyScale);
            }
                
            m_PointsColouredByIntensity = true;
            NotifyPropertyChanged(nameof(IntensityControlVisibility));
        }
    }

    private void ColourProfilePointsByIntensity()
    {
        // Skipped until the profile viewer exists. It uses the same range as the main layer, so
        // both views shade a given intensity alike.
        if (ProfileViewerLoaded && m_ProfilePointLayer != null)
        {
            if (m_AutoIntensitySelected)
            {
                m_ProfilePointLayer.ColourByIntensity(m_MinimumIntensityFromData, m_MaximumIntensityFromData, s_MinimumGreyScale, s_MaximumGreyScale);
            }
            else
            {
                m_ProfilePointLayer.ColourByIntensity((ushort)m_LowerIntensity, (ushort)m_UpperIntensity, s_MinimumGreyScale, s_MaximumGreyScale);
            }
        }
    }

    private void InitialiseViewer()
    {
        const GraphicsEngines engine = GraphicsEngines.OpenTK;

        m_Camera = GenericCamera.Factory.CreateCamera();
        // The lambda reads Viewer when the camera changes, so it works even though Viewer is
        // assigned after the camera is handed to the factory.
        m_Camera.OnCameraChange = () =>
        {
            Viewer.RefreshView();
        };

        var viewerFactory = new Viewer3DViewer.Factory().WithCamera(m_Camera);
        var viewPortFactory = new ViewPortFactory(engine);

        Viewer = viewPortFactory.Create(viewerFactory);

        m_Camera.TargetFocused = true;
        m_Camera.SetProjection(ProjectionType.Orthographic);

        View = Viewer.Viewer<IPoint3DViewModel>();
    }

    private void InitialiseProfileViewer()
    {
        const GraphicsEngines engine = GraphicsEngines.OpenTK;

        m_ProfileCamera = GenericCamera.Factory.CreateCamera();
        m_ProfileCamera.OnCameraChange = () =>
        {
            ProfileViewer.RefreshView();
        };
        // Unlike the main camera, the profile camera has rotation locked.
        m_ProfileCamera.Lock(CameraLocks.Rotation);

        var viewerFactory = new Viewer3DViewer.Factory().WithCamera(m_ProfileCamera);
        var viewPortFactory = new ViewPortFactory(engine);

        ProfileViewer = viewPortFactory.Create(viewerFactory);

        m_ProfileCamera.TargetFocused = true;
        m_ProfileCamera.SetProjection(ProjectionType.Orthographic);

        ProfileView = ProfileViewer.Viewer<IPoint3DViewModel>();
        NotifyPropertyChanged(nameof(ProfileViewer));
    }

    private Line3D? m_ProfileLine;
    private Vector3d m_PerpendicularToProfilePlane;

    private void LoadProfileViewerData(List<I3DCoordinate> points)
    {
        // Uses the line the user dragged in the main view. The slice plane contains that line and
        // the current camera direction, and its normal is their normalised cross product.
        m_ProfileLine = View.Model.GetProfileLine();
        var vector = m_ProfileLine!.Vertex2.AsVector3d() - m_ProfileLine!.Vertex1.AsVector3d();
        // For example, a line along +X seen top-down along (0,0,-1) gives (1,0,0)×(0,0,-1) =
        // (0,1,0). Points are then squashed onto the Y of Vertex1, and the profile is an X–Z side
        // view.
        m_PerpendicularToProfilePlane = vector.Cross(m_Camera.GetCameraDirection()).Normalised;

        // Each point is projected in parallel. PLINQ without AsOrdered may return the points in a
        // different order.
        var plotData = PointsLib.PointSetExtensions.AsI3DPointSet(points.AsParallel().Select(x =>
            FlattenPointToPlane(m_ProfileLine, (IMonitorable)x, m_PerpendicularToProfilePlane)));

        // The first call builds the layer and view model. Later calls only swap the point provider
        // of the existing first layer, so the camera and settings survive a redrawn line.
        if (!ProfileViewerLoaded)
        {
            m_ProfilePointLayer = CreateLayer(plotData, s_ProfileLayerName, out var pointProvider);

            var profileViewModel = Viewer3DViewModel.Create([m_ProfilePointLayer]);

            ProfileViewer.ViewModel = profileViewModel;
            profileViewModel.SetDefaultCameraLockBehaviour();

            ProfileView = (IViewable<IPoint3DViewModel>)ProfileViewer.View;
                
            // Painting stays off until colouring is done, so the view is not drawn half-updated.
            ProfileView!.SuppressPaint = true;
        }
        else
        {
            ProfileView!.SuppressPaint = true;

            var pointLayer = (Point3DViewerLayer<IMonitorable>)ProfileView.Model.Layers.First();
            pointLayer.UpdatePointProvider(GenericPointProviderFactory.CreateGenericPointProvider(plotData));
        }

        // Zooms along the plane normal so the flattened slice is seen face-on.
        ProfileView!.ZoomToExtent(m_PerpendicularToProfilePlane);
            
        if(m_PointsColouredByIntensity)
        {
            ColourProfilePointsByIntensity();
        }
        else
        {
            m_ProfilePointLayer.SetColourisation(true, Color.White);
        }

        ProfileView.SuppressPaint = false;
        ProfileView.Paint();
    }

    private IMonitorable FlattenPointToPlane(Line3D profile, IMonitorable point, Vector3d perpendicularUnitVectorToThePlane)
    {
        // Signed distance from the plane: the displacement from Vertex1 to the point, dotted with
        // the unit normal. With normal (0,1,0), Vertex1 at Y=2 and a point at Y=5, the distance is
        // 3, and the point is moved by (0,-3,0) to Y=2.
        var distanceBetweenPointAndLine = profile.Vertex1.DisplacementToPoint(point).Dot(perpendicularUnitVectorToThePlane);

        return (IMonitorable)point.DeepCloneAt(point.TranslateBy(perpendicularUnitVectorToThePlane * distanceBetweenPointAndLine * -1));
    }

    private IPointViewLayer CreateLayer(I3DPointSet<IMonitorable> points, 
        string layerName, out I3DViewerSettablePointProvider<IMonitorable> pointProvider)
    {
        // The provider is also returned through out, for callers that need it; current callers
        // discard it.
        pointProvider = GenericPointProviderFactory.CreateGenericPointProvider(points);
        return ViewLayerFactory.CreateViewLayerForPoints(layerName, pointProvider);
    }

    private async Task<I3DPointSet<IMonitorable>?> LoadDataAsync(string filePath)
    {
        I3DPointSet<IMonitorable>? plotData = null;
        // The reported percentage is number×100/total. For example, 500,000 points out of
        // 2,000,000 gives 25.
        var progressUpdater = m_ProgressUpdaterManager!.CreateNewProgressUpdater(ProgressReportType.Percentage);

        progressUpdater.UpdateProgressText($"Loading point cloud file '{Path.GetFileName(filePath)}'...");
        progressUpdater.Start();

        await Task.Factory.StartNew(() =>
        {
            // Starting the minimum at 65535 and the maximum at 0 lets the first point replace
            // both. If no point is read, the range is left at 65535..0.
            m_MinimumIntensityFromData = ushort.MaxValue;
            m_MaximumIntensityFromData = ushort.MinValue;

            var usingMinimumLock = new object();
            var usingMaximumLock = new object();

            void PointReceived(ushort number)
            {
                progressUpdater.UpdateProgressPercentage((int)(number * 100.0 / PointData.TotalNumberOfPointsInFile));
            }

            // The point count must be read first, because both the skip factor and the progress
            // maths depend on it.
            PointData.ReadNumberOfPointsInFile(filePath);
            const int minPointsToRead = 2000000;
            // Integer division. 5,000,000 points gives 2 and 9,000,000 gives 4. Files under
            // 2,000,000 points give 0, which is raised to 1.
            var skipFactor = PointData.TotalNumberOfPointsInFile / minPointsToRead;
            if (skipFactor <= 0)
                skipFactor = 1;
            
            var loadedData = PointData.LoadFromFile(filePath, skipFactor, out _, PointReceived);

            plotData = PointsLib.PointSetExtensions.AsI3DPointSet(loadedData.Select(point =>
            {
                // Test, lock, then test again: the lock is taken only when a point beats the
                // current extreme. The second test stops a value written meanwhile by another
                // thread from being replaced by a weaker one.
                if (point.Intensity16 < m_MinimumIntensityFromData)
                {
                    lock (usingMinimumLock)
                    {
                        if (point.Intensity16 < m_MinimumIntensityFromData)
                        {
                            m_MinimumIntensityFromData = point.Intensity16;
                        }
                    }
                }

                if (point.Intensity16 > m_MaximumIntensityFromData)
                {
                    lock (usingMaximumLock)
                    {
                        if (point.Intensity16 > m_MaximumIntensityFromData)
                        {
                            m_MaximumIntensityFromData = point.Intensity16;
                        }
                    }
                }

                // Each loaded point becomes a monitoring point that keeps its 16-bit intensity,
                // which the colouring later reads.
                return MonitoringPointFactory.CreateMonitoringPoint(point.X, point.Y, point.Z, point.Intensity16);
            }));
        });

        return plotData;
    }

    private bool AllowPopupForDataSet()
    {
        // Guards both ends of the index. The rename and delete popup is offered only once the
        // selected set has a non-blank name.
        if (m_SelectedXYZPointsIndex < 0 || m_SelectedXYZPointsIndex >= SelectedXYZPoints.Count)
            return false;
            
        return !string.IsNullOrWhiteSpace(SelectedXYZPoints[m_SelectedXYZPointsIndex].ScanPoint.Name);
    }

    private void SetSliderToDataLimits()
    {
        // Writes the fields directly rather than through the properties, so no recolour starts for
        // each limit. The caller decides whether to recolour.
        m_LowerIntensity = m_MinimumIntensityFromData;
        m_UpperIntensity = m_MaximumIntensityFromData;
            
        NotifyPropertyChanged(nameof(LowerIntensity));
        NotifyPropertyChanged(nameof(UpperIntensity));
            
        NotifyPropertyChanged(nameof(LowerIntensityText));
        NotifyPropertyChanged(nameof(UpperIntensityText));
            
        SetIntensityLimitTextPositions();
    }

    private void SetIntensityLimitTextPositions()
    {
        // Maps each limit to a pixel offset across the slider width less 20, minus the label
        // width, plus 5. With a lower limit of 16384 and a 25-pixel label: 16384/65535×240 ≈ 60.0,
        // and 60.0-25+5 gives a left margin of 40. An upper limit of 65535 gives 0-width+5 from
        // the right.
        var usableWidth = SliderWidth - 20;
        var lowerTextWidth = LowerIntensityText.LabelWidth(IntensityLabelFontSize);
        var upperTextWidth = UpperIntensityText.LabelWidth(IntensityLabelFontSize);
            
        var leftMarginSize = (int)(m_LowerIntensity / UpperIntensityLimit * usableWidth - lowerTextWidth + 5);
        var rightMarginSize = (int)Math.Ceiling((UpperIntensityLimit - m_UpperIntensity) / UpperIntensityLimit * usableWidth - upperTextWidth + 5);
            
        LowerIntensityMargin = new Thickness(leftMarginSize, 0, 0, 0);
        NotifyPropertyChanged(nameof(LowerIntensityMargin));
            
        UpperIntensityMargin = new Thickness(0, 0, rightMarginSize, 0);
        NotifyPropertyChanged(nameof(UpperIntensityMargin));
    }

    public void SetTopDownView()
    {
        // The camera looks down the negative Z axis. The other view methods use the opposite or
        // side unit axes in the same way.
        m_Camera.SetDirection(new Vector3d(0, 0, -1));
    }

    public void SetBottomUpView()
    {
        m_Camera.SetDirection(new Vector3d(0, 0, 1));
    }

    public void SetFrontView()
    {
        m_Camera.SetDirection(new Vector3d(1, 0, 0));
    }

    public void SetBackView()
    {
        m_Camera.SetDirection(new Vector3d(-1, 0, 0));
    }

    public void SetLeftView()
    {
        m_Camera.SetDirection(new Vector3d(0, -1, 0));
    }

    public void SetRightView()
    {
        m_Camera.SetDirection(new Vector3d(0, 1, 0));
    }

    public void ResetView()
    {
        // Zooms to the extent before turning top-down, matching the view first shown after
        // loading.
        View!.ZoomToExtent();
        View.Paint();

        SetTopDownView();

        Viewer.RefreshView();
    }

    public void ColourByIntensity()
    {
        // Runs on a background task because the sliders call it on every change. Both viewers are
        // refreshed after recolouring.
        Task.Factory.StartNew(() =>
        {
            ColourPointsByIntensity();
            if (ProfileViewerLoaded)
            {
                ColourProfilePointsByIntensity();
            }

            Viewer.RefreshView();
            if (ProfileViewerLoaded)
            {
                ProfileViewer.RefreshView();
            }
        });
    }

    public void ColourByHeight()
    {
        // This SetColourisation call is what the class uses for height colouring in both viewers.
        // Clearing the flag hides the intensity controls and makes later profile loads use the
        // same colouring.
        m_PointLayer.SetColourisation(true, Color.White);
        if (ProfileViewerLoaded)
        {
            m_ProfilePointLayer.SetColourisation(true, Color.White);
        }

        Viewer.RefreshView();

        if (ProfileViewerLoaded)
        {
            ProfileViewer.RefreshView();
        }

        m_PointsColouredByIntensity = false;
        NotifyPropertyChanged(nameof(IntensityControlVisibility));
    }

    public void TabChanged()
    {
        // Applies DefaultProfileWidth from settings again, but only while profile mode is on.
        if (m_IsProfileSelected)
        {
            View.Model.UpdateProfileWidth(m_CalibratorSettings.DefaultProfileWidth);
        }
    }

    private void IncreasePointSize()
    {
        // Grows only while below the maximum, and clamps the overshoot of the last step.
        if (m_PointCloudPointSize < s_MaximumPointCloudPointSize)
        {
            m_PointCloudPointSize += s_PointCloudPointSizeIncrement;
            if (m_PointCloudPointSize > s_MaximumPointCloudPointSize)
            {
                m_PointCloudPointSize = s_MaximumPointCloudPointSize;
            }
                
            SetPointSize();
        }
    }

    private void DecreasePointSize()
    {
        // Shrinks only while above the minimum, and clamps the undershoot of the last step.
        if (m_PointCloudPointSize > s_MinimumPointCloudPointSize)
        {
            m_PointCloudPointSize -= s_PointCloudPointSizeIncrement;
            if (m_PointCloudPointSize < s_MinimumPointCloudPointSize)
            {
                m_PointCloudPointSize = s_MinimumPointCloudPointSize;
            }
                
            SetPointSize();
        }
    }

    private void IncreaseProfilePointSize()
    {
        // Same stepping and clamps as the main cloud, but kept separately so the two viewers can
        // differ.
        if (m_ProfilePointCloudPointSize < s_MaximumPointCloudPointSize)
        {
            m_ProfilePointCloudPointSize += s_PointCloudPointSizeIncrement;
            if (m_ProfilePointCloudPointSize > s_MaximumPointCloudPointSize)
            {
                m_ProfilePointCloudPointSize = s_MaximumPointCloudPointSize;
            }
                
            SetProfilePointSize();
        }
    }

    private void DecreaseProfilePointSize()
    {
        if (m_ProfilePointCloudPointSize > s_MinimumPointCloudPointSize)
        {
            m_ProfilePointCloudPointSize -= s_PointCloudPointSizeIncrement;
            if (m_ProfilePointCloudPointSize < s_MinimumPointCloudPointSize)
            {
                m_ProfilePointCloudPointSize = s_MinimumPointCloudPointSize;
            }
                
            SetProfilePointSize();
        }
    }

    private void SetPointSize()
    {
        // Does nothing before a view model exists. The stored size is kept either way.
        if (View?.Model != null)
        {
            View.Model.PointSize = m_PointCloudPointSize;
            Viewer.RefreshView();
        }
    }

    private void SetProfilePointSize()
    {
        if (ProfileView?.Model != null)
        {
            ProfileView.Model.PointSize = m_ProfilePointCloudPointSize;
            ProfileViewer.RefreshView();
        }
    }

    private void CloseProfileViewer()
    {
        // The profile viewer is torn down first, and then the marker layer it fed is removed from
        // the main view. The column collapses to zero width afterwards.
        DisposeProfileViewer();
        View.Model.RemoveLayer(s_ProfileLayerName);

        ProfileViewerLoaded = false;
        ProfileViewerWidth = s_ProfileViewerCollapsedSize;
        NotifyPropertyChanged(nameof(ProfileViewerLoaded));
        NotifyPropertyChanged(nameof(ProfileViewer));
        NotifyPropertyChanged(nameof(ProfileViewerWidth));
    }

    private void DisposeProfileViewer()
    {
        // Dropping these references makes the next profile selection rebuild everything through
        // InitialiseProfileViewer.
        m_ProfilePointLayer = null!;
        m_ProfileLine = null!;
        m_PerpendicularToProfilePlane = null!;

        // Unhooked before the layers are removed and the control is disposed. ProfileViewerLoaded
        // is left for the caller to clear.
        ProfileView.Model.PointSelectionUpdated -= HandleProfileClickedPoint;
            
        ProfileView.Model.RemoveAllLayers();
        ProfileView = null;

        ProfileViewer.Dispose();
        ProfileViewer = null;
    }

    private void StartPicking()
    {
        // Picking needs a loaded cloud, so before that the call is a no-op.
        if (!DataLoaded)
        {
            return;
        }

        // Profile mode also listens to the main view's selection events. Turning it off unhooks
        // that handler and restores default selection before click mode starts.
        if (IsProfileSelected)
        {
            IsProfileSelected = false;
        }

        StartPickingMainViewer();

        if (ProfileViewerLoaded)
        {
            StartPickingProfileViewer();
        }

        // The help text is set, then the buttons are cleared, because 'Use Point' appears only
        // after a click.
        m_SetInformationText.InformationText = s_SelectionModeHelp;
        ClearAllButtons();
        IsPickingPoints = true;
        m_OnPickingPointsChanged?.Invoke(true);
    }

    private void StartPickingMainViewer()
    {
        // Switches the main view to single-click selection and routes clicks to
        // HandleClickedPoint. The cross cursor signals picking.
        View.Model.ClickPointSelectionMode();
        View.Model.PointSelectionUpdated += HandleClickedPoint;
        ViewerCursor = Cursors.Cross;
        NotifyPropertyChanged(nameof(ViewerCursor));
    }

    private void StartPickingProfileViewer()
    {
        // The profile view also takes clicks, so a point can be picked in the flattened slice as
        // well.
        ProfileView.Model.ClickPointSelectionMode();
        ProfileView.Model.PointSelectionUpdated += HandleProfileClickedPoint;
        ProfileViewerCursor = Cursors.Cross;
        NotifyPropertyChanged(nameof(ProfileViewerCursor));
    }

    private void StartEditing()
    {
        // The abort button and its help must come after StartPicking, which clears the buttons and
        // overwrites the help text.
        StartPicking();
        SetAbortButton();
        m_SetInformationText.InformationText = s_SelectionModeWithAbortHelp;
    }
        
    private void HandleProfileSelection(object? sender, PointSelectionUpdatedEventArgs e)
    {
        // Ignores empty selections. The profile viewer is created on the first drawn line.
        if (e != null && e.SelectedPoints != null && e.SelectedPoints.Count > 0)
        {
            if (!ProfileViewerLoaded)
            {
                InitialiseProfileViewer();
            }

            LoadProfileViewerData(e.SelectedPoints);

            // ProfileViewerLoaded is still false on the first call, both here and inside
            // LoadProfileViewerData, so the layer-creating branches run exactly once. An empty
            // marker layer is added to the main view, ready for points picked in the profile.
            if (!ProfileViewerLoaded)
            {
                View.Model.AddLayer(CreateLayer(PointsLib.PointSetExtensions.AsI3DPointSet(Enumerable.Empty<IMonitorable>()), 
                    s_ProfileLayerName, out var _));
                ProfileViewerLoaded = true;

                ProfileViewerWidth = s_ProfileViewerExpandedSize;
                    
                NotifyPropertyChanged(nameof(ProfileViewerLoaded));
                NotifyPropertyChanged(nameof(ProfileViewerWidth));
            }
        }
    }

    private void HandleClickedPoint(object? sender, PointSelectionUpdatedEventArgs e)
    {
        if (e != null && e.SelectedPoints != null && e.SelectedPoints.Count > 0)
        {
            // The last selected point is the one kept.
            m_SelectedPoint = e.SelectedPoints.Last();
            NotifyPropertyChanged(nameof(XYZDisplay));

            if (IsPickingPoints)
            {
                SetUsePointButton();

                // A click in the main view clears any marker left by a profile pick and its
                // profile selection, so only one pick stays highlighted.
                if (ProfileViewerLoaded)
                {
                    var profilePointLayer = View.Model.Layers.First(x => x.LayerName == s_ProfileLayerName);
                    if(profilePointLayer.IsSelectionEnabled)
                    {
                        profilePointLayer.IsSelectionEnabled = false;
                        profilePointLayer.ClearSelectedPoints();
                    }
                    ProfileView.Model.ClearSelectedPoints();
                }
            }
        }
    }

    private void HandleProfileClickedPoint(object? sender, PointSelectionUpdatedEventArgs e)
    {
        // Acts only while picking. The point comes from the profile layer, so its coordinates are
        // the flattened ones on the slice plane.
        if (e != null && e.SelectedPoints != null && e.SelectedPoints.Count > 0 && IsPickingPoints)
        {
            SetUsePointButton();

            var point = (IMonitorable)e!.SelectedPoints.Last();

            m_SelectedPoint = point;
            NotifyPropertyChanged(nameof(XYZDisplay));

            var pointProvider = GenericPointProviderFactory.CreateGenericPointProvider(
                PointSetFactory.CreatePointSet(new [] { point }));

            var layer = (Point3DViewerLayer<IMonitorable>)View.Model.Layers.First(x => x.LayerName == s_ProfileLayerName);

            // The marker layer's provider is swapped for a one-point set holding the pick and
            // marked as selected. Painting is suppressed during the swap and then done once.
            View.SuppressPaint = true;
            layer.IsSelectionEnabled = true;
            View.Model.ClearSelectedPoints();
            layer.UpdatePointProvider(pointProvider);
            pointProvider.SelectedPoints = PointSetFactory.CreatePointSet([point]);
            View.SuppressPaint = false;
            View.Paint();
        }
    }

    private void UseClickedPoint()
    {
        // Set coordinates
        if (SelectedXYZPoints[SelectedXYZPointsIndex].ScanPoint.HasBeenSet)
        {
            if (!ApplicationDialogueService.AppDialogues.ShowYesNoDialogue(
                    $"Change the XYZ for {SelectedXYZPoints[SelectedXYZPointsIndex].ScanPoint.Name}?",
                    s_DialogueTitle,
                    "Yes", "No"))
            {
                return;
            }

            var replacementPoint = SelectedXYZPoints[SelectedXYZPointsIndex];
            replacementPoint.ScanPoint.SetXYZ(m_SelectedPoint!.X, m_SelectedPoint.Y, m_SelectedPoint.Z);
            SelectedXYZPoints[SelectedXYZPointsIndex] = replacementPoint;

            m_OnXYZChanged?.Invoke();
        }
        else
        {
            // A new set is offered the name "Point N", where N is one more than the largest N
            // among existing names ending in "Point <digits>". For example, "Point 1", "Point 4"
            // and "Origin" give "Point 5".
            var pointNumber = 1;

            var pointNameNumber = new Regex(@"Point (\d+)$");

            foreach (var xyzPoint in SelectedXYZPoints)
            {
                try
                {
                    // A name that does not match leaves the group empty, so int.Parse throws. A
                    // null name makes Match throw. Either way the catch skips that name.
                    var number = int.Parse(pointNameNumber.Match(xyzPoint.ScanPoint.Name!).Groups[1].Value.Trim());
                    if (number >= pointNumber)
                    {
                        pointNumber = number + 1;
                    }
                }
                catch
                {
                    // ignore
                }
            }

            var newName = $"Point {pointNumber}";
            // Cancelling the name dialogue abandons the pick and leaves picking mode on.
            if (!GetNewPointName(ref newName))
            {
                return;
            }

            var pointDataSet = SelectedXYZPoints[SelectedXYZPointsIndex];
            pointDataSet.ScanPoint.Name = newName;
            pointDataSet.ScanPoint.SetXYZ(m_SelectedPoint!.X, m_SelectedPoint.Y, m_SelectedPoint.Z);
            SelectedXYZPoints[^1] = pointDataSet;
                
            m_OnXYZFirstSet?.Invoke();
        }

        // Setting the index goes through the property setter, which also refreshes the edit button
        // and the selector state.
        SelectedXYZPointsIndex = SelectedXYZPoints.Count - 1;
        StopSelection();
        ClearAllButtons();
        SetEditPointButton();
    }

    /// <summary>
    /// If the current set has no XYZ yet, picking restarts at once, so aborting only ends picking
    /// for sets that already have one.
    /// </summary>
    private void AbortSelection()
    {
        StopSelection();
        ClearAllButtons();

        if (SelectedXYZPoints[m_SelectedXYZPointsIndex].ScanPoint.HasBeenSet)
        {
            SetEditPointButton();
        }
        else
        {
            StartPicking();
        }
    }

    private void StopSelection()
    {
        // Picking can be stopped when images are de-selected but XYZ points not selected
        // so make sure there will be data to display and reinstate point visibilities
        NotifyPropertyChanged(nameof(SelectedXYZPoints));
        NotifyPropertyChanged(nameof(SelectedXYZPointsIndex));
        m_SelectedPoint = null;
        NotifyPropertyChanged(nameof(XYZDisplay));

        m_SetInformationText.InformationText = s_NewPointHelpBeforeImagesPicked;
        AppendCalibrationButtonHelpIfActive();

        ClearAllButtons();
        if (SelectedXYZPointsIndex >= 0 && SelectedXYZPoints[m_SelectedXYZPointsIndex].ScanPoint.HasBeenSet)
        {
            SetEditPointButton();
        }

        // Selection events are unhooked from each open viewer before the host is told that picking
        // has ended.
        IsPickingPoints = false;
        ResetViewer();
        if (ProfileViewerLoaded)
        {
            ResetProfileViewer();
        }

        m_OnPickingPointsChanged?.Invoke(false);
    }

    private void ResetViewer()
    {
        // Puts back the default selection behaviour, stops routing clicks to the picking handler
        // and restores the arrow cursor.
        View.Model.RestoreDefaultSelectionMethod(false);
        View.Model.PointSelectionUpdated -= HandleClickedPoint;
        ViewerCursor = s_DefaultCursor;
        NotifyPropertyChanged(nameof(ViewerCursor));
    }

    private void ResetProfileViewer()
    {
        // Same reset for the profile viewer. It is only called while that viewer exists.
        ProfileView.Model.RestoreDefaultSelectionMethod(false);
        ProfileView.Model.PointSelectionUpdated -= HandleProfileClickedPoint;
        ProfileViewerCursor = s_DefaultCursor;
        NotifyPropertyChanged(nameof(ProfileViewerCursor));
    }

    private void AppendCalibrationButtonHelpIfActive()
    {
        // Re-adds the calibration help after a method has replaced the whole information text.
        if (!string.IsNullOrEmpty(m_CalbrationButtonHelp))
            m_SetInformationText.InformationText += Environment.NewLine + m_CalbrationButtonHelp;
    }

    private void SetEditPointButton()
    {
        // Button2 carries either this edit action or the abort action, and setting one replaces
        // the other.
        m_ButtonSettings.SetButton2(s_EditPoint, StartEditing);
    }

    private void ClearEditPointButton()
    {
        m_ButtonSettings.ClearButton2();
    }

    private void SetUsePointButton()
    {
        // Button1 is used only for 'Use Point'. Clicks show it, and ClearAllButtons and
        // StopSelection clear it.
        m_ButtonSettings.SetButton1(s_UsePoint, UseClickedPoint);
    }

    private void SetAbortButton()
    {
        m_ButtonSettings.SetButton2(s_AbortSelection, AbortSelection);
    }

    private void ClearAllButtons()
    {
        m_ButtonSettings.ClearButton1();
        m_ButtonSettings.ClearButton2();
    }

    private void XYZListPreviewKeyUp(KeyEventArgs e)
    {
        // Pressing Delete in the list does the same as the context menu's Delete.
        if (e.Key == Key.Delete)
        {
            DeleteXYZ();
        }
    }

    private void RenamePoint()
    {
        // The rename is applied to a clone, and the clone replaces the entry. The index is then
        // set again through the setter, so the buttons and selector state refresh for that entry.
        var nameText = SelectedXYZPoints[SelectedXYZPointsIndex].ScanPoint.Name;
        if (!GetNewPointName(ref nameText))
        {
            return;
        }

        var index = SelectedXYZPointsIndex;
        var pointDataSet = SelectedXYZPoints[SelectedXYZPointsIndex].Clone();
        pointDataSet.ScanPoint.Name = nameText;
        SelectedXYZPoints[SelectedXYZPointsIndex] = pointDataSet;
        SelectedXYZPointsIndex = index;
    }

    private bool GetNewPointName(ref string pointName)
    {
        string result;
        // Keeps asking until a non-blank name is given or the user cancels or declines to retry.
        // The ref argument changes only on success.
        while (true)
        {
            if (!ApplicationDialogueService.AppDialogues.ShowTextInputDialogue("Set the name of the point.", s_DialogueTitle, pointName,
                    out result))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(result))
            {
                if (ApplicationDialogueService.AppDialogues.ShowYesNoDialogue("Cannot have empty point name. Try again?", s_DialogueTitle, "Yes", "No"))
                {
                    continue;
                }

                return false;
            }

            break;
        }

        pointName = result;
        return true;
    }

    private void DeleteXYZ()
    {
        // The menu item should be disabled, but leave this here until someone presses ?
        if (SelectedXYZPoints == null || SelectedXYZPointsIndex < 0 || SelectedXYZPointsIndex >= SelectedXYZPoints.Count)
        {
            return;
        }

        if (!ApplicationDialogueService.AppDialogues.ShowYesNoDialogue(
                $"Delete all data for {SelectedXYZPoints[SelectedXYZPointsIndex].ScanPoint.Name}?",
                s_DialogueTitle,
                "Yes", "No"))
        {
            return;
        }

        // If this removes the last entry, the host callback is used to add a placeholder, so that
        // index 0, selected next, has an entry to point to.
        SelectedXYZPoints.RemoveAt(SelectedXYZPointsIndex);
            
        if (SelectedXYZPoints.Count < 1)
        {
            m_AddDummyDataSet?.Invoke();
        }

        SelectedXYZPointsIndex = 0;
        // Tells the host that picking is off and that the list changed.
        m_OnPickingPointsChanged?.Invoke(false);
        m_OnSelectedPointsChanged?.Invoke();
    }

    protected virtual void Dispose(bool disposing)
    {
        // m_DisposedValue makes repeated calls do nothing. Both main-view handlers are unhooked,
        // which does nothing for a handler that was never hooked, before the layers are removed
        // and the control is disposed.
        if (!m_DisposedValue)
        {
            if (disposing)
            {
                // dispose managed state (managed objects)
                View!.Model.PointSelectionUpdated -= HandleClickedPoint;
                View.Model.PointSelectionUpdated -= HandleProfileSelection;
                    
                View!.Model.RemoveAllLayers();
                View = null;

                Viewer.Dispose();
                Viewer = null;

                // The profile viewer is torn down only if it was created.
                if (ProfileViewerLoaded)
                {
                    DisposeProfileViewer();
                }
            }

            m_DisposedValue = true;
        }
    }
        
    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        // Runs the managed cleanup and skips finalisation for this object.
        GC.SuppressFinalize(this);
    }
}
