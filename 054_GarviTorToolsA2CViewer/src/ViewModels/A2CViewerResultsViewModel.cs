using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using GarviTor.A2CViewer.CommonWPF.Dialogues;
using GarviTor.Maths.GraphUtilities;
using GarviTor.Spatial;
using GarviTor.Tools.A2CViewer.DataObjects;
using GarviTor.Tools.A2CViewer.GraphUtilities;
using GarviTor.Tools.AdjustToControl.Common;
using GarviTor.Utilities.WPF.ViewModels;
using GarviTor.WPF.Dialogues;
using GarviTor.WPF.LiveCharts.ViewModels;
using GarviTor.WPF.MVVMComponents;

namespace GarviTor.Tools.A2CViewer.ViewModels
{
  /// <summary>
  /// Viewmodel for the <see cref="A2CViewerResultsView"/> which handles running fine alignment and plotting post align distance values.
  /// </summary>
  /// <seealso cref="ViewModel" />
  // ReSharper disable once ClassNeverInstantiated.Global
  internal class A2CViewerResultsViewModel : ViewModel
  {
    #region Constants

    /// <summary>
    /// The minimum accepted matched pairs for performing an adjustment.
    /// </summary>
    private const int s_MinimumPairsForAdjustment = 3;

    /// <summary>
    /// The number of ticks on the X axis.
    /// </summary>
    private const int s_XAxisTicks = 8;

    /// <summary>
    /// The number of ticks on the Y axis.
    /// </summary>
    private const int s_YAxisTicks = 6;

    /// <summary>
    /// The default X axis length.
    /// </summary>
    private const double s_XAxisLength = 26.5;

    /// <summary>
    /// The default Y axis length.
    /// </summary>
    private const double s_YAxisLength = 9;

    /// <summary>
    /// The realign button text.
    /// </summary>
    private const string s_Realign = "Realign";

    /// <summary>
    /// The configure adjust to control button text.
    /// </summary>
    private const string s_ConfigureA2CButtonText = "Configure A2C";

    #endregion

    #region Fields

    /// <summary>
    /// The adjust to control processor for running the actual fit comparison.
    /// </summary>
    private readonly AdjustToControlProcessor m_Processor;

    /// <summary>
    /// The set information setting action which displays the information text in the start results view.
    /// </summary>
    private readonly InformationSettings m_SetInformationText;

    /// <summary>
    /// The main button settings which display and atteches the start button in the start results view.
    /// </summary>
    private readonly TwoButtonSettings m_ButtonSettings;

    /// <summary>
    /// The message title text.
    /// </summary>
    private readonly string m_MessageTitleText;

    /// <summary>
    /// The action to set configure adjust to control status.
    /// </summary>
    private readonly Action<bool> m_SetConfigureA2CStatus;

    /// <summary>
    /// The action to configure adjust to control.
    /// </summary>
    private readonly Action m_ConfigureA2C;

    /// <summary>
    /// The current axis orientation.
    /// </summary>
    private AxisOrientation m_SelectedAxisOrientation;

    /// <summary>
    /// The current axis scaling.
    /// </summary>
    private AxisScaling m_SelectedAxisScaling;

    /// <summary>
    /// The selected data label source.
    /// </summary>
    private DataLabelSource m_SelectedDataLabelSource;

    /// <summary>
    /// The reference xs.
    /// </summary>
    private List<IEnumerable<double>> m_ReferenceXs;

    /// <summary>
    /// The reference ys.
    /// </summary>
    private List<IEnumerable<double>> m_ReferenceYs;

    /// <summary>
    /// The match status xs.
    /// </summary>
    private List<IEnumerable<double>> m_MatchStatusXs;

    /// <summary>
    /// The match status ys.
    /// </summary>
    private List<IEnumerable<double>> m_MatchStatusYs;

    /// <summary>
    /// The reference control point labels.
    /// </summary>
    private List<List<string>> m_ReferenceCPLabels;

    /// <summary>
    /// The static labels, these are shared for all 3 lists in the graph series.
    /// </summary>
    private List<List<string>> m_StaticLabels;

    /// <summary>
    /// The reference X minimum.
    /// </summary>
    private double m_ReferenceXMin;

    /// <summary>
    /// The reference X maximum.
    /// </summary>
    private double m_ReferenceXMax;

    /// <summary>
    /// The reference Y minimum.
    /// </summary>
    private double m_ReferenceYMin;

    /// <summary>
    /// The reference Y maximum.
    /// </summary>
    private double m_ReferenceYMax;

