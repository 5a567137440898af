namespace GarviTor.Vision.Calibration
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using General;
    using General.Extensions;
    using General.JsonUtilities;
    using GarviTor.Connect;
    using GarviTor.Connect.Viewer;
    using static GarviTor.Connect.Viewer.ConnectImagePoseFile;
    using GarviTor.ImageProcessing.Camera;
    using GarviTor.Spatial.DataStructures;
    using Masking;
    using Newtonsoft.Json;

    /// <summary>
    /// Camera calibration file.
    /// </summary>
    public class CameraCalibrationFile
    {
        #region Public Properties

        #region not JSON

        /// <summary>
        /// Gets file extension for a Camera Calibration File.
        /// </summary>
        [JsonIgnore]
        public static string CameraCalFileExtension { get; } = ".json";
        /// <summary> Gets file name for a default camera cal file. </summary>
        [JsonIgnore]
        public static string DefaultFileName => "camera_cal.json";
        /// <summary>
        /// Gets vision system's default camera in relation to rig.
        /// </summary>
        [JsonIgnore]
        public static PoseData VisionDefaultCalibration => new PoseData(0.035, 0, 0.2, 0, 0, 0, true);
        /// <summary>
        /// Gets custom mask id.
        /// </summary>
        [JsonIgnore]
        public static string CustomMaskId => "Custom";

        #endregion not JSON

        #region JSON

        /// <summary>
        /// Gets or sets camera calibration metadata.
        /// </summary>
        [JsonProperty(PropertyName = "metadata")]
        public CameraCalibrationMetadata MetaData { get; set; }

        /// <summary>
        /// Gets or sets camera calibration lens parameters, including focal lengths, optical centre point, lens distortion.
        /// </summary>
        [JsonProperty(PropertyName = "lensParameters")]
        public ForwardRearCameraParameters LensParameters { get; set; }

        /// <summary>
        /// Gets or sets translation and rotation of the camera lens in relation to scanner centre.
        /// </summary>
        [JsonProperty(PropertyName = "systemCalibration")]
        public PoseData SystemCalibration { get; set; }
        /// <summary>
        /// Gets or sets a list of vertex sets to express mask/ background areas of images from camera.
        /// </summary>
        [JsonProperty(PropertyName = "maskAreas", NullValueHandling = NullValueHandling.Ignore)]
        public List<VertexSet> MaskAreas { get; set; }
        #endregion JSON

        #endregion Public Properties

        #region Static methods

        /// <summary>
        /// Gets mask for current scanner type, view and image type. 
        /// </summary>
        /// <param name="poseFileContents">Pose file contents.</param>
        /// <param name="image">Image must get mask for.</param>
        /// <param name="maskName">Mask name.</param>
        /// <param name="mask">Mask.</param>
        /// <param name="errorOrWarningMessage">Error if unsuccessful in getting mask or warning message is successful.</param>
        /// <param name="isFine">If true, then use a list of 'fine' masks, else use 'default' ones.</param>
        /// <returns>True if successful in getting mask.</returns>
        public static bool GetMask(ImagePoseFileContents poseFileContents, ImagePose image, string maskName, out VertexSet mask, out string errorOrWarningMessage, bool? isFine = null ) =>
            GetMask(maskName, poseFileContents.MetaData.Source.ScannerType.Value, image.ImageType.Value, out mask, out errorOrWarningMessage, isFine);


        /// <summary>
        /// Gets mask for current scanner type, view and image type. 
        /// </summary>
        /// <param name="poseFileContents">Pose file contents.</param>
        /// <param name="imageIndex">Index of Image must get mask for.</param>
        /// <param name="maskName">Mask name.</param>
        /// <param name="mask">Mask.</param>
        /// <param name="errorOrWarningMessage">Error if unsuccessful in getting mask or warning message is successful.</param>
        /// <param name="isFine">If true, then use a list of 'fine' masks, else use 'default' ones.</param>
        /// <returns>True if successful in getting mask.</returns>
        public static bool GetMask(ImagePoseFileContents poseFileContents, int imageIndex, string maskName, out VertexSet mask, out string errorOrWarningMessage, bool? isFine = null) =>
            GetMask(maskName, poseFileContents.MetaData.Source.ScannerType.Value, poseFileContents.ImagePoseData[imageIndex].ImageType.Value, out mask, out errorOrWarningMessage, isFine);

        /// <summary>
        /// Gets mask for current scanner type, view and image type. 
        /// Where horizon has just 'forward' and 'rear' views, and 'image' and 'reflectance' image types.
        ///  Whilst orbits (2) have 8 different view types and 5 image types
        /// </summary>
        /// <param name="maskName">Mask name.</param>
        /// <param name="scannerType">Scanner type.</param>
        /// <param name="imageType">Image type.</param>
        /// <param name="mask">Mask.</param>
        /// <param name="errorOrWarningMessage">Error if unsuccessful in getting mask or warning message is successful.</param>
        /// <param name="isFine">If true, then use a list of 'fine' masks, else use 'default' ones.</param>
        /// <returns>True if successful in getting mask.</returns>
        public static bool GetMask(string maskName, PoseFileScannerType scannerType, ConnectImagePoseFile.ImageType imageType, out VertexSet mask, out string errorOrWarningMessage, bool? isFine = null)
        {
            // Horizon
            if (scannerType == PoseFileScannerType.Depth ||
                scannerType == PoseFileScannerType.Ambition)
            {
                // Depth and Ambition scanners use one shared mask list, chosen by name only, so
                // the image type and isFine are ignored for them.
                return DefaultMasks.GetMask(maskName, out mask, out errorOrWarningMessage);
            }
            // Orbis
            if (scannerType == PoseFileScannerType.Orbis)
            {
                // Only Orbis masks depend on the image type and the fine or default choice; isFine
                // is passed on unchanged, including null.
                return Orbis1p5Masks.GetMask(maskName, imageType, isFine, out mask, out errorOrWarningMessage);
            }
            // Any other scanner type fails here with a null mask instead of throwing.
            errorOrWarningMessage = "Scanner type '" + scannerType.Description() + "' not recognised";
            mask = null;
            return false;
        }

        /// <summary>
        /// Checks whether a file has a Camera calibration extension.
        /// </summary>
        /// <param name="filePath">Path to value.</param>
        /// <returns>True if passes.</returns>
        public static bool HasACameraCalExtension(string filePath) => Path.GetExtension(filePath).ToLower() == CameraCalFileExtension;

        /// <summary>
        /// Is a camera calibration file.
        /// </summary>
        /// <param name="filePath">Path to value.</param>
        /// <returns>True if passes.</returns>
        public static bool IsValidCameraCalFile(string filePath)
        {
            // A file counts as valid only if it parses as a camera calibration; the error text is
            // discarded.
            return ReadFromJson(filePath, out var errorMsg) != null;
        }

        /// <summary>
        /// Writes camera calibration settings to file.
        /// </summary>
        /// <param name="filePath">Output file path.</param>
        /// <param name="fileCreationDate">File creation date.</param>
        /// <param name="calibrationDate">Calibration date.</param>
        /// <param name="calibrationNotes">Calibration notes.</param>
        /// <param name="hardwareInfo">Hardware information.</param>
        /// <param name="lensParameters">Lens parameters.</param>
        /// <param name="systemCalibration">Calibration of camera in relation to scanner's centre.</param>
        /// <param name="masks">Masks.</param>
        /// <param name="errorMessage">Error if fails.</param>
        public static bool WriteToJson(string filePath, int fileCreationDate,
            DateTime calibrationDate, string calibrationNotes,
            HardwareInfo hardwareInfo,
            ForwardRearCameraParameters lensParameters, PoseData systemCalibration,
            List<VertexSet> masks,
            out string errorMessage)
        {
            errorMessage = "";

            if (string.IsNullOrEmpty(filePath))
            {
                errorMessage = "No camera calibration output file specified.";
                return false;
            }

            if (lensParameters == null)
            {
                errorMessage = "Camera lens calibration parameters must be provided.";
                return false;
            }

            // The date is also stored as unix seconds of midnight of that day, so the time of day
            // is dropped; a calibration at 15:30 stores the same CalibrationTime as one at 09:00
            // on that day.
            var calData = new CalibrationMetaData
            {
                CalibrationDate = calibrationDate.ToString("dd MMM yy"),
                CalibrationTime = (int)calibrationDate.Date.ToUnixSeconds(),
                CalibrationNotes = calibrationNotes
            };

            // DataSource has no settable state; product name and version are read from the entry
            // assembly when serialised, so they describe the program writing the file.
            var source = new DataSource();

            var metadata = new CameraCalibrationMetadata
            {
                CreatedTime = fileCreationDate,
                CalibrationDetails = calData,
                Source = source,
                Hardware = hardwareInfo
            };

            var camCal = new CameraCalibrationFile
            {
                MetaData = metadata,
                LensParameters = lensParameters,
                SystemCalibration = systemCalibration,
                MaskAreas = masks
            };

            // Doubles are written through DoubleJsonConverter(12), giving lens and pose values far
            // more precision than the two used for dwell files.
            List<JsonConverter> converters = new List<JsonConverter> { new DoubleJsonConverter(12) };

            // Masks may be null; MaskAreas ignores nulls on write, so the maskAreas key is then
            // left out of the file.
            return JsonFileIO<CameraCalibrationFile>.WriteToFile(filePath, camCal, "camera calibration", converters, out errorMessage);
        }

        /// <summary>
        /// Reads Camera calibration settings from file.
        /// </summary>
        /// <param name="fileToRead">File path.</param>
        /// <param name="errorMessage">Error.</param>
        /// <returns>Camera Calibration if successfully read.</returns>
        public static CameraCalibrationFile ReadFromJson(string fileToRead, out string errorMessage)
        {
            var camCalOb = JsonFileIO<CameraCalibrationFile>.ReadFromFile(fileToRead, "camera calibration", out errorMessage);
            // A non-empty error message is treated as failure even if an object was returned, so
            // callers only get a result when both checks pass.
            if (!string.IsNullOrEmpty(errorMessage) || camCalOb == null) { return null; }

            return camCalOb;
        }

        /// <summary>
        /// Reads in mask from Camera Calibration file.
        /// </summary>
        /// <param name="fileToRead">File to read.</param>
        /// <param name="maskName">Mask name to read.</param>
        /// <param name="mask">Mask.</param>
        /// <param name="errorMessage">Error if unsuccessful in reading file.</param>
        /// <returns>True if passes.</returns>
        public static bool ReadMask(string fileToRead, string maskName, out VertexSet mask, out string errorMessage)
        {
            var camCal = CameraCalibrationFile.ReadFromJson(fileToRead, out errorMessage);
            // The error message from the read is passed through unchanged to the caller.
            if (camCal == null || !string.IsNullOrEmpty(errorMessage))
            {
                mask = null;
                return false;
            }
            // Lookup of a mask within the loaded file is shared with the instance method, so the
            // same name and vertex rules apply.
            if(!camCal.ReadMask(maskName, out mask, out errorMessage))
            {
                return false;
            }
            return true;
        }

        #endregion Static methods

        #region Public methods

        /// <summary>
        /// Reads in mask from Camera Calibration file.
        /// </summary>
        /// <param name="maskName">Mask name to read.</param>
        /// <param name="mask">Mask.</param>
        /// <param name="errorMessage">Error if unsuccessful in reading file.</param>
        /// <returns>True if passes.</returns>
        public bool ReadMask(string maskName, out VertexSet mask, out string errorMessage)
        {
            // A missing or empty mask list is reported separately from a missing name, so callers
            // can tell the two cases apart.
            if (!CheckContainsMasks())
            {
                mask = null;
                errorMessage = "No defined masks could be found within camera calibration file";
                return false;
            }

            // Names are compared case-insensitively and the first match wins when two masks share
            // a name; a mask with a null name or a null maskName would throw here.
            mask = MaskAreas.FirstOrDefault(x => x.Name.ToLower() == maskName.ToLower());

            if(mask == null)
            {
                errorMessage = "Mask '" + maskName + "' could not be found in camera calibration file";
                return false;
            }

            // A mask that is found but has no vertices is a failure, and the mask is still
            // returned through the out parameter.
            if (mask.Vertices == null || mask.Vertices.Count == 0)
            {
                errorMessage = "Mask '" + maskName + "' contains no vertices'";
                return false;
            }
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Checks camera calibration file contains masks.
        /// </summary>
        /// <returns>True if at least one mask is defined.</returns>
        public bool CheckContainsMasks() => MaskAreas != null && MaskAreas.Count > 0;

        #endregion Public methods
    }

    /// <summary>
    /// Camera calibration metadata.
    /// </summary>
    public class CameraCalibrationMetadata
    {
        #region Public Properties
        
        /// <summary>
        /// Gets CameraCalibrationFile version number.
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public string Version => "1.0";
        
        /// <summary>
        /// Gets CameraCalibrationFile name.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name => "GarviTor Vision System Camera Calibration File";

        /// <summary>
        /// Gets or sets file create time (unix seconds).
        /// </summary>
        [JsonProperty(PropertyName = "createdTime")]
        public int CreatedTime { get; set; }

        /// <summary>
        /// Gets file modified time (unix seconds).
        /// </summary>
        [JsonProperty(PropertyName = "modifiedTime")]
        public int ModifiedTime => (int)DateTime.Now.ToUnixSeconds();

        /// <summary>
        /// Gets or sets calibration details.
        /// </summary>
        [JsonProperty(PropertyName = "calibrationDetails")]
        public CalibrationMetaData CalibrationDetails { get; set; }

        /// <summary>
        /// Gets or sets data source producing the file.
        /// </summary>
        [JsonProperty(PropertyName = "source")]
        public DataSource Source { get; set; }

        /// <summary>
        /// Gets or sets hardware information.
        /// </summary>
        [JsonProperty(PropertyName = "hardware")]
        public HardwareInfo Hardware { get; set; }
        #endregion Public Properties
    }

    /// <summary>
    /// Calibration metadata.
    /// </summary>
    public class CalibrationMetaData
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets date of calibration.
        /// </summary>
        [JsonProperty(PropertyName = "calibrationDate")]
        public string CalibrationDate { get; set; }

        /// <summary>
        /// Gets or sets time of calibration (unix seconds).
        /// </summary>
        [JsonProperty(PropertyName = "calibrationTime")]
        public int CalibrationTime { get; set; }

        /// <summary>
        /// Gets or sets calibration notes.
        /// </summary>
        [JsonProperty(PropertyName = "calibrationNotes")]
        public string CalibrationNotes { get; set; } = "";
        #endregion Public Properties
    }

    /// <summary>
    /// Data source context.
    /// </summary>
    public class DataSource
    {
        #region Public Properties
        
        /// <summary>
        /// Gets capturing product.
        /// </summary>
        [JsonProperty(PropertyName = "product")]
        public string Product => Path.GetFileName(Assembly.GetEntryAssembly().CodeBase);

        /// <summary>
        /// Gets capturing product version.
        /// </summary>
        [JsonProperty(PropertyName = "productVersion")]
        public string ProductVersion => FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;

        #endregion
    }

    /// <summary>
    /// Camera and Scanner Hardware information
    /// </summary>
    public class HardwareInfo
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets camera type.
        /// </summary>
        [JsonProperty(PropertyName = "cameraType")]
        public string CameraType { get; set; } = "ZEB Vision";

        /// <summary>
        /// Gets or sets camera version.
        /// </summary>
        [JsonProperty(PropertyName = "cameraVersion")]
        public string CameraVersion { get; set; } = "";

        /// <summary>
        /// Gets or sets camera serial number.
        /// </summary>
        [JsonProperty(PropertyName = "cameraSerialNumber")]
        public string CameraSerialNumber { get; set; } = "";

        /// <summary>
        /// Gets or sets scanner type.
        /// </summary>
        [JsonProperty(PropertyName = "scannerType")]
        public string ScannerType { get; set; } = "ZEB Horizon";

        /// <summary>
        /// Gets or sets scanner version.
        /// </summary>
        [JsonProperty(PropertyName = "scannerVersion")]
        public string ScannerVersion { get; set; } = "";

        /// <summary>
        /// Gets or sets scanner serial number.
        /// </summary>
        [JsonProperty(PropertyName = "scannerSerialNumber")]
        public string ScannerSerialNumber { get; set; } = "";

        #endregion Public Properties
    }

    /// <summary>
    /// Contains a set of vertices and their name. Used to express mask/ background areas of images;.
    /// </summary>
    public class VertexSet
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets mask/ background area name.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets mask/ background area vertices.
        /// </summary>
        [JsonProperty(PropertyName = "vertices")]
        public List<Vertex> Vertices { get; set; }

        #endregion Public Properties
    }

    /// <summary>
    /// X and Y vertex position.
    /// </summary>
    public class Vertex
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets X vertex position.
        /// </summary>
        [JsonProperty(PropertyName = "x")]
        public double X { get; set; }
        /// <summary>
        /// Gets or sets Y vertex position.
        /// </summary>
        [JsonProperty(PropertyName = "y")]
        public double Y { get; set; }

        #endregion Public Properties
    }
}
