/*
 * Finds stationary points in a trajectory file and writes them out as a control point file.
 * Process reports progress through the optional callback. It asks the trajectory helper for unique
 * static points using the stored thresholds and duplicate setting, and keeps only their positions.
 */
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.DataFiles.Files;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial.DataStructures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GarviTor.Tools.AdjustToControl.Common
{
    public class StaticPointFinderProcessor
    {
        private readonly string m_ZebTrajectoryFileIn;
        private readonly string m_OutputFolder;
        private readonly double? m_VelocityThreshold;
        private readonly uint? m_MinimumStaticDurationS;
        /// <summary>
        /// This initialiser is always overwritten by the constructor.
        /// </summary>
        private readonly bool m_RemoveDuplicates = true;
        private readonly string m_DatasetName;
        private readonly Action<string> m_ProgressUpdate;

        public StaticPointFinderProcessor(string zebTrajectoryFileIn, string outputFolder, double? velocityThreshold, uint? minimumStaticDurationS, bool removeDuplicates, string datasetName, Action<string> progressUpdate)
        {
            m_ZebTrajectoryFileIn = zebTrajectoryFileIn;
            m_OutputFolder = outputFolder;
            m_VelocityThreshold = velocityThreshold;
            m_MinimumStaticDurationS = minimumStaticDurationS;
            m_RemoveDuplicates = removeDuplicates;
            m_DatasetName = datasetName;
            m_ProgressUpdate = progressUpdate;
        }

        public bool Process(out string errorMessage)
        {
            m_ProgressUpdate?.Invoke("Finding stationary points in trajectory...");

            // Only the static point list is used; the trajectory points and the second array are
            // discarded.
            if (!TrajectoryMaths.FindUniqueStatics(m_ZebTrajectoryFileIn, m_VelocityThreshold, m_MinimumStaticDurationS, m_RemoveDuplicates, out RevoTrajectoryPoint[] _, out double[] _, out IList<StaticPoint> staticPoints, out errorMessage))
            {
                return false;
            }

            // With dataset site4 the file is site4_static.gs-ref; with no dataset name it is
            // static.gs-ref, placed in the output folder.
            string datasetNamePrefix = string.IsNullOrEmpty(m_DatasetName) ? "" : m_DatasetName + "_";
            string staticPointFileName = datasetNamePrefix + "static.gs-ref";
            ControlPointFile staticPointFile = new ControlPointFile(Path.Combine(m_OutputFolder, staticPointFileName));
            // IDs are numbered from one in list order, so three statics become C1, C2 and C3.
            List<ControlPoint> controlPoints = staticPoints.Select((staticPoint, index) => new ControlPoint("C" + (index + 1), staticPoint.XYZ)).ToList();
            staticPointFile.FileContents = new ControlPointFileContents(ControlPointFileContents.DefaultColumnHeadings, controlPoints);
            m_ProgressUpdate?.Invoke("Writing static point file...");
            // The write replaces the search's message.
            return staticPointFile.Write(out errorMessage);
        }
    }
}