    /// <summary>
    /// The matched points information list.
    /// </summary>
    public ObservableCollection<MatchedPointInformation> m_MatchedPointsInformationList;
    #endregion

    #region Commands
    /// <summary>
    /// Gets or sets the selected axis orientation.
    /// </summary>
    /// <value>
    /// The selected axis orientation.
    /// </value>
    public AxisOrientation SelectedAxisOrientation
    {
      get => m_SelectedAxisOrientation;
      set
      {
        if (m_SelectedAxisOrientation != value)
        {
          m_SelectedAxisOrientation = value;
          // Graphs are rebuilt on orientation change because axis ranges and series are swapped.
          PlotGraphs();
          NotifyPropertyChanged(nameof(SelectedAxisOrientation));
          NotifyPropertyChanged(nameof(AlignedGraphXYEqual));
          NotifyPropertyChanged(nameof(AlignedGraphFitToPoint));
        }
      }
    }

    /// <summary>
    /// Gets or sets the selected axis scaling.
    /// </summary>
    /// <value>
    /// The selected axis scaling.
    /// </value>
    public AxisScaling SelectedAxisScaling
    {
      get => m_SelectedAxisScaling;
      set
      {
        if (m_SelectedAxisScaling != value)
        {
          m_SelectedAxisScaling = value;
          NotifyPropertyChanged(nameof(SelectedAxisScaling));
          // Scaling only toggles which of the two already built graphs is visible, so nothing is
          // replotted.
          NotifyPropertyChanged(nameof(AlignedGraphXYEqualVisibility));
          NotifyPropertyChanged(nameof(AlignedGraphFitToPointVisibility));
        }
      }
    }

    /// <summary>
    /// Gets or sets the selected data label source.
    /// </summary>
    /// <value>
    /// The selected data label source.
    /// </value>
    public DataLabelSource SelectedDataLabelSource
    {
      get => m_SelectedDataLabelSource;
      set
      {
        if (m_SelectedDataLabelSource != value)
        {
          m_SelectedDataLabelSource = value;
          NotifyPropertyChanged(nameof(SelectedDataLabelSource));
          // A label change replots the data on the existing graphs without recomputing axis
          // ranges.
          PlotGraphData(AlignedGraphXYEqual);
          PlotGraphData(AlignedGraphFitToPoint);
          NotifyPropertyChanged(nameof(AlignedGraphXYEqual));
          NotifyPropertyChanged(nameof(AlignedGraphFitToPoint));
        }
      }
    }

    /// <summary>
    /// Gets the aligned graph xy equal view model.
    /// </summary>
    /// <value>
    /// The aligned graph xy equal.
    /// </value>
    public GraphsViewModel AlignedGraphXYEqual { get; private set; }

    /// <summary>
    /// Gets the aligned graph fit to point view model.
    /// </summary>
    /// <value>
    /// The aligned graph fit to point.
    /// </value>
    public GraphsViewModel AlignedGraphFitToPoint { get; private set; }

    /// <summary>
    /// Gets the aligned graph xy equal visibility.
    /// </summary>
    /// <value>
    /// The aligned graph xy equal visibility.
    /// </value>
    public Visibility AlignedGraphXYEqualVisibility => m_SelectedAxisScaling == AxisScaling.XYEqual ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Gets the aligned graph fit to point visibility.
    /// </summary>
    /// <value>
    /// The aligned graph fit to point visibility.
    /// </value>
    public Visibility AlignedGraphFitToPointVisibility => m_SelectedAxisScaling == AxisScaling.FitToPoints ? Visibility.Visible : Visibility.Collapsed;
    /// <summary>
    /// Gets or sets the control points.
    /// </summary>
    /// <value>
    /// The control points.
    /// </value>
    public ObservableCollection<MatchedPointInformation> MatchedPointsInformationList
    {
      get => m_MatchedPointsInformationList;
      private set
      {
        m_MatchedPointsInformationList = value;
        NotifyPropertyChanged(nameof(MatchedPointsInformationList));
      }
    }

    /// <summary>
    /// Gets or sets the matched control point names.
    /// </summary>
    /// <value>
    /// The matched control point names.
    /// </value>
    public ObservableCollection<string> MatchedControlPointsList { get; set; }
    #endregion

