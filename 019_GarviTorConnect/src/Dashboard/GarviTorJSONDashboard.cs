using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GarviTor.General.Extensions;
using GarviTor.General.JsonUtilities;
using Newtonsoft.Json;

namespace GarviTor.Connect.Dashboard
{
    /// <summary>
    /// Root object of a chart dashboard JSON file. Every property may be null and is then written
    /// as JSON null.
    /// </summary>
    public class DashboardFile
    {
        [JsonProperty(PropertyName = "metadata")]
        public DashboardMetaData MetaData { get; set; }

        [JsonProperty(PropertyName = "layoutHints")]
        public DashboardLayout LayoutHints { get; set; }

        [JsonProperty(PropertyName = "charts")]
        public List<NGXChart> Charts { get; set; }
    }

    public class DashboardMetaData
    {
        /// <summary>
        /// Get-only properties are serialised but never read back. Format is always "gs-chart" and
        /// version is the number 1.
        /// </summary>
        [JsonProperty(PropertyName = "format")]
        public string Format => "gs-chart";

        [JsonProperty(PropertyName = "version")]
        public int Version =>  1;

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "source")]
        public DashboardDataSource Source { get; set; }
    }
    public class DashboardDataSource
    {
        /// <summary>
        /// Like the other members of this class, it is evaluated each time it is serialised.
        /// GetEntryAssembly can return null when there is no managed entry point, and this getter
        /// then throws.
        /// </summary>
        [JsonProperty(PropertyName = "product")]
        public string Product => Path.GetFileName(Assembly.GetEntryAssembly().CodeBase);

        /// <summary>
        /// Written as Unix seconds with millisecond decimals, for example "1700000000.123", and
        /// read afresh on each serialisation.
        /// </summary>
        [JsonProperty(PropertyName = "time")]
        public string Time => DateTime.Now.ToUnixSeconds().ToString("0.000");

        [JsonProperty(PropertyName = "productVersion")]
        public string ProductVersion => System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;

    }
    /// <summary>
    /// Grid size of the dashboard. Nothing here checks that the charts fit within it.
    /// </summary>
    public class DashboardLayout
    { //Declare each chart with a row and a column apiece. Single column per row for vertical list.
        [JsonProperty(PropertyName = "rows")]
        public int Rows { get; set; }

        [JsonProperty(PropertyName = "cols")]
        public int Columns { get; set; }
    }
    #region chartData
    /// <summary>
    /// Represents an NGX-Charts chart. This will be serialised as an item in the 'charts' list of the dashboard.
    /// These are multi-series charts - where each series is displayed in one colour and optionally associated with a key or legend.
    /// Single series charts may also be used and are simply constructed with one item in the list.
    /// </summary>
    public class NGXChart
    { //Chart has a title, then a list of series
        /// <summary>
        /// Single-series charts still use a list, with one entry.
        /// </summary>
        [JsonProperty(PropertyName = "metadata")]
        public NGXChartMetaData Metadata { get; set; }

        [JsonProperty(PropertyName = "data")]
        public List<NGXChartSeries> SeriesCollection { get; set; }
    }
    /// <summary>
    /// Metadata for the NGX-Charts. This provides a wrapper for the charts-specific options provided by NGX-Charts.
    /// </summary>
    public class NGXChartMetaData
    { //ChartType follows whatever the charting library says it is ('ngx-bar-chart' for example).
        /// <summary>
        /// The string is passed to the chart library unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "chartType")]
        public string ChartType { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "description")] //Cannot necessarily be used in a ratings chart etc...
        public string Description { get; set; }
    }

    /// <summary>
    /// Represents a single series of chart data. For example several bar charts side-by-side might represent market share by month according to a single company.
    /// If a company is removed from the run, it would make a new series.
    /// </summary>
    public class NGXChartSeries
    { //Every series has a name and a list (series) of data points.
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "series")]
        public List<NGXDataPoint> Points { get; set; }
    }

    /// <summary>
    /// Represents a data point in the chart series.
    /// </summary>
    public class NGXDataPoint
    { //Note: 'name' is the label for x data - so for a bar chart this is the bar category, for a scatter plot it is the point label/name (mostly for hover).
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Null coordinates are left out of the JSON, so bar points can carry only name and value
        /// while scatter points carry x and y.
        /// </summary>
        [JsonProperty(PropertyName = "x", NullValueHandling = NullValueHandling.Ignore)]
        public double? XPosition { get; set; }

        [JsonProperty(PropertyName = "y", NullValueHandling = NullValueHandling.Ignore)]
        public double? YPosition { get; set; }

        [JsonProperty(PropertyName = "r", NullValueHandling = NullValueHandling.Ignore)]
        public double? Radius { get; set; }

        [JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Ignore)]
        public double? Value { get; set; }
    }
    #endregion

}
