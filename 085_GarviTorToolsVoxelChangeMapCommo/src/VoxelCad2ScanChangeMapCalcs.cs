/*
 * Runs the CAD-to-scan variant of the voxel change map. CompareMaps colours the CAD cloud against
 * a scan and keeps the completion percentage in a field. WriteOutputData later writes the coloured
 * cloud, then a build-completion summary taken from that field. The summary goes to an indented
 * JSON file, a padded plain-text file, both or neither, depending on which paths the constructor
 * received. Because the percentage passes through m_PercentageComplete, CompareMaps must run
 * before WriteOutputData on the same instance for the summary to show the current result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GarviTor.General.Extensions;
using GarviTor.Licensing;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.VoxelMaps;
using laszip.net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GarviTor.Tools.VoxelChangeMap.Common
{
    public class VoxelCad2ScanChangeMapCalcs : VoxelChangeMapCalcsBase
    {
        private readonly string m_BuildCompleteDataJsonFile;
        private readonly string m_BuildCompleteDataTextFile;

        private double m_PercentageComplete;

        /// <summary>
        /// Lets a JsonConverter attribute supply the date format string; the attribute's extra
        /// argument is passed to this constructor.
        /// </summary>
        public class DateFormatConverter : IsoDateTimeConverter
        {
            public DateFormatConverter(string format)
            {
                DateTimeFormat = format;
            }
        }

        private class BuildCompleteData
        {
            /// <summary>
            /// Serialised with the round-trip "o" format, so the JSON date keeps its offset and
            /// fractional seconds.
            /// </summary>
            [JsonProperty(PropertyName = "scanTime")]
            [JsonConverter(typeof(DateFormatConverter), "o")]
            public DateTimeOffset ScanTime { get; set; }

            [JsonProperty(PropertyName = "percentageComplete")]
            public double PercentageComplete { get; set; }

            [JsonProperty(PropertyName = "percentageIncomplete")]
            public double PercentageIncomplete { get; set; }
        }

        /// <summary>
        /// An empty path, the default, turns off that summary file.
        /// </summary>
        public VoxelCad2ScanChangeMapCalcs(Action<string> progressUpdater, string buildCompleteDataJsonFile = "", string buildCompleteDataTextFile = "")
            : base(progressUpdater)
        {
            m_BuildCompleteDataJsonFile = buildCompleteDataJsonFile;
            m_BuildCompleteDataTextFile = buildCompleteDataTextFile;
        }

        protected override void CompareMaps(IndexedVoxelMap cloudToClassifyMap, IndexedVoxelMap otherCloudMap)
        {
            cloudToClassifyMap.CompareCadModelToScanMap(otherCloudMap, out m_PercentageComplete);
        }

        protected override bool WriteOutputData(string classifiedPointCloudFile, List<PointCloudPoint> cloudDataPoints, laszip_header header, double scanStartTime, out string errorMessage)
        {
            errorMessage = "";

            // If the coloured cloud cannot be written, false is returned with that error and no
            // summary file is written.
            if (!LASZFileReadWrite.WriteColouredFileForViewer(classifiedPointCloudFile, cloudDataPoints, header, out errorMessage))
                return false;

            return WriteBuildCompleteData(scanStartTime, out errorMessage);
        }

        private bool WriteBuildCompleteData(double scanStartTime, out string errorMessage)
        {
            errorMessage = "";

            BuildCompleteData buildCompleteData = null;
            // The summary object is built only when at least one output path is set, and each
            // write below has its own path check, so the object is never read while null.
            if (!string.IsNullOrEmpty(m_BuildCompleteDataJsonFile) || !string.IsNullOrEmpty(m_BuildCompleteDataTextFile))
            {
                // Both figures are rounded to one decimal place separately; for example, 66.666
                // gives 66.7 complete, and 33.334 rounds to 33.3 incomplete.
                buildCompleteData = new BuildCompleteData()
                {
                    PercentageComplete = Math.Round(m_PercentageComplete, 1),
                    PercentageIncomplete = Math.Round(100.0 - m_PercentageComplete, 1),
                    ScanTime = (scanStartTime.UTCFromUnixSeconds())
                };
            }

            if (!string.IsNullOrEmpty(m_BuildCompleteDataJsonFile))
            {
                using (var file = File.CreateText(m_BuildCompleteDataJsonFile))
                {
                    var serializer = new JsonSerializer { Formatting = Formatting.Indented };
                    serializer.Serialize(file, buildCompleteData);
                }
            }

            if (!string.IsNullOrEmpty(m_BuildCompleteDataTextFile))
            {
                using (var file = File.CreateText(m_BuildCompleteDataTextFile))
                {
                    var scanTimeLabel = "scan time: ";
                    var percCompleteLabel = "percentage complete: ";
                    var percIncompleteLabel = "percentage incomplete: ";
                    // The longest label sets the pad width of 23 characters, so the three values
                    // start in the same column.
                    var maxLabelLen = percIncompleteLabel.Length;
                    // Here the time is written in DateTimeOffset's default text form, not the "o"
                    // format used in the JSON.
                    file.WriteLine(scanTimeLabel.PadRight(maxLabelLen) + buildCompleteData.ScanTime);
                    file.WriteLine(percCompleteLabel.PadRight(maxLabelLen) + buildCompleteData.PercentageComplete);
                    file.WriteLine(percIncompleteLabel.PadRight(maxLabelLen) + buildCompleteData.PercentageIncomplete);
                }
            }

            // File creation and write errors are not caught here, so they surface as exceptions
            // rather than as a false result.
            return true;
        }
    }
}
