/*
 * Builds a JSON dashboard file with three charts that show how well surveyed control points match
 * their scanned positions. WriteDashboardFile checks the output path first. It then splits the one
 * list of survey error points into parallel lists of targets, actual positions, errors, error
 * norms and names. Three private builders each check their lists and return chart series. The
 * first failed check ends the call with a message, and no file is written. The three charts go
 * into a one-row, three-column layout and are serialised with Newtonsoft.Json as indented JSON.
 */
using GarviTor.Connect.Dashboard;
using GarviTor.Spatial;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.General.Extensions;

namespace GarviTor.DataFiles.Files
{
  public class AdjustToControlDashboard
  {
    /// <summary>
    /// Bubble radii for the control point chart: each surveyed target is drawn with radius 100 and
    /// its matched scan point with radius 10, so the scan point shows as a small bubble inside or
    /// beside a large one.
    /// </summary>
    private const double s_TargetPointRadius = 100.0;
    private const double s_ScanPointRadius = 10.0;

    /// <summary>
    /// Returns true only after the file is written; every check comes before File.CreateText, so a
    /// false return leaves no file. All the lists passed below are projected from the same
    /// surveyerrorPoints list, so their counts always agree, and the builders' checks fail only
    /// when that list is empty.
    /// </summary>
    public static bool WriteDashboardFile(string filePath, string datasetName, string controlPointFilePath, string alignmentType, List<SurveyErrorPoint> surveyerrorPoints, out string errorMessage)
    {
      errorMessage = "";

      if (!FileUtilities.ValidateFilePath(filePath, "Dashboard", ref errorMessage)) { return false; }

      // The bubble chart uses only X and Y of each target and its scanned counterpart, paired by
      // index with the point's name.
      if (!CreateControlPointsChartData(
        surveyerrorPoints.Select(x => x.Target).ToList(),
        surveyerrorPoints.Select(x => x.Actual).ToList(),
        surveyerrorPoints.Select(x => x.Name).ToList(),
        out List<NGXChartSeries> controlPointChartData, out errorMessage)) { return false; }

      NGXChart controlPointChart = new NGXChart()
      {
        Metadata = new NGXChartMetaData()
        {
          ChartType = NGXChartTypes.BubbleChart.Description(),
          Title = "Control Point Matching",
          Description = ""
        },
        SeriesCollection = controlPointChartData
      };

      // Error components give one group of X, Y and Z bars per control point.
      if (!CreateErrorXYZChartData(
        surveyerrorPoints.Select(x => x.Error).ToList(),
        surveyerrorPoints.Select(x => x.Name).ToList(),
       out List<NGXChartSeries> errorxywithname, out errorMessage)) { return false; }

      NGXChart errorChart = new NGXChart()
      {
        Metadata = new NGXChartMetaData()
        {
          ChartType = NGXChartTypes.GroupedBarChart.Description(),
          Title = "Control Point Errors",
          Description = ""
        },
        SeriesCollection = errorxywithname
      };

      if (!CreateMRSEChartData(
        surveyerrorPoints.Select(x => x.ErrorNorm).ToList(),
        surveyerrorPoints.Select(x => x.Name).ToList(),
        out List<NGXChartSeries> mrseChartData,
        out errorMessage)) { return false; }

      NGXChart mrseChart = new NGXChart()
      {
        Metadata = new NGXChartMetaData()
        {
          ChartType = NGXChartTypes.BarChart.Description(),
          Title = "Control Point Mean Errors",
          Description = ""
        },
        SeriesCollection = mrseChartData
      };

      // With datasetName "Site A", alignmentType "Rigid" and controlPointFilePath
      // "data/points.csv", Name is "Site A alignment dashboard" and Description is "Rigid
      // alignment of 'Site A' to 'points.csv' ". A null or empty datasetName drops both dataset
      // parts. The 1 by 3 layout holds the three charts in list order.
      DashboardFile dashboardFile = new DashboardFile()
      {
        MetaData = new DashboardMetaData()
        {
          Name = $"{(string.IsNullOrEmpty(datasetName) ? "" : datasetName + " ")}alignment dashboard",
          Description = $"{alignmentType} alignment {(string.IsNullOrEmpty(datasetName) ? "" : $"of '{datasetName}' ")}" + $"to '{Path.GetFileName(controlPointFilePath)}' ",
          Source = new DashboardDataSource()
        },
        LayoutHints = new DashboardLayout()
        {
          Rows = 1,
          Columns = 3
        },
        Charts = new List<NGXChart>
        {
          controlPointChart, errorChart, mrseChart
        }
      };
      // File.CreateText creates or truncates the file, so an existing dashboard is replaced; the
      // using block closes it even if serialisation throws.
      using (StreamWriter sw = File.CreateText(filePath))
      {
        JsonSerializer js = new JsonSerializer()
        {
          //Newtonsoft.Json.Formatting.None gives untidy dashboard.json
          Formatting = Newtonsoft.Json.Formatting.Indented
        };
        js.Serialize(sw, dashboardFile);
      }
      return true;
    }

