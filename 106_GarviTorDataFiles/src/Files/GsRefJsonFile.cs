/*
 * Reads, writes and transforms JSON reference-point files, and builds their contents from targets,
 * control points or user events. GsRefJsonFile handles file I/O. Its transform path rereads the
 * source file, moves the translation part of a matrix into the global transform, applies the rest
 * of the matrix to each point's poses, and writes the result to a new path. GsRefFileContents
 * holds the metadata, mount details, global transform and reference points. Its public CreateFrom
 * methods validate their inputs and funnel into either a target builder or the shared
 * CreateFromUserEvents builder. That builder pairs trajectory events and offset points by index
 * and names points automatically when no names are given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GarviTor.Connect.Common;
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.General.FileHandling;
using GarviTor.General.JsonUtilities;
using GarviTor.Hardware.Mounts;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Utilities.Collections;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;

namespace GarviTor.DataFiles.Files
{
    public class GsRefJsonFile : TransformableDataFile
    {
        public GsRefFileContents FileContents { get; set; }

        public override string FileID { get; } = "gs-ref";

        public GsRefJsonFile(string filePath) : base(filePath)
        {
        }

        public static bool HasMatchingFileExtension(string filePath)
        {
            return TransformableDataFile.HasMatchingFileExtension(filePath, FileTypeUtilities.GsRefFileExtension);
        }

        /// <inheritdoc />
        protected override bool ReadDataFile(out string errorMessage)
        {
            FileContents = JsonFileIO<GsRefFileContents>.ReadFromFile(FilePath, FileID, out errorMessage);

            // Success requires both that no error was reported and that something was
            // deserialized.
            return string.IsNullOrEmpty(errorMessage) && FileContents != null;
        }

        /// <inheritdoc />
        protected override bool WriteDataFile(out string errorMessage)
        {
            if(FileContents == null)
            {
                errorMessage = $"There are no contents to write to the {FileID} file {FilePath}.";
                return false;
            }

            return JsonFileIO<GsRefFileContents>.WriteToFile(FilePath, FileContents, FileID, out errorMessage);
        }

        /// <summary>
        /// Create GS-REF file based on transformation of the current one.
        /// </summary>
        protected override bool ReadTransformWriteDataFile(string pathToWriteTo, Matrix<double> transformationMatrix, out string errorMessage)
        {
            // The matrix must be non-null and of the size accepted by the Transformations helper.
            if(transformationMatrix == null || !Spatial.Transformations.Transformations.IsValidSizeMatrix(transformationMatrix))
            {
                errorMessage = $"Invalid transformation matrix to apply to reference points.";
                return false;
            }

            FileContents = JsonFileIO<GsRefFileContents>.ReadFromFile(FilePath, FileID, out errorMessage);
            
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            if(FileContents == null)
            {
                errorMessage = $"Error while reading {FileID} file {FilePath}: File is empty.";
                return false;
            }

            // The copy keeps the source's data name and mount details. Its global transform starts
            // as the matrix's translation, and its reference-point list starts empty.
            var dataToWrite = new GsRefJsonFile(pathToWriteTo)
            {
                FileContents = new GsRefFileContents(this.FileContents.Metadata.Name)
                {
                    MountDetails = this.FileContents.MountDetails,
                    GlobalTransform = Spatial.Transformations.Transformations.TranslationFromTransformationMatrix(transformationMatrix),
                    ReferencePoints = new List<GsRefReferencePoint>()
                },
            };

            // When the source already has a global transform, it is combined with the new
            // translation using GeoXYZDataPoint's + operator, so translations accumulate across
            // repeated transforms.
            if (this.FileContents.GlobalTransform != null)
            {
                dataToWrite.FileContents.GlobalTransform += this.FileContents.GlobalTransform;
            }
            
            // Clearing the translation column leaves only the rotational part of the matrix for
            // the poses, because the translation has already been carried into GlobalTransform
            // above.
            var poseDataTransform = transformationMatrix.Clone();
            poseDataTransform[0, 3] = 0;
            poseDataTransform[1, 3] = 0;
            poseDataTransform[2, 3] = 0;            

            if(this.FileContents.ReferencePoints != null)
            {
                // Rebuilds each point with its type and name unchanged, passing through only the
                // pose data that exists; missing trajectory or reference data stays null.
                for(int i = 0; i < this.FileContents.ReferencePoints.Count; i++)
                {
                    PoseWithOrderAndTime trajectoryData = null;
                    if(this.FileContents.ReferencePoints[i].TrajectoryPointData != null)
                    {
                        trajectoryData = this.FileContents.ReferencePoints[i].TrajectoryPointData;
                        trajectoryData.TransformBy(poseDataTransform);
                    }

                    PoseWithOrder referencePointData = null;
                    if(this.FileContents.ReferencePoints[i].ReferencePointData != null)
                    {
                        referencePointData = this.FileContents.ReferencePoints[i].ReferencePointData;
                        referencePointData.TransformBy(poseDataTransform);
                    }

                    dataToWrite.FileContents.ReferencePoints.Add(new GsRefReferencePoint()
                    {
                        PointType = this.FileContents.ReferencePoints[i].PointType,
                        Name = this.FileContents.ReferencePoints[i].Name,
                        TrajectoryPointData = trajectoryData,
                        ReferencePointData = referencePointData,
                    });
                }
            }

            if (dataToWrite.FileContents == null)
            {
                errorMessage = $"Error while writing {FileID} file: No file contents to write.";
                return false;
            }

            if (!JsonFileIO<GsRefFileContents>.WriteToFile(pathToWriteTo, dataToWrite.FileContents, FileID, out errorMessage))
            {
                return false;
            }

            // Even after a successful write, any reported error message makes the result false.
            return string.IsNullOrEmpty(errorMessage);
        }
    }

    /// <summary>
    /// Serializable contents of a reference-point file. The metadata format, version and
    /// description are fixed constants, and only the data name varies.
    /// </summary>
    public class GsRefFileContents
    {
        private const string s_Format = "reference-points";
        private const string s_Version = "1.0";
        private const string s_Description = "Reference Point Data";
        private const string s_ReflectiveTargetsDefaultNamePrefix = "R";

        /// <summary>
        /// Required.Always makes deserialization reject JSON that has no "metadata" object.
        /// </summary>
        [JsonProperty(PropertyName = "metadata", Required = Required.Always)]
        public JsonMetadata Metadata { get; set; }

        /// <summary>
        /// Null mount details or a null transform are left out of the JSON entirely rather than
        /// written as null.
        /// </summary>
        [JsonProperty(PropertyName = "mountDetails", NullValueHandling = NullValueHandling.Ignore)]
        public MountDetails MountDetails { get; set; }

        [JsonProperty(PropertyName = "transform", NullValueHandling = NullValueHandling.Ignore)]
        public GeoXYZDataPoint GlobalTransform { get; set; }

        [JsonProperty(PropertyName = "referencePoints")]
        public List<GsRefReferencePoint> ReferencePoints { get; set; }

        public GsRefFileContents()
        { }

        public GsRefFileContents(string dataName)
        {
            this.Metadata = new JsonMetadata(s_Format, s_Version, dataName, s_Description);
        }

        [JsonIgnore]
        public static string StationaryPeriodDefaultNamePrefix  = "S";

        /// <summary>
        /// Save data to a file
        /// </summary>
        /// <returns>Succeeded or not</returns>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public bool CreateFromTargets(string dataName, GeoXYZDataPoint transform, List<string> names, List<GeoXYZDataPoint> targetPoints, out string errorMessage)
        {
            if(targetPoints.IsNullOrEmpty())
            {
                errorMessage = $"No target positions to write to file.";
                return false;
            }

            var noOfTargets = targetPoints.Count;

            if (names == null)
            {
                // For example, three targets with no names become "R1", "R2" and "R3".
                names = AutoName(s_ReflectiveTargetsDefaultNamePrefix, noOfTargets);
            }
            else if (names.Count != noOfTargets)
            {
                errorMessage = $"Mismatch in number of event data points and point names.";
                return false;
            }

            this.Metadata = new JsonMetadata(s_Format, s_Version, dataName, s_Description);
            this.GlobalTransform = transform;

            this.ReferencePoints = new List<GsRefReferencePoint>(noOfTargets);

            for(int i = 0; i < noOfTargets; i++)
            {
                var referencePoint = new GsRefReferencePoint()
                {
                    PointType = ReferencePointType.ReflectiveTarget,
                    Name = names[i],
                    ReferencePointData = new PoseWithOrder(targetPoints[i]),
                };

                this.ReferencePoints.Add(referencePoint);
            }

            errorMessage = string.Empty;
            return true;
        }

        #region Control points

        /// <summary>
        /// Save data to a file
        /// </summary>
        /// <param name="pointType">Origin of the control points</param>
        /// <param name="dataName">Name of the data exported</param>
        /// <param name="mountDetails">Which setup was used to collect the data</param>
        /// <param name="transform">Global transform</param>
        /// <param name="names">Names of the points exported</param>
        /// <param name="trajectoryData">Data as exported in the A2C file</param>
        /// <param name="offsetReferencePoints">Data as exported in the C2C file</param>
        /// <param name="errorMessage">Error message</param>
        /// <returns>Succeeded or not</returns>
        public bool CreateFromA2CData(ReferencePointType pointType, string dataName, MountDetails mountDetails, GeoXYZDataPoint transform, List<string> names, List<RevoTrajectoryRPHPoint> trajectoryData, List<StaticPoint> offsetReferencePoints, out string errorMessage)
        {
            if(names.IsNullOrEmpty())
            {
                errorMessage = $"No control point names to write.";
                return false;
            }

            if(trajectoryData.IsNullOrEmpty())
            {
                errorMessage = $"No control point trajectory data to write.";
                return false;
            }

            if (offsetReferencePoints.IsNullOrEmpty())
            {
                errorMessage = $"No control point transformed data to write.";
                return false;
            }

            if (names.Count != trajectoryData.Count || names.Count != offsetReferencePoints.Count)
            {
                errorMessage = $"Control point data sets should be the same size.";
                return false;
            }

            // Each row's X, Y, Z, roll, pitch and heading are copied field by field into the event
            // pose.
            var trajectoryEventData = trajectoryData.Select(x => new DiagnosticsUserEvent(DiagnosticsUserEvent.UserEventType.ControlPointManual, x.TimeStamp, new XYZRPHPoint(x.X, x.Y, x.Z, x.Roll, x.Pitch, x.Heading)))
                .ToList();

            return this.CreateFromUserEvents(pointType, dataName, mountDetails, transform, names, trajectoryEventData, offsetReferencePoints, out errorMessage);
        }


        /// <summary>
        /// Save data to a file
        /// </summary>
        /// <param name="pointType">Origin of the control points</param>
        /// <param name="dataName">Name of the data exported</param>       
        /// <param name="mountDetails">Which setup was used to collect the data</param>
        /// <param name="transform">Global transform</param>
        /// <param name="names">Names of the points exported</param>
        /// <param name="trajectoryData">Data as exported in the CPR file</param>
        /// <param name="offsetReferencePoints">Data as exported in the CTR file</param>
        /// <param name="errorMessage">Error message</param>
        /// <returns>Succeeded or not</returns>
        public bool CreateFromCPRData(ReferencePointType pointType, string dataName, MountDetails mountDetails, GeoXYZDataPoint transform, List<string> names, List<StaticPoint> trajectoryData, List<StaticPoint> offsetReferencePoints, out string errorMessage)
        {
            if (names.IsNullOrEmpty())
            {
                errorMessage = $"No control point names to write.";
                return false;
            }

            if (trajectoryData.IsNullOrEmpty())
            {
                errorMessage = $"No control point trajectory data to write.";
                return false;
            }

            if (offsetReferencePoints.IsNullOrEmpty())
            {
                errorMessage = $"No control point transformed data to write.";
                return false;
            }

            if (names.Count != trajectoryData.Count || names.Count != offsetReferencePoints.Count)
            {
                errorMessage = $"Control point data sets should be the same size.";
                return false;
            }

            // We just set the reference point data to the CTR
            var trajectoryEventData = trajectoryData.Select(x => new DiagnosticsUserEvent(DiagnosticsUserEvent.UserEventType.ControlPointManual, x.Time, new XYZRPHPoint(x.XYZ.X, x.XYZ.Y, x.XYZ.Z, x.Roll, x.Pitch, x.Heading)))
                .ToList();

            return this.CreateFromUserEvents(pointType, dataName, mountDetails, transform, names, trajectoryEventData, offsetReferencePoints, out errorMessage);
        }        

        #endregion
        #region Reference user events

        /// <summary>
        /// Accepts only ControlPointManual events and stores them as ReferenceEvent points. Offset
        /// points may be null or empty, in which case each point holds trajectory data only.
        /// </summary>
        public bool CreateFromReferenceUserEvents(string dataName, MountDetails mountDetails, GeoXYZDataPoint transform, List<string> names, List<DiagnosticsUserEvent> trajectoryEventData, List<StaticPoint> offsetReferencePoints, out string errorMessage)
        {
            if (trajectoryEventData.IsNullOrEmpty())
            {
                errorMessage = $"No reference user events to write.";
                return false;
            }

            // One event of any other type rejects the whole list.
            if(trajectoryEventData.Any(x => x.Type != DiagnosticsUserEvent.UserEventType.ControlPointManual))
            {
                errorMessage = $"Trying to write wrong data type to reference user events file.";
                return false;
            }

            return this.CreateFromUserEvents(ReferencePointType.ReferenceEvent, dataName, mountDetails, transform, names, trajectoryEventData, offsetReferencePoints, out errorMessage);
        }

        #endregion

        #region Static user events

        /// <summary>
        /// Save data to a file
        /// </summary>
        /// <param name="dataName">Name of the data exported</param>
        /// <param name="transform">Global transform</param>
        /// <param name="names">Names of the points exported</param>
        /// <param name="trajectoryEventData">Static user event data</param>
        /// <param name="errorMessage">Error message</param>
        /// <returns>Succeeded or not</returns>
        public bool CreateFromStaticUserEvents(string dataName, GeoXYZDataPoint transform, List<string> names, List<DiagnosticsUserEvent> trajectoryEventData, out string errorMessage)
        {
            if (trajectoryEventData.IsNullOrEmpty())
            {
                errorMessage = $"No static user events to write.";
                return false;
            }

            if (trajectoryEventData.Any(x => x.Type != DiagnosticsUserEvent.UserEventType.Static))
            {
                errorMessage = $"Trying to write wrong data type to static user events file.";
                return false;
            }

            return this.CreateFromUserEvents(ReferencePointType.StaticEvent, dataName, null, transform, names, trajectoryEventData, null, out errorMessage);
        }

        #endregion

        /// <summary>
        /// Shared builder. It pairs the i-th trajectory event with the i-th offset point and name,
        /// and at least one of the two data lists must be non-empty. The point count comes from the
        /// events when present, otherwise from the offsets. The builder replaces Metadata,
        /// MountDetails, GlobalTransform and ReferencePoints together.
        /// </summary>
        private bool CreateFromUserEvents(ReferencePointType pointType, string dataName, MountDetails mountDetails, GeoXYZDataPoint transform, List<string> names, List<DiagnosticsUserEvent> trajectoryEventData, List<StaticPoint> offsetReferencePoints, out string errorMessage)
        {
            var trajectoryDataIsValid = !trajectoryEventData.IsNullOrEmpty();
            var offsetReferencePointsAreValid = !offsetReferencePoints.IsNullOrEmpty();

            if(!trajectoryDataIsValid && !offsetReferencePointsAreValid)
            {
                errorMessage = $"No user events to write to file.";
                return false;
            }

            int noOfEventPoints;
            if (trajectoryDataIsValid)
            {
                noOfEventPoints = trajectoryEventData.Count;

                // When both lists are present, their lengths must agree; otherwise index pairing
                // would be meaningless.
                if (offsetReferencePointsAreValid && offsetReferencePoints.Count != noOfEventPoints)
                {
                    errorMessage = $"Mismatch in number of on and off trajectory event data points.";
                    return false;
                }
            }
            else
            {
                noOfEventPoints = offsetReferencePoints.Count;
            }            

            if (names == null)
            {
                // The prefix comes from the first event's ControlPointNameIdentifyingCharacters.
                // For example, with prefix P and three events, the names are P1, P2 and P3.
                names = AutoName(trajectoryEventData[0].ControlPointNameIdentifyingCharacters, noOfEventPoints);
            }
            else if (names.Count != noOfEventPoints)
            {
                errorMessage = $"Mismatch in number of event data points and point names.";
                return false;
            }

            this.Metadata = new JsonMetadata(s_Format, s_Version, dataName, s_Description);
            this.MountDetails = mountDetails;
            this.GlobalTransform = transform;

            this.ReferencePoints = new List<GsRefReferencePoint>(noOfEventPoints);

            for(int i = 0; i < noOfEventPoints; i++)
            {
                var referencePoint = new GsRefReferencePoint()
                {
                    PointType = pointType,
                    Name = names[i],
                };

                if (trajectoryDataIsValid)
                {
                    referencePoint.TrajectoryPointData = new PoseWithOrderAndTime(trajectoryEventData[i]);
                }

                if (offsetReferencePointsAreValid)
                {
                    // Offset points are stored with heading-pitch-roll rotation order, while
                    // target points built by CreateFromTargets use PoseWithOrder's single-argument
                    // constructor.
                    referencePoint.ReferencePointData = new PoseWithOrder(offsetReferencePoints[i].ConvertToPoseData(), PoseWithOrder.RPHOrder.HeadingPitchRoll);
                }

                this.ReferencePoints.Add(referencePoint);
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Numbers from 1, not 0. For example, AutoName("S", 2) returns ["S1", "S2"], and a count
        /// of 0 returns an empty list.
        /// </summary>
        private List<string> AutoName(string id, int count)
        {
            return Enumerable.Range(1, count).Select(x => $"{id}{x}").ToList();
        }
    }
}
