/*
 * Holds and checks the options block of the launch file. Validate first checks each optional input
 * file that was given. It then fills in the scanner type from the dataset file and the mount
 * settings from the refOffset string, writing these results back into the same options object. The
 * three refOffset forms are matched by static regular expressions in a fixed order, and the first
 * form that matches decides the outcome.
 */
using GarviTor.DataFiles.Files;
using GarviTor.DotGarviTorUtilities;
using GarviTor.Hardware.Mounts;
using GarviTor.Revo.DataProcessing;
using GarviTor.Types;
using Newtonsoft.Json;
using System.Globalization;
using System.Text.RegularExpressions;
using GarviTor.General.Regex;

namespace GarviTor.Tools.AdjustToControl.Common.FileHandling
{
    /// <summary>
    /// Options from the launch file. The JsonIgnore members are not read from JSON; Validate
    /// derives them from garviTorData and refOffset.
    /// </summary>
    public class A2CLauncherOptions
    {
        [JsonProperty(PropertyName = "cloudPath")]
        public string PointCloudFilePath { get; set; } = null;

        [JsonProperty(PropertyName = "garviTorData")]
        public string DotGarviTorFilePath { get; set; } = null;

        [JsonProperty(PropertyName = "trajectoryFilePath")]
        public string TrajectoryFilePath { get; set; } = null;

        [JsonProperty(PropertyName = "controlPointsFilePath")]
        public string ControlPointsFilePath { get; set; } = null;

        [JsonProperty(PropertyName = "diagnosticsFilePath")]
        public string DiagnosticsFilePath { get; set; } = null;

        [JsonProperty(PropertyName = "refOffset")]
        public string RefOffset { get; set; } = null;

        /// <summary>
        /// Unknown here is what tells Validate to look up the scanner type in the dataset file.
        /// </summary>
        [JsonIgnore]
        public ScannerType ScannerType { get; set; } = ScannerType.Unknown;

        /// <summary>
        /// Mount type and monopod height keep these defaults when refOffset is empty; a handheld
        /// value changes only the mount type.
        /// </summary>
        [JsonIgnore]
        public MountType MountType { get; set; } = MountDetails.DefaultMountType;

        [JsonIgnore]
        public double? MonopodHeight { get; set; } = MountDetails.DefaultMonopodHeight;

        /// <summary>
        /// The custom offsets stay null unless refOffset uses the custom form.
        /// </summary>
        [JsonIgnore]
        public double? ScannerCustomXOffset { get; set; } = null;

        [JsonIgnore]
        public double? ScannerCustomYOffset { get; set; } = null;

        [JsonIgnore]
        public double? ScannerCustomZOffset { get; set; } = null;

        /// <summary>
        /// Each file check runs only when its path is non-empty, so omitted files are allowed, and
        /// the first failing check returns its reader's message. A scanner type that cannot be read
        /// is not an error; it simply stays Unknown.
        /// </summary>
        public static bool Validate(A2CLauncherOptions options, out string errorMessage)
        {
            if (options == null)
            {
                errorMessage = "No options defined in the launcher file.";
                return false;
            }

            if (!string.IsNullOrEmpty(options.ControlPointsFilePath) && !new ControlPointFile(options.ControlPointsFilePath).Read(out errorMessage))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(options.TrajectoryFilePath) && !RevoTrajectoryPoint.IsAValidTrajectoryFile(options.TrajectoryFilePath, out errorMessage))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(options.DiagnosticsFilePath) && !new DiagnosticsFile(options.DiagnosticsFilePath).Read(out errorMessage))
            {
                return false;
            }

            if (options.ScannerType == ScannerType.Unknown && AttemptToReadScannerTypeFromDotGarviTorFile(options.DotGarviTorFilePath, out ScannerType scannerType))
            {
                options.ScannerType = scannerType;
            }

            if (!AttemptToParseRefOffsetString(options, out errorMessage))
            {
                return false;
            }
            
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// For a null or empty path, returns false with Unknown without touching the disk.
        /// Otherwise it returns the reader's result and drops the reader's error message.
        /// </summary>
        public static bool AttemptToReadScannerTypeFromDotGarviTorFile(string dotGarviTorFilePath, out ScannerType scannerType)
        {
            scannerType = ScannerType.Unknown;
            if (string.IsNullOrEmpty(dotGarviTorFilePath))
            {
                return false;
            }

            string _ = null;
            return DGSReader.GetScannerType(dotGarviTorFilePath, out scannerType, out _);
        }

        /// <summary>
        /// This pattern is not anchored, so any value that contains handheld anywhere, such as
        /// xhandheldy, counts as handheld.
        /// </summary>
        private static Regex s_HandheldRegex = new Regex("handheld");
        private static Regex s_MonopodRegex = new Regex("^monopod:(" + RegexSubstrings.FloatingPointRegex + ")$");
        /// <summary>
        /// Groups 1, 3 and 5 are read as the three numbers, so each floating-point substring is
        /// taken to add one group of its own; a change in that pattern shifts these indexes.
        /// </summary>
        private static Regex s_CustomRegex = new Regex("^custom:(" + RegexSubstrings.FloatingPointRegex + "):(" + RegexSubstrings.FloatingPointRegex + "):(" + RegexSubstrings.FloatingPointRegex + ")$");

        /// <summary>
        /// Tries handheld, then monopod, then custom. For example, monopod:1.5 gives Monopod with
        /// height 1.5, and custom:0.1:0.2:0.3 gives Custom with offsets 0.1, 0.2 and 0.3. An empty
        /// value succeeds with nothing changed, and anything else fails with a general message.
        /// </summary>
        private static bool AttemptToParseRefOffsetString(A2CLauncherOptions options, out string errorMessage)
        {
            errorMessage = "";
            if (string.IsNullOrEmpty(options.RefOffset))
            {
                return true;
            }

            try
            {
                if (s_HandheldRegex.Match(options.RefOffset).Success)
                {
                    options.MountType = MountType.Handheld;
                    return true;
                }
            }
            catch { }

            // An exception from one form is swallowed by its catch, and the next form is tried.
            try
            {
                Match monopodMatch = s_MonopodRegex.Match(options.RefOffset);
                if (monopodMatch.Success)
                {
                    // Parsing uses the invariant culture, so the dot decimal that the regex
                    // accepts is read the same on every machine.
                    if (double.TryParse(monopodMatch.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double monopodHeight))
                    {
                        options.MountType = MountType.Monopod;
                        options.MonopodHeight = monopodHeight;
                        return true;
                    }
                    // Once the monopod pattern has matched, a parse failure ends the search here
                    // instead of trying the custom form.
                    errorMessage = $"Invalid monopod height.";
                    return false;
                }
            }
            catch { }
            
            try
            {
                Match customOffsetMatch = s_CustomRegex.Match(options.RefOffset);
                if (customOffsetMatch.Success)
                {
                    if (double.TryParse(customOffsetMatch.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double xOffset) && double.TryParse(customOffsetMatch.Groups[3].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double yOffset) && double.TryParse(customOffsetMatch.Groups[5].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double zOffset))
                    {
                        options.MountType = MountType.Custom;
                        options.ScannerCustomXOffset = xOffset;
                        options.ScannerCustomYOffset = yOffset;
                        options.ScannerCustomZOffset = zOffset;
                        return true;
                    }
                    errorMessage = $"Invalid custom offset.";
                    return false;
                }
            }
            catch { }

            errorMessage = "Invalid reference offset information.";
            return false;
        }
    }
}