    private DialogueServices m_DialogueService = A2CViewerDialogueServices.A2CViewerDialogues;
    #region Initialization
    /// <summary>
    /// Initializes a new instance of the <see cref="A2CViewerResultsViewModel"/> class.
    /// </summary>
    /// <param name="processor">The adjust to control processor which performs the fit comparison.</param>
    /// <param name="informationSettings">The set information text action.</param>
    /// <param name="buttonSettings">The two button settings.</param>
    /// <param name="messageTitleText">The message title text.</param>
    /// <param name="setConfigureA2CStatus">The set configure adjust to control status action.</param>
    /// <param name="configureA2C">The configure adjust to control action.</param>
    public A2CViewerResultsViewModel(AdjustToControlProcessor processor, InformationSettings informationSettings, TwoButtonSettings buttonSettings, string messageTitleText, Action<bool> setConfigureA2CStatus, Action configureA2C)
    {
      m_Processor = processor;

      m_SetInformationText = informationSettings;
      m_ButtonSettings = buttonSettings;
      m_MessageTitleText = messageTitleText;

      m_SetConfigureA2CStatus = setConfigureA2CStatus;

      m_ConfigureA2C = configureA2C;

      string infoText = $"If you are happy with the results, click the {s_ConfigureA2CButtonText} button to configure adjust to control." +
                  $"{Environment.NewLine}Otherwise you can modify the reference points using the drop down lists and click the {s_Realign} button to update the table and graph.";
      m_SetInformationText.InformationText = infoText;
      m_ButtonSettings.SetButton2(s_Realign, Realign);
    }

    /// <summary>
    /// Shows the current results.
    /// </summary>
    public void ShowCurrentResults()
    {
      // Table, button state and graphs update through the dispatcher, because this is also called
      // from the alignment task's continuation off the UI thread.
      Application.Current.Dispatcher.Invoke(() =>
      {
        DisplayControlPointInformation();
        // This runs after the table is rebuilt so the button state reflects the new matches.
        OnControlPointChange();
        CreateGraph();
      });
    }


    /// <summary>
    /// Aligns the manual match.
    /// </summary>
    /// <param name="matchedControlPointsList">The matched control points list.</param>
    /// <param name="matchedPointsInformationList">The matched static control points list.</param>
    public void AlignManualMatch(ObservableCollection<string> matchedControlPointsList, ObservableCollection<MatchedPointInformation> matchedPointsInformationList)
    {
      Application.Current.Dispatcher.Invoke(() =>
      {
        MatchedControlPointsList = matchedControlPointsList;
      MatchedPointsInformationList = matchedPointsInformationList;
      NotifyPropertyChanged(nameof(MatchedControlPointsList));
      NotifyPropertyChanged(nameof(MatchedPointsInformationList));

      // The supplied lists are set before Realign, because Realign reads its pairs from them.
      Realign();
    });
    }

    #endregion

    #region Graphing