    /// <summary>
    /// Builds two series of equal length, Control Points and Scan Points, where index i in both
    /// refers to the same named point. Z is not used. Null or empty lists, or differing counts,
    /// return false and leave the output null.
    /// </summary>
    private static bool CreateControlPointsChartData(
      List<GeoXYZDataPoint> targetPoints, List<GeoXYZDataPoint> scanPoints,
      List<string> controlPointNames, out List<NGXChartSeries> controlPointsChartData,
      out string errorMessage)
    {
      controlPointsChartData = null;
      errorMessage = "";

      if (targetPoints.IsNullOrEmpty() ||
        scanPoints.IsNullOrEmpty() ||
        controlPointNames.IsNullOrEmpty() ||
        targetPoints.Count != controlPointNames.Count ||
        targetPoints.Count != scanPoints.Count)
      {
        errorMessage = "Invalid control points to write to graph data file.";
        return false;
      }

      int length = targetPoints.Count;

      NGXChartSeries controlPointsSeries = new NGXChartSeries()
      {
        Name = "Control Points",
        Points = new List<NGXDataPoint>(length)
      };

      NGXChartSeries scanPointsSeries = new NGXChartSeries()
      {
        Name = "Scan Points",
        Points = new List<NGXDataPoint>(length)
      };

      for (int i = 0; i < length; i++)
      {
        NGXDataPoint targetPoint = new NGXDataPoint()
        {
          Name = controlPointNames[i],
          XPosition = targetPoints[i].X,
          YPosition = targetPoints[i].Y,
          Radius = s_TargetPointRadius
        };
        controlPointsSeries.Points.Add(targetPoint);

        NGXDataPoint scanPoint = new NGXDataPoint()
        {
          Name = controlPointNames[i],
          XPosition = scanPoints[i].X,
          YPosition = scanPoints[i].Y,
          Radius = s_ScanPointRadius
        };

        scanPointsSeries.Points.Add(scanPoint);
      }

      controlPointsChartData = new List<NGXChartSeries>(2)
      {
        controlPointsSeries,
        scanPointsSeries
      };

      return true;
    }

    /// <summary>
    /// One series with one named value per control point, in input order; null, empty or
    /// unequal-length inputs fail.
    /// </summary>
    private static bool CreateMRSEChartData(List<double> mrseValues, List<string> controlPointNames,
      out List<NGXChartSeries> mrseChartData, out string errorMessage)
    {
      mrseChartData = null;
      errorMessage = "";

      if (mrseValues.IsNullOrEmpty() || controlPointNames.IsNullOrEmpty() || mrseValues.Count != controlPointNames.Count)
      {
        errorMessage = "Invalid MRSE values to write to graph data file.";
        return false;
      }

      int length = mrseValues.Count;
      NGXChartSeries chartSeries = new NGXChartSeries()
      {
        Name = "MRSE",
        Points = new List<NGXDataPoint>(length)
      };
      for (int i = 0; i < length; i++)
      {
        NGXDataPoint mrseValue = new NGXDataPoint()
        {
          Name = controlPointNames[i],
          Value = mrseValues[i]
        };
        chartSeries.Points.Add(mrseValue);
      }
      mrseChartData = new List<NGXChartSeries> { chartSeries };
      return true;
    }

    /// <summary>
    /// Unlike the other builders, this returns one series per control point, named after it and
    /// holding exactly three values: Error X, Error Y and Error Z. For 2 points that gives 2 series
    /// and 6 data points.
    /// </summary>
    private static bool CreateErrorXYZChartData(List<GeoXYZDataPoint> errorValues, List<string> controlPointNames,
  out List<NGXChartSeries> errorChartData, out string errorMessage)
    {
      errorChartData = null;
      errorMessage = "";

      if (errorValues.IsNullOrEmpty() || controlPointNames.IsNullOrEmpty() || errorValues.Count != controlPointNames.Count)
      {
        errorMessage = "Invalid error values to write to graph data file.";
        return false;
      }

      int totalcount = errorValues.Count;
      errorChartData = new List<NGXChartSeries>(totalcount);

      for (int i = 0; i < totalcount; i++)
      {
        NGXChartSeries chartSeries = new NGXChartSeries()
        {
          Name = controlPointNames[i],
          Points = new List<NGXDataPoint>(3)
        };

        NGXDataPoint xValue = new NGXDataPoint()
        {
          Name = "Error X",
          Value = errorValues[i].X
        };

        chartSeries.Points.Add(xValue);

        NGXDataPoint yValue = new NGXDataPoint()
        {
          Name = "Error Y",
          Value = errorValues[i].Y
        };

        chartSeries.Points.Add(yValue);

        NGXDataPoint zValue = new NGXDataPoint()
        {
          Name = "Error Z",
          Value = errorValues[i].Z
        };

        chartSeries.Points.Add(zValue);

        errorChartData.Add(chartSeries);
      }

      return true;
    }
  }
}
