namespace GarviTor.Vision.Calibration
{
    using System;
    using System.Collections.Generic;
    using General.JsonUtilities;
    using GarviTor.General;
    using Newtonsoft.Json;

    /// <summary>
    /// To record calibration dwell, and its position.
    /// </summary>
    public class CalibrationPositionTimeFile
    {
        #region Public Properties

        /// <summary>
        /// Gets time and sample before dwell started.
        /// </summary>
        [JsonProperty(PropertyName = "dwellStartTime")]
        public double DwellStartTime { get; }

        /// <summary>
        /// Gets dwell length.
        /// </summary>
        [JsonProperty(PropertyName = "dwell")]
        public double Dwell { get; }

        /// <summary>
        /// Gets position down the corridor with respoect to start.
        /// </summary>
        [JsonProperty(PropertyName = "Position")]
        public double Position { get; }

        #endregion Public Properties

        /// <summary>
        /// Creates new CalibrationPositionTimeFile from dwell start time, length and calculated position in corridor.
        /// </summary>
        /// <param name="dwellStartTime">Time before dwell started.</param>
        /// <param name="dwell">Length of dwell.</param>
        /// <param name="position">Position of dwell in relation to start.</param>
        public CalibrationPositionTimeFile(double dwellStartTime, double dwell, double position)
        {
            // Values are stored exactly as given; no range check is made on time, length or
            // position.
            DwellStartTime = dwellStartTime;
            Dwell = dwell;
            Position = position;
        }

        /// <summary>
        /// Writes list of calibration dwell, and its position, to file.
        /// </summary>
        /// <param name="filePath">Path of output file.</param>
        /// <param name="timeAndPositions">List of dwells, and their position, during calibration.</param>
        /// <param name="errorMessage">Error message if unsuccessfully wrote to file.</param>
        public static bool WriteToFile(string filePath, List<CalibrationPositionTimeFile> timeAndPositions, out string errorMessage)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                errorMessage = "No calibration time and position output file specified.";
                return false;
            }

            // An empty list counts as a failure, so the file is never written with an empty array.
            if (timeAndPositions == null || timeAndPositions.Count < 1)
            {
                errorMessage = "No calibration time and position information to write to file.";
                return false;
            }

            try
            {
                // CreateText overwrites any existing file, so a failed serialise can leave a
                // truncated file behind.
                using (var file = System.IO.File.CreateText(filePath))
                {
                    var serializer = new JsonSerializer
                    {
                        Formatting = Formatting.Indented
                    };

                    // Values are written rounded by DoubleJsonConverter(2), so dwell start, length
                    // and position are kept to the precision that converter produces and a read
                    // back can differ from the values written.
                    serializer.Converters.Add(new DoubleJsonConverter(2));

                    serializer.Serialize(file, timeAndPositions);
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Error attempting to write calibration time and position file: " + ex.Message;
                return false;
            }

            // Success is reported with an empty message rather than null.
            errorMessage = "";
            return true;
        }


        /// <summary>
        /// Reads in list of calibration dwell, and its position, from file.
        /// </summary>
        /// <param name="filePath">Path to be read from.</param>
        /// <param name="timeAndPositions">List of dwells, and their position in corridor, during calibration.</param>
        /// <param name="errorMessage">Error message if unsuccessful in reading file.</param>
        public static bool ReadFromFile(string filePath, out List<CalibrationPositionTimeFile> timeAndPositions, out string errorMessage)
        {
            // Set first so every failure path, including a thrown read or parse error, leaves the
            // list null.
            timeAndPositions = null;
            if (string.IsNullOrEmpty(filePath))
            {
                errorMessage = "No calibration time and position file specified.";
                return false;
            }

            try
            {
                using (var reader = new System.IO.StreamReader(filePath))
                {
                    // Formatting affects only writing and has no effect on this deserialisation.
                    var serializer = new JsonSerializer
                    {
                        Formatting = Formatting.Indented
                    };
                    // The properties are get-only and the constructor parameter names match the
                    // JSON names, so Json.NET fills them through the constructor; renaming a
                    // parameter would leave that value at zero.
                    timeAndPositions = (List<CalibrationPositionTimeFile>) serializer
                        .Deserialize(reader, typeof(List<CalibrationPositionTimeFile>));
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Error attempting to read calibration time and position file: " + ex.Message;
                return false;
            }

            errorMessage = "";
            return true;
        }
    }
}