    /// <summary>
    /// Creates the alignment graphs from the aligned points.
    /// </summary>
    private void CreateGraph()
    {
      List<GeoXYZDataPoint> matchedCPXYZs = new List<GeoXYZDataPoint>();
      List<GeoXYZDataPoint> postAlignCPXYZs = new List<GeoXYZDataPoint>();
      List<GeoXYZDataPoint> nonMatchedXYZs = new List<GeoXYZDataPoint>();

      List<string> matchedIndexs = new List<string>();
      List<string> postAlignIndexs = new List<string>();
      List<string> nonMatchedIndexs = new List<string>();

      IEnumerable<int> postAlignmentStaticIndicies = null;
      if (m_Processor.FinalMatches != null)
      {
        postAlignmentStaticIndicies = m_Processor.FinalMatches.Select(x => x.ComparisonIndex);
      }

      for (int i = 0; i < m_Processor.AlignedAllComparisonPoints.Count; i++)
      {
        var alignedPoint = m_Processor.AlignedAllComparisonPoints[i];
        // A point counted among the matched comparison control points is drawn as matched even if
        // it also appears in the final matches, so the post-align series holds only points matched
        // by the alignment itself.
        if (m_Processor.MatchedComparisonControlPointIndices.Contains(i))
        {
          matchedCPXYZs.Add(alignedPoint);
          // Labels are 1-based, so comparison index 0 is shown as "1", matching the StaticName
          // given to the table rows.
          matchedIndexs.Add((i + 1).ToString());
        }
        else if (postAlignmentStaticIndicies != null && postAlignmentStaticIndicies.Contains(i))
        {
          postAlignCPXYZs.Add(alignedPoint);
          postAlignIndexs.Add((i + 1).ToString());
        }
        else
        {
          nonMatchedXYZs.Add(alignedPoint);
          nonMatchedIndexs.Add((i + 1).ToString());
        }
      }
      m_ReferenceXs = new List<IEnumerable<double>>()
      {
        m_Processor.AllReferenceControlPoints.Select(x => x.X),
      };
      m_ReferenceYs = new List<IEnumerable<double>>()
      {
        m_Processor.AllReferenceControlPoints.Select(x => x.Y),
      };
      m_MatchStatusXs = new List<IEnumerable<double>>()
      {
        matchedCPXYZs.Select(x => x.X),
      };
      // The three status series must stay in the order matched, post-align, unmatched to line up
      // with the series names and the green, orange and red brushes; a null placeholder keeps that
      // position when there are no post-align matches.
      if (postAlignCPXYZs.Count() > 0)
      {
        m_MatchStatusXs.Add(postAlignCPXYZs.Select(x => x.X));
      }
      else
      {
        m_MatchStatusXs.Add(null);
      }
      m_MatchStatusXs.Add(nonMatchedXYZs.Select(x => x.X));

      m_MatchStatusYs = new List<IEnumerable<double>>()
      {
        matchedCPXYZs.Select(x => x.Y),
      };

      // The same null placeholder keeps the Y series aligned with the X series.
      if (postAlignCPXYZs.Count() > 0)
      {
        m_MatchStatusYs.Add(postAlignCPXYZs.Select(x => x.Y));
      }
      else
      {
        m_MatchStatusYs.Add(null);
      }
      m_MatchStatusYs.Add(nonMatchedXYZs.Select(x => x.Y));

      m_StaticLabels = new List<List<string>>()
      {
        matchedIndexs,
      };
      // The label lists follow the same three-slot order so each label set matches its series.
      if (postAlignCPXYZs.Count() > 0)
      {
        m_StaticLabels.Add(postAlignIndexs);
      }
      else
      {
        m_StaticLabels.Add(null);
      }
      m_StaticLabels.Add(nonMatchedIndexs);

      m_ReferenceCPLabels = new List<List<string>>()
      {
        m_Processor.ControlPointNames.ToList()
      };

      // Min and Max throw on an empty sequence, so at least one reference control point is needed
      // before the graph is built.
      m_ReferenceXMin = m_ReferenceXs[0].Min();
      m_ReferenceXMax = m_ReferenceXs[0].Max();
      m_ReferenceYMin = m_ReferenceYs[0].Min();
      m_ReferenceYMax = m_ReferenceYs[0].Max();
      PlotGraphs();
    }

    /// <summary>
    /// Plots the graphs, updating the graph context data set with the current reference control points and aligned status lists.
    /// When the orientation of the graph is modified the values may also be modified back to the default display values.
    /// </summary>
    private void PlotGraphs()
    {
      AlignedGraphXYEqual = new GraphsViewModel(null);
      int xTicks = s_XAxisTicks;
      int yTicks = s_YAxisTicks;
      // In vertical orientation the X and Y ranges are swapped, so the horizontal axis spans the
      // reference Y values and the vertical axis spans the reference X values.
      var xMin = m_SelectedAxisOrientation == AxisOrientation.Horizontal ? m_ReferenceXMin : m_ReferenceYMin;
      var xMax = m_SelectedAxisOrientation == AxisOrientation.Horizontal ? m_ReferenceXMax : m_ReferenceYMax;
      var yMin = m_SelectedAxisOrientation == AxisOrientation.Horizontal ? m_ReferenceYMin : m_ReferenceXMin;
      var yMax = m_SelectedAxisOrientation == AxisOrientation.Horizontal ? m_ReferenceYMax : m_ReferenceXMax;

      // The equal-scale graph sizes both axes from the fixed axis lengths of 26.5 and 9 units so
      // one data unit takes the same length on each axis.
      AxisUtilities.GetEqualPointsPerAxisLength(xMin, xMax, s_XAxisLength, xTicks,
        yMin, yMax, s_YAxisLength, yTicks,
        out double xAxisMin, out double xAxisMax, out double yAxisMin,
        out double yAxisMax, out double xAxisStep, out double yAxisStep);
      PlotGraph(AlignedGraphXYEqual, xAxisMin, xAxisMax, xAxisStep, yAxisMin, yAxisMax, yAxisStep);

      AlignedGraphFitToPoint = new GraphsViewModel(null);
      // The fit-to-points graph reuses the out values from the equal-scale call as starting values
      // for the ref parameters, then rounds the ranges to fit the points.
      AxisUtilities.GetRoundedAxisRanges(xMin, xMax, xTicks, yMin, yMax, yTicks,
                                ref xAxisMin, ref xAxisMax, ref xAxisStep, ref yAxisMin, ref yAxisMax, ref yAxisStep);
      PlotGraph(AlignedGraphFitToPoint, xAxisMin, xAxisMax, xAxisStep, yAxisMin, yAxisMax, yAxisStep);
      NotifyPropertyChanged(nameof(AlignedGraphXYEqual));
      NotifyPropertyChanged(nameof(AlignedGraphFitToPoint));
    }

