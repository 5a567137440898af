/*
 * IntegrateGPS in a derived class finds the transformation and sets Transformation with the GPS
 * counts and error statistics through their protected setters; both write methods read that shared
 * state and return false while Transformation is still null, so IntegrateGPS has to succeed before
 * either is called. Output paths are fixed at construction: the cloud's can be given, and the
 * trajectory's is always derived from the input trajectory.
 */
using System;
using System.IO;
using System.Linq;
using GarviTor.General.Extensions;
using GarviTor.Spatial.LASZ;
using GarviTor.Utilities.FileHandling;
using GarviTor.ZEB.GPSIntegration.Calibration;
using GarviTor.ZEB.TrajFileHandlers;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarviTor.ZEB.GPSIntegration
{
    /// <summary>
    /// Geo-references a ZEB trajectory and its point cloud: IntegrateGPS finds the rigid transformation
    /// from the trajectory's frame to the map frame, then the transformed trajectory and cloud and the
    /// processing statistics are written.
    /// </summary>
    public abstract class GpsIntegrationBase
    {
        private const string s_GeoreferencedSuffix = "_georeferenced";

        protected GpsIntegrationBase(string zebTrajectoryFile, string gpsTrajectoryFile, string pointCloudFile, string outputPointCloudFile,
            GpsSystemCalibrationInfo calibrationInfo, GpsProcessingOptions processingOptions)
        {
            ZebTrajectoryFile = zebTrajectoryFile;
            GpsTrajectoryFile = gpsTrajectoryFile;
            PointCloudFile = pointCloudFile;
            // A null or empty output path falls back to the input cloud's own name with the
            // georeferenced suffix appended, so the output lands beside the input.
            OutputFilePath = string.IsNullOrEmpty(outputPointCloudFile) ? pointCloudFile.AppendToFileName(s_GeoreferencedSuffix) : outputPointCloudFile;
            CalibrationInfo = calibrationInfo;
            ProcessingOptions = processingOptions;
        }

        public string ZebTrajectoryFile { get; }
        public string GpsTrajectoryFile { get; }
        public string PointCloudFile { get; }
        public GpsSystemCalibrationInfo CalibrationInfo { get; }
        public GpsProcessingOptions ProcessingOptions { get; }

        /// <summary>The geo-referenced point cloud.</summary>
        public string OutputFilePath { get; }

        /// <summary>The geo-referenced trajectory, beside the input trajectory.</summary>
        public string OutputTrajectoryFilePath => ZebTrajectoryFile.AppendToFileName(s_GeoreferencedSuffix);

        /// <summary>The 4x4 transformation from the trajectory's frame to the map frame, once IntegrateGPS succeeded.</summary>
        public Matrix<double> Transformation { get; protected set; }

        /// <summary>GPS positions read and those matched to the trajectory and used.</summary>
        public int GpsPointsRead { get; protected set; }
        public int GpsPointsUsed { get; protected set; }

        /// <summary>Distances (metres) between the used GPS positions and the transformed antenna positions.</summary>
        public double RmsError { get; protected set; }
        public double MaximumError { get; protected set; }

        /// <summary>Finds the transformation; false with the reason if it cannot be found.</summary>
        public abstract bool IntegrateGPS(out string errorMessage);

        /// <summary>
        /// Steps run in order and stop at the first failure: result check, format check, both
        /// output folders, trajectory, then point cloud.
        /// </summary>
        public bool WriteTransformedTrajectoryToFiles(out string errorMessage)
        {
            if (Transformation == null)
            {
                errorMessage = "No GPS integration result to write.";
                return false;
            }
            // The factory checks the file's content, trying the .gs-traj format before the text
            // format; null means it matched neither.
            TxtFileHandler handler = TrajFileHandlerFactory.CreateTrajFileHandler(ZebTrajectoryFile);
            if (handler == null)
            {
                errorMessage = "The ZEB trajectory file is not of a known format.";
                return false;
            }
            // The || short-circuits, so the cloud's folder is not attempted when the trajectory's
            // fails, and errorMessage keeps the first failure's reason.
            if (!FolderUtilities.CreateFolderForFile(OutputTrajectoryFilePath, "geo-referenced trajectory", out errorMessage)
                || !FolderUtilities.CreateFolderForFile(OutputFilePath, "geo-referenced point cloud", out errorMessage))
                return false;
            if (!handler.ReadTransformAndWriteTrajectory(ZebTrajectoryFile, OutputTrajectoryFilePath, Transformation, out errorMessage))
                return false;
            // The cloud's result becomes the method's result; when it fails, the geo-referenced
            // trajectory has already been written and stays on disk.
            return LASZFileReadWrite.ReadTransformAndWritePointsToLASZFile(PointCloudFile, OutputFilePath, Transformation, out errorMessage);
        }

        public bool WriteProcessingInformationToFile(string filePath, out string errorMessage)
        {
            if (Transformation == null)
            {
                errorMessage = "No GPS integration result to write.";
                return false;
            }
            // The matrix is written as four JSON arrays, one per row, so it needs at least four
            // rows; this runs before the try, so its exceptions are thrown rather than reported
            // through errorMessage.
            var information = new JObject(
                new JProperty("epsgCode", ProcessingOptions.EpsgCode),
                new JProperty("gpsPointsRead", GpsPointsRead),
                new JProperty("gpsPointsUsed", GpsPointsUsed),
                new JProperty("rmsError", RmsError),
                new JProperty("maximumError", MaximumError),
                new JProperty("leverArm", new JArray(CalibrationInfo.LeverArmX, CalibrationInfo.LeverArmY, CalibrationInfo.LeverArmZ)),
                new JProperty("transformation", new JArray(Enumerable.Range(0, 4).Select(r => new JArray(Transformation.Row(r).ToArray())))));
            try
            {
                // GetFullPath makes a bare file name resolve to the current folder; otherwise
                // GetDirectoryName would return an empty string, which CreateDirectory rejects.
                string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
                Directory.CreateDirectory(folder);
                File.WriteAllText(filePath, information.ToString(Formatting.Indented));
            }
            catch (Exception e)
            {
                // Any path or I/O exception is reported through errorMessage instead of being
                // thrown.
                errorMessage = $"Cannot write the processing statistics ({e.Message}).";
                return false;
            }
            // Success leaves errorMessage empty rather than null.
            errorMessage = string.Empty;
            return true;
        }
    }
}
