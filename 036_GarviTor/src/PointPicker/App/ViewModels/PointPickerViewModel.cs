/*
 * Loads control points from an input file, shows them as a grid of rows that can be ticked and as
 * a scatter preview, and on save writes the ticked points to a text file plus a JSON results file
 * at the output path. The constructor checks the paths and the licence first and shuts the
 * application down if either fails. It then runs ReadPoints, SetGridPoints and SetGraphPoints in
 * that order, because each step uses m_PointsList as filled by ReadPoints. Each grid row is handed
 * UpdateGraph, which rebuilds the preview from the rows that are currently ticked. SaveAndQuit is
 * bound to the save command and closes the view only after both files are written.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GarviTor.A2CViewer.CommonWPF.DataObjects;
using static GarviTor.A2CViewer.CommonWPF.Dialogues.A2CViewerDialogueServices;
using GarviTor.Connect.Viewer;
using GarviTor.DataFiles.Files;
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.General.Extensions;
using GarviTor.Licensing.Utilities;
using GarviTor.PointPicker.App.FileHandling;
using GarviTor.PointPicker.App.Views;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Tools.AdjustToControl.Common;
using GarviTor.Tools.PointPicker;
using GarviTor.Utilities.Collections;
using static GarviTor.WPF.Dialogues.DialogueServices;
using GarviTor.WPF.LiveCharts.ViewModels;
using GarviTor.WPF.MVVMComponents;
using LiveCharts;
using Newtonsoft.Json;

namespace GarviTor.PointPicker.App.ViewModels;

/// <summary>
/// Set as the DataContext of PointPickerView, which passes itself in so the view model can close
/// it.
/// </summary>
internal class PointPickerViewModel : ViewModel
{
    #region Private fields

    /// <summary>
    /// Points to adjust to control
    /// </summary>
    private List<ControlPoint> m_PointsList;

    /// <summary>
    /// Full path to the input points file
    /// </summary>
    private readonly string m_ControlPointsInFilePath;

    /// <summary>
    /// Full path to the output file
    /// </summary>
    private readonly string m_ResultsOutputPath;

    /// <summary>
    /// Parent window of the view model
    /// </summary>
    private readonly PointPickerView m_View;

    #endregion

    #region Public properties

    /// <summary>
    /// Points displayed on the grid view
    /// </summary>
    public ObservableCollection<PointProcessingInformation> GridPoints { get; set; }

    /// <summary>
    /// Points displayed on the graph view
    /// </summary>
    public GraphsViewModel GraphPoints { get; private set; }

    /// <summary>
    /// Save button
    /// </summary>
    public ICommand SaveButton => new Command(SaveAndQuit);

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="pointsFile">Points to adjust to control - available in a JSON format (.gs-ref)</param>
    /// <param name="outputPath">Full path to the results output</param>
    /// <param name="view">Calling window</param>
    public PointPickerViewModel(string pointsFile, string outputPath, PointPickerView view)
    {
        //  Checks
        var message = string.Empty;
        // A missing path, or an output path that fails the write check, ends the run before
        // anything is read; the validation message is not included in the dialogue.
        if (string.IsNullOrEmpty(pointsFile) || string.IsNullOrEmpty(outputPath) ||
            !GarviTor.Utilities.FileHandling.FileUtilities.ValidateFileForWriting(outputPath, string.Empty, out message))
        {
            A2CViewerDialogues.ShowInformationDialogue("Application launcher file is missing required information." +
                Environment.NewLine +
                "Cannot continue.",
                m_MessageTitleText, MessageType.Ok);

            // Shutdown only asks the application to exit, so the return is needed to stop the
            // constructor from going on to read points.
            System.Windows.Application.Current.Shutdown(0);
            return;
        }

        //  Licence check
        string candidateLicence = null;
        // The licence is checked against the adjust-to-control tool's feature, not against the
        // point picker's own app info.
        if (!new WibuFeatureLicenceHandler(new AdjustToControlToolInfo(), string.Empty).IsLicenceValid(out message, out candidateLicence))
        {
            A2CViewerDialogues.ShowInformationDialogue(
                "No valid licence found - application will close." +
                Environment.NewLine +
                "Cannot continue.",
                m_MessageTitleText,
                MessageType.Ok);

            System.Windows.Application.Current.Shutdown(0);
            return;
        }

        //  Write the passed data out
        m_ControlPointsInFilePath = pointsFile;
        // These fields are set only after both checks pass, so a view model built on a failed
        // check keeps them null.
        m_ResultsOutputPath = outputPath;

        m_View = view;

        //  Initialise the grid data
        if (!ReadPoints())
        {
            // ReadPoints has already shown its own warning, so the constructor only closes the
            // view here.
            m_View.Close();
            return;
        }
        if (!SetGridPoints())
        {
            m_View.Close();
            return;
        }

        //  Initialise the graph data
        SetGraphPoints(m_PointsList);
    }

    /// <summary>
    /// Constructor for missing file error
    /// </summary>
    /// <param name="errorMessage">Error to display</param>
    public PointPickerViewModel(string errorMessage)
    {
        A2CViewerDialogues.ShowInformationDialogue(errorMessage + Environment.NewLine +
            "Cannot continue.",
            m_MessageTitleText, MessageType.Ok);

        System.Windows.Application.Current.Shutdown(0);
    }    
    #endregion

    #region Command methods

    /// <summary>
    /// First tries to read the input as a control point file; if that read fails, it falls back to
    /// the gs-ref JSON format. It returns false after a warning when neither format gives any
    /// points, when the gs-ref file cannot be read, or when an exception is thrown.
    /// </summary>
    private bool ReadPoints()
    {
        var controlPointFile = new ControlPointFile(m_ControlPointsInFilePath);

        try
        {
            // The empty list is needed by the gs-ref branch, which adds to it; the control point
            // file branch replaces it with the file's own list.
            m_PointsList = new List<ControlPoint>();

            //  Read the data
            if (controlPointFile.Read(out var _))
            {
                m_PointsList = controlPointFile.FileContents.ControlPoints;
                if (CollectionUtilities.IsNullOrEmpty(m_PointsList))
                {
                    A2CViewerDialogues.ShowInformationDialogue(
                        "No control points found in the input file.",
                        m_MessageTitleText, MessageType.Warning);
                    return false;
                }
            }
            else
            {
                //  Otherwise read the gs-ref JSON file
                var gsRefFile = new GsRefJsonFile(m_ControlPointsInFilePath);
                if (!gsRefFile.Read(out var _))
                {
                    A2CViewerDialogues.ShowInformationDialogue(
                        "Could not read control point file. The formatting of the gs-ref file is invalid.",
                        m_MessageTitleText, MessageType.Warning);
                    return false;
                }
            
                if (gsRefFile.FileContents == null ||
                    CollectionUtilities.IsNullOrEmpty(gsRefFile.FileContents.ReferencePoints))
                {
                    A2CViewerDialogues.ShowInformationDialogue(
                        "No control points found in the input file.",
                        m_MessageTitleText, MessageType.Warning);
                    return false;
                }

                //  Populate the list
                foreach (var point in gsRefFile.FileContents.ReferencePoints)
                {
                    var id = point.Name;
                    //  Get the correct XYZ. If primary objective is to adjust to control,
                    //  we read those points directly from the reference point data.
                    //  If it is a registration job, we will read trajectory point data.

                    double x, y, z;
                    // RegistrationInput points take their trajectory coordinates, and every other
                    // point type takes its reference coordinates.
                    if (point.PointType == ReferencePointType.RegistrationInput)
                    {
                        x = point.TrajectoryPointData.X;
                        y = point.TrajectoryPointData.Y;
                        z = point.TrajectoryPointData.Z;
                    }
                    else
                    {
                        x = point.ReferencePointData.X;
                        y = point.ReferencePointData.Y;
                        z = point.ReferencePointData.Z;
                    }

                    var xyz = new GeoXYZDataPoint(x, y, z);

                    // When the file has a global transform, it is combined with each point through
                    // the + operator before the point is stored.
                    if (gsRefFile.FileContents.GlobalTransform != null)
                        xyz += gsRefFile.FileContents.GlobalTransform;

                    m_PointsList.Add(new ControlPoint(id, xyz));
                }
            }
        }
        catch (Exception e)
        {
            A2CViewerDialogues.
                ShowInformationDialogue("Error reading points: " + e.Message, 
                    m_MessageTitleText, MessageType.Warning);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds the whole collection first and assigns it once, then raises the change notification
    /// so the bound grid picks it up. If any one row fails to build, the whole grid is abandoned.
    /// </summary>
    private bool SetGridPoints()
    {
        var gridPoints = new ObservableCollection<PointProcessingInformation>();

        foreach (var point in m_PointsList)
        {
            try
            {
                gridPoints.Add(new PointProcessingInformation(point.Name,
                    point.Position,
                    UpdateGraph
                ));
            }
            catch (Exception e)
            {
                A2CViewerDialogues.
                    ShowInformationDialogue("Error reading points: " + e.Message, m_MessageTitleText, MessageType.Warning);
                return false;
            }
        }

        GridPoints = gridPoints;
        NotifyPropertyChanged(nameof(GridPoints));

        return true;
    }

    /// <summary>
    /// Each call creates a new GraphsViewModel instead of updating the old one. Only X and Y are
    /// plotted, with the point names as labels, so Z plays no part in the preview.
    /// </summary>
    private void SetGraphPoints(List<ControlPoint> pointsList)
    {
        //  Set up the graph points
        List<string> pointNames = pointsList.Select(point => point.Name).ToList();
        
        GraphPoints = new GraphsViewModel();
        GraphPoints.PlotDotsAndCircles(
            null, null, 

            new List<IEnumerable<double>> { pointsList.Select(point => point.Position.X) },
            new List<IEnumerable<double>> { pointsList.Select(point => point.Position.Y) },

            new List<List<string>> { pointNames },
            "Preview");

        SetGraphScaling();

        NotifyPropertyChanged(nameof(GraphPoints));
    }

    /// <summary>
    /// Sets a square window around all loaded points so both axes share one scale. For example, X
    /// from 10 to 50 and Y from 0 to 20 give range 40 and halfRange 25, so the X axis runs from 5
    /// to 55 and the Y axis from -15 to 35.
    /// </summary>
    private void SetGraphScaling()
    {
        //  Get the graph ranges
        var xMin = m_PointsList.Min(point => point.Position.X);
        var xMax = m_PointsList.Max(point => point.Position.X);
        var yMin = m_PointsList.Min(point => point.Position.Y);
        var yMax = m_PointsList.Max(point => point.Position.Y);

        var range = Math.Max(xMax - xMin, yMax - yMin);
        // The margin is 5 coordinate units on every side whatever the spread, so a single point
        // gives a square 10 units wide.
        var additional = 5;

        //  Get midpoints
        var midPointX = (xMax + xMin) / 2;
        var midPointY = (yMax + yMin) / 2;
        var halfRange = range / 2 + additional;

        GraphPoints.XAxisMinimum = midPointX - halfRange;
        GraphPoints.XAxisMaximum = midPointX + halfRange;
        GraphPoints.YAxisMinimum = midPointY - halfRange;
        GraphPoints.YAxisMaximum = midPointY + halfRange;

        // Zoom and pan are turned off so the fixed window set above cannot be changed by the user.
        GraphPoints.ZoomMode = ZoomingOptions.None;
        GraphPoints.PanMode = PanningOptions.None;
    }

    /// <summary>
    /// Builds new ControlPoint objects, in grid order, from the ID and XYZ of each row whose
    /// Include flag is set.
    /// </summary>
    private List<ControlPoint> SelectedPoints()
    {
        var selectedPoints = new List<ControlPoint>();

        foreach (var point in GridPoints)
        {
            if (point.Include)
                selectedPoints.Add(new ControlPoint(point.ID, point.XYZ));
        }

        return selectedPoints;
    }

    private void UpdateGraph()
    {
        var points = SelectedPoints();
        SetGraphPoints(points);
    }

    private void WriteResultsJSON(string controlPointsOutFilePath)
    {
        // The dataset name is the exported file name without its extension, followed by
        // "-selected-points", and the continue flag is always true.
        var name = Path.GetFileNameWithoutExtension(controlPointsOutFilePath) + "-selected-points";
        var fileShouldContinue = true;

        var outputFile = new PointPickerOutputFile(name, fileShouldContinue, controlPointsOutFilePath);
        outputFile.WriteToFile(m_ResultsOutputPath, out _);
    }

    /// <summary>
    /// Writes the exported text file first, then the JSON results that record its path, and closes
    /// the view last.
    /// </summary>
    private void SaveAndQuit()
    {
        //  Get selected points
        var selectedPoints = SelectedPoints();

        //  Create a file path from the control points file
        var filePath = m_ControlPointsInFilePath
            .AppendToFileNameAndReplaceExtension("-exported-points", "txt");

        // Only the ticked points are written; with nothing ticked the write fails and the user is told.
        if (!ViewerControlPointFile.WriteControlPointsToViewerFile(filePath, 
            selectedPoints.Select(point => new GeoXYZDataPoint(point.Position.X, point.Position.Y, point.Position.Z)).ToList(),
            selectedPoints.Select(point => point.Name).ToList(),
            out var writeError))
        {
            A2CViewerDialogues.ShowInformationDialogue(
                "Could not write the exported points file: " + writeError,
                m_MessageTitleText, MessageType.Warning);
            // On failure the window stays open so the user can change the selection and try again.
            return;
        }

        //  Write JSON
        WriteResultsJSON(filePath);
        m_View.Close();
    }
    #endregion
    
    #region Private fields

    /// <summary>
    /// Static, so it is set before any instance exists and both constructors can use it even though
    /// it is declared last.
    /// </summary>
    private static readonly string m_MessageTitleText = new PointPickerAppInfo().DialogueTitle;

    #endregion
}