    /// <summary>
    /// Plots a graph.
    /// </summary>
    /// <param name="graph">The graph.</param>
    private void PlotGraph(GraphsViewModel graph, double xAxisMin, double xAxisMax, double xAxisTickSpacing, double yAxisMin, double yAxisMax, double yAxisTickSpacing)
    {
      PlotGraphData(graph);
      // The X tick spacing is limited against a maximum of 10 ticks before the axis properties are
      // set.
      CommonGraphUtilities.DontHaveTooManyTicks(xAxisMin, xAxisMax, 10, ref xAxisTickSpacing);
      CommonGraphUtilities.SetXYGraphProperties(graph, xAxisMin, xAxisMax, yAxisMin, yAxisMax, xAxisTickSpacing, yAxisTickSpacing);
    }

    /// <summary>
    /// Plots the graph data.
    /// </summary>
    /// <param name="graph">The graph.</param>
    private void PlotGraphData(GraphsViewModel graph)
    {
        // The same orientation swap is applied to the data, so points and axis ranges always share
        // orientation.
        graph.PlotDotsAndCircles(m_SelectedAxisOrientation == AxisOrientation.Horizontal ? m_ReferenceXs : m_ReferenceYs,
                              m_SelectedAxisOrientation == AxisOrientation.Horizontal ? m_ReferenceYs : m_ReferenceXs,
                              m_SelectedAxisOrientation == AxisOrientation.Horizontal ? m_MatchStatusXs : m_MatchStatusYs,
                              m_SelectedAxisOrientation == AxisOrientation.Horizontal ? m_MatchStatusYs : m_MatchStatusXs,
                              m_SelectedDataLabelSource == DataLabelSource.ControlPoint ? m_ReferenceCPLabels : null,
                              m_SelectedDataLabelSource == DataLabelSource.ControlPoint ? null : m_StaticLabels,
                              "Matching", new List<string>() { "Reference" }, new List<string>() { "Matched", "Post-Align Match", "Unmatched" }, new List<Brush>() { Brushes.Green, Brushes.Orange, Brushes.Red }
                        );
    }

    #endregion

    #region Matching

    /// <summary>
    /// Displays the control point information based on the current alignment results and setups the combo boxes based on the matching status.
    /// </summary>
    private void DisplayControlPointInformation()
    {
      // The no-match entry is appended after the control point names, so the names keep their
      // original indices in this list.
      MatchedControlPointsList = new ObservableCollection<string>(m_Processor.ControlPointNames) { MatchedPointInformation.NoMatchCPName };
      MatchedPointsInformationList = new ObservableCollection<MatchedPointInformation>();
      Dictionary<string, GeoXYZDataPoint> cpNameAndLocationPairs = new Dictionary<string, GeoXYZDataPoint>();
      // Control point names and reference points are paired by index, so both lists must have the
      // same length in the same order; a duplicate name makes Add throw.
      for (int i = 0; i < m_Processor.ControlPointNames.Count; i++)
      {
        cpNameAndLocationPairs.Add(m_Processor.ControlPointNames[i], m_Processor.AllReferenceControlPoints[i]);
      }
      for (int i = 0; i < m_Processor.AllComparisonStatics.Count; i++)
      {
        var matchedPointInfo = new MatchedPointInformation(cpNameAndLocationPairs, OnControlPointChange)
        {
          StaticName = (i + 1).ToString(),
          AlignedStaticXYZ = m_Processor.AlignedAllComparisonPoints[i]
        };
        // When final matches exist they decide the shown pairing, and the manually matched indices
        // are ignored.
        if (m_Processor.FinalMatches != null)
        {
          var matchedPoint = m_Processor.FinalMatches.Where(x => x.ComparisonIndex == i).FirstOrDefault();
          if (matchedPoint != null)
          {
            matchedPointInfo.ControlPointName = m_Processor.ControlPointNames[matchedPoint.ReferenceIndex];
          }
        }
        else if (m_Processor.MatchedComparisonControlPointIndices != null
            && m_Processor.MatchedComparisonControlPointIndices.Contains(i))
        {
          // The comparison and reference index lists are parallel, so the position of i in one
          // gives the paired reference index in the other.
          int matchedPointIndex = m_Processor.MatchedComparisonControlPointIndices.IndexOf(i);
          int matchedControlPointIndex = m_Processor.MatchedReferenceControlPointIndices[matchedPointIndex];
          matchedPointInfo.ControlPointName = m_Processor.ControlPointNames[matchedControlPointIndex];
        }
        MatchedPointsInformationList.Add(matchedPointInfo);
      }
    }

