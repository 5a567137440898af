/*
 * Reads a diagnostics file and a trajectory file, then for each user event type finds that type's
 * events on the trajectory and writes them to one reference file in the output directory.
 * ExtractUserEventsProcessor keeps the paths, mount details and progress callback given to its
 * constructor. Process calls InputFileReader once, then loops over the event type enum, calling
 * UserEventUtilities and OutputFileWriter for each type. The first failure ends the run, returning
 * false with that step's error message, and files already written for earlier types are left in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.DataFiles.DataFileUtilities;
using GarviTor.DataFiles.Files;
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.General.FileHandling;
using GarviTor.Hardware.Mounts;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;

namespace GarviTor.Tools.ExtractUserEvents.Common
{
    public class ExtractUserEventsProcessor
    {
        /// <summary>
        /// May be null; every call uses a null-conditional invoke, so a null callback just means no
        /// progress output.
        /// </summary>
        private readonly Action<string> m_ProgressUpdate;

        private readonly string m_DiagnosticsFilePath;
        private readonly string m_TrajectoryFilePath;
        /// <summary>
        /// May be null, in which case reference point output is written without scanner offsets
        /// applied.
        /// </summary>
        private readonly MountDetails m_MountDetails;

        private readonly string m_OutputDirectoryPath;
        /// <summary>
        /// Optional; null or empty leaves the dataset prefix out of output file names.
        /// </summary>
        private readonly string m_DatasetName;

        public ExtractUserEventsProcessor(string diagnosticsFilePath, string trajectoryFilePath, MountDetails mountDetails, string outputDirectoryPath, string datasetName, Action<string> onProgressUpdate)
        {
            m_DiagnosticsFilePath = diagnosticsFilePath;
            m_TrajectoryFilePath = trajectoryFilePath;
            m_MountDetails = mountDetails;

            m_OutputDirectoryPath = outputDirectoryPath;
            m_DatasetName = datasetName;

            m_ProgressUpdate = onProgressUpdate;
        }

        /// <summary>
        /// Returns true only when every event type has been located and written; on failure
        /// errorMessage holds the failing step's message.
        /// </summary>
        public bool Process(out string errorMessage)
        {
            m_ProgressUpdate?.Invoke("Reading input files...");

            DiagnosticsFile diagnosticsFile;
            TrajectoryDataFile trajectoryFile;

            if (!InputFileReader.Read(m_DiagnosticsFilePath, m_TrajectoryFilePath, out diagnosticsFile, out trajectoryFile, out errorMessage))
            {
                return false;
            }

            // Declared outside the loop but reassigned through the out parameter on each pass, so
            // no list carries over between types.
            List<DiagnosticsUserEvent> userEventsOnTrajectory = null;

            // Output follows enum order. A type that Write's switch does not handle fails the
            // whole run, but only if that type has events on the trajectory.
            foreach (DiagnosticsUserEvent.UserEventType eventType in Enum.GetValues(typeof(DiagnosticsUserEvent.UserEventType)))
            {
                m_ProgressUpdate?.Invoke("");

                if (!UserEventUtilities.GetUserEventsOnTrajectory(eventType, diagnosticsFile, trajectoryFile, out userEventsOnTrajectory, out errorMessage, m_ProgressUpdate))
                {
                    return false;
                }

                if (!OutputFileWriter.Write(m_OutputDirectoryPath, m_DatasetName, eventType, m_MountDetails, userEventsOnTrajectory, out errorMessage))
                {
                    return false;
                }
            }

            return true;
        }
    }

    internal abstract class InputFileReader
    {
        internal static bool Read(string diagnosticsFilePath, string trajectoryFilePath, out DiagnosticsFile diagnosticsFile, out TrajectoryDataFile trajectoryFile, out string errorMessage)
        {
            // Created before the trajectory handler but only read after it, so a trajectory path
            // the factory rejects stops the run before the diagnostics file is read.
            diagnosticsFile = new DiagnosticsFile(diagnosticsFilePath);

            if (!TrajectoryFileHandlerFactory.ConstructHandler(trajectoryFilePath, out trajectoryFile, out errorMessage))
            {
                return false;
            }

            if (!diagnosticsFile.Read(out errorMessage))
            {
                return false;
            }

            if (!trajectoryFile.Read(out errorMessage))
            {
                return false;
            }

            // Clears any message left by the successful reads.
            errorMessage = "";
            return true;
        }
    }

    internal abstract class OutputFileWriter
    {
        internal static bool Write(string outputDirectoryPath, string datasetName, DiagnosticsUserEvent.UserEventType type, MountDetails mountDetails, List<DiagnosticsUserEvent> userEvents, out string errorMessage)
        {
            // A type with no events counts as success and writes no file.
            if (userEvents == null || userEvents.Count == 0)
            {
                errorMessage = string.Empty;
                return true;
            }

            // For example, dataset "Run1" gives "Run1_" + the type's identifying string + "." +
            // the extension; with no dataset name the "Run1_" prefix is dropped.
            string filePath = System.IO.Path.Combine(outputDirectoryPath,
                (string.IsNullOrEmpty(datasetName) ? "" : datasetName + "_") +
                DiagnosticsUserEvent.UserEventTypeMetadataPairs[type].ControlPointFileIdentifyingString +
                "." + FileTypeUtilities.GsRefFileExtension);

            GsRefFileContents fileContents = null;

            switch (type)
            {
                case DiagnosticsUserEvent.UserEventType.StaticControlPoint:
                    fileContents = new GsRefFileContents();
                    if (!fileContents.CreateFromStaticUserEvents(datasetName, (GeoXYZDataPoint)null, (List<string>)null, userEvents, out errorMessage))
                    {
                        return false;
                    }
                    break;
                case DiagnosticsUserEvent.UserEventType.ReferencePoint:
                    // Stays null when there are no mount details, and is passed to
                    // CreateFromReferenceUserEvents as null.
                    List<StaticPoint> staticPoints = null;

                    if (mountDetails is not null)
                    {
                        IList<StaticPoint> transformedCPs;
                        if (!TrajectoryMaths.ApplyScannerOffsets(mountDetails, userEvents, out transformedCPs, out errorMessage))
                        {
                            return false;
                        }
                        staticPoints = transformedCPs.ToList();
                    }

                    fileContents = new GsRefFileContents();
                    if (!fileContents.CreateFromReferenceUserEvents(datasetName, mountDetails, (GeoXYZDataPoint)null, (List<string>)null, userEvents, staticPoints, out errorMessage))
                    {
                        return false;
                    }
                    break;
                default:
                    errorMessage = "Unrecognised event type when writing to file.";
                    return false;
            }

            // The file is only created once its contents have been built without error, and its
            // write result becomes the method's result.
            return new GsRefJsonFile(filePath)
            {
                FileContents = fileContents
            }.Write(out errorMessage);
        }
    }
}