    /// <summary>
    /// Called when a control point change has occured. Handles the configure buttons visibility if there are enough points to try a fine alignment.
    /// </summary>
    private void OnControlPointChange()
    {
      // At least three matched rows are needed before the configure button is offered; below that
      // the button is cleared.
      bool informationReady = MatchedPointsInformationList.Count(x => x.IsMatched) >= s_MinimumPairsForAdjustment;
      if (informationReady)
      {
        m_ButtonSettings.SetButton1(s_ConfigureA2CButtonText, m_ConfigureA2C);
      }
      else
      {
        m_ButtonSettings.ClearButton1();
      }
      // The status action is optional, so a null action is skipped.
      m_SetConfigureA2CStatus?.Invoke(informationReady);
    }

    /// <summary>
    /// Realigns this instance returning to the results server once the align has completed, displaying the results graphs.
    /// </summary>
    private void Realign()
    {
      IList<GeoXYZDataPoint> matchedPoints = new List<GeoXYZDataPoint>();
      IList<GeoXYZDataPoint> staticPoints = new List<GeoXYZDataPoint>();
      IList<int> referenceIndices = new List<int>();
      IList<int> staticIndices = new List<int>();
      for (int i = 0; i < MatchedPointsInformationList.Count; i++)
      {
        if (MatchedPointsInformationList[i].IsMatched)
        {
          matchedPoints.Add(MatchedPointsInformationList[i].ControlPointXYZ);
          // The reference index is the position of the chosen name in MatchedControlPointsList,
          // which starts with the processor's control point names in order, so the index lines up
          // with the reference point list as long as that order is kept.
          referenceIndices.Add(MatchedControlPointsList.IndexOf(MatchedPointsInformationList[i].ControlPointName));
          // The static point is taken from the unaligned comparison statics at the same row index,
          // so MatchedPointsInformationList must hold one row per comparison static in the same
          // order.
          staticPoints.Add(m_Processor.AllComparisonStatics[i].XYZ);
          staticIndices.Add(i);
        }
      }
      // The matched pairs are handed to the processor before the task starts, so the alignment
      // uses the selections made at the moment Realign was invoked.
      m_Processor.SetMatchedPoints(matchedPoints, staticPoints, referenceIndices, staticIndices);

      bool alignmentOk = false;
      bool iCPFailed = false;
      string errorMessage = "";
      // The alignment runs off the UI thread; the continuation reads alignmentOk, iCPFailed and
      // errorMessage only after the task has finished, so the captured locals hold the values
      // written by AlignControlPointsAllowingCoarseOnly.
      Task.Factory.StartNew(() => alignmentOk = m_Processor.AlignControlPointsAllowingCoarseOnly(out iCPFailed, out errorMessage))
        .ContinueWith(t =>
        {
          if (!alignmentOk)
          {
            m_DialogueService.ShowInformationDialogue($"Error occured attempting to align points ({errorMessage})." + Environment.NewLine,
                                             m_MessageTitleText,
                                             DialogueServices.MessageType.Error);
          }
          else
          {
            // A true alignmentOk with iCPFailed set means only the coarse alignment held, so
            // results are still shown, but the user is told matched distances may be less
            // accurate.
            if (iCPFailed)
            {
              m_DialogueService.ShowInformationDialogue("Fine alignment failed." + Environment.NewLine + "Distance values of matched points may be less accurate.",
                                               m_MessageTitleText,
                                               DialogueServices.MessageType.Information);
            }
            else
            {
              m_DialogueService.ShowInformationDialogue("Alignment successful.",
                                               m_MessageTitleText,
                                               DialogueServices.MessageType.Information);
            }
            // Results are refreshed only when the alignment succeeded; after an error the table
            // and graphs keep their previous state.
            ShowCurrentResults();
          }
        });

    }
    #endregion
  }
}
