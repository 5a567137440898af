/*
 * Removes point-cloud points whose distance from a scanner trajectory falls outside a
 * minimum-to-maximum range. String key/value parameters are parsed and checked by
 * GetParametersFromPipelineStrings, which serves both the factory and the verification entry
 * point. When the base classifier calls FindRetainedIndices, it loads the trajectory samples from
 * file. FilterCloudPoints then orders the active points by GPS time and walks the trajectory with
 * a forward-only cursor, pairing each point with the sample nearest in time. The results go into
 * the base fields m_IndicesToRetain and m_NumberOfRetainedIndices.
 */
using GarviTor.Classifiers;
using GarviTor.General.Comparers;
using GarviTor.General.Logging;
using GarviTor.Licensing.Utilities;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Utilities.FileHandling;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GarviTor.Tools.RangeFiltering.Common
{
    public class RangeFilter : LicensedClassifier<PointCloudData>
    {
        private readonly string m_ZebTrajectoryFile;

        /// <summary>
        /// Lower and upper distance bounds, both inclusive in the comparison. The warning text
        /// treats them as metres.
        /// </summary>
        private readonly double m_MinFilterRange;

        private readonly double m_MaxFilterRange = double.MaxValue;

        private static readonly Logger m_Logger = new Logger("Range Filter");

        /// <summary>
        /// FilterCloudPoints reads these two attributes: coordinates for the distance and GPS time
        /// for matching points to trajectory samples.
        /// </summary>
        public static readonly LasPointDataTypes[] RequiredDataTypes = new LasPointDataTypes[2]
        {
            LasPointDataTypes.XYZ,
            LasPointDataTypes.GpsTime
        };

        private RangeFilter(string zebTrajectoryFile, double minFilterRange, double maxFilterRange, ClassifierParameters classifierParameters, Logger logger)
         : base((ApplicationLicenceInfo)new RangeFilterToolInfo(), classifierParameters, logger)
        {
            m_ZebTrajectoryFile = zebTrajectoryFile;
            m_MinFilterRange = minFilterRange;
            m_MaxFilterRange = maxFilterRange;
        }

        /// <summary>
        /// Returns null when the parameters fail validation. Bounds where max &lt;= min, including
        /// equal values, become 0 to 120 with a warning.
        /// </summary>
        public static RangeFilter CreateRangeFilter(Dictionary<string, string> parameterDefinitions, Logger logger)
        {
            if (!GetParametersFromPipelineStrings(parameterDefinitions, out var zebTrajectoryFile, out var minFilterRange, out var maxFilterRange, out var classifierParameters))
            {
                return null;
            }

            if (maxFilterRange <= minFilterRange)
            {
                // This uses the static logger; the logger passed in goes only to the base class.
                m_Logger.Warning(string.Format("Invalid filter range of {0}m - {1}m. Reverting to default range 0m - 120m.", minFilterRange, maxFilterRange));
                minFilterRange = 0.0;
                maxFilterRange = 120.0;
            }

            return new RangeFilter(zebTrajectoryFile, minFilterRange, maxFilterRange, classifierParameters, logger);
        }

        /// <summary>
        /// Runs the same parsing purely for its pass/fail result and discards every output.
        /// </summary>
        public static bool RangeFilterParameterVerification(Dictionary<string, string> parameterPairs)
        {
            return GetParametersFromPipelineStrings(parameterPairs, out var _, out var _, out var _, out var _);
        }

        /// <summary>
        /// Fails on a null dictionary, on any empty key or value, on an unreadable trajectory file,
        /// on an unparsable number, or on a key that ClassifierParameters rejects. It also fails
        /// without a trajectory path, with neither bound given, or with a negative bound. A missing
        /// bound keeps its default, so giving only minRange leaves the maximum at double.MaxValue.
        /// </summary>
        private static bool GetParametersFromPipelineStrings(Dictionary<string, string> parameterPairs, out string zebTrajectoryFile, out double minFilterRange, out double maxFilterRange, out ClassifierParameters classifierParameters)
        {
            zebTrajectoryFile = "";
            minFilterRange = 0.0;
            maxFilterRange = double.MaxValue;
            classifierParameters = new ClassifierParameters();
            if (parameterPairs == null)
            {
                return false;
            }

            double? givenMinRange = null;
            double? givenMaxRange = null;
            string fileErrorMessage = null;
            string parameterErrorMessage = null;
            foreach (KeyValuePair<string, string> parameterPair in parameterPairs)
            {
                if (string.IsNullOrEmpty(parameterPair.Key) || string.IsNullOrEmpty(parameterPair.Value))
                {
                    return false;
                }

                if (parameterPair.Key == "trajectoryFilePath")
                {
                    if (!FileUtilities.ValidateFileForReading(parameterPair.Value, "trajectory", out fileErrorMessage))
                    {
                        return false;
                    }

                    zebTrajectoryFile = parameterPair.Value;
                }
                else if (parameterPair.Key == "minRange")
                {
                    // With invariant culture and AllowThousands, "1,000.5" parses as 1000.5.
                    if (!double.TryParse(parameterPair.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var parsedMinRange))
                    {
                        return false;
                    }

                    givenMinRange = parsedMinRange;
                    minFilterRange = parsedMinRange;
                }
                else if (parameterPair.Key == "maxRange")
                {
                    if (!double.TryParse(parameterPair.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var parsedMaxRange))
                    {
                        return false;
                    }

                    givenMaxRange = parsedMaxRange;
                    maxFilterRange = parsedMaxRange;
                }
                else if (!classifierParameters.SetParameterFromFileStrings(parameterPair, out parameterErrorMessage))
                {
                    return false;
                }
            }

            if (string.IsNullOrEmpty(zebTrajectoryFile) || (!givenMinRange.HasValue && !givenMaxRange.HasValue) || minFilterRange < 0.0 || maxFilterRange < 0.0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false with the loader's message if the trajectory cannot be read. Otherwise the
        /// filter result is stored in the base fields.
        /// </summary>
        protected override bool FindRetainedIndices(ref PointCloudData cloudPoints, out string errorMessage)
        {
            m_Logger?.Info("Starting range filtering...");
            m_Logger?.Info("Reading trajectory file...");
            if (!RevoTrajectoryPoint.CreateFromFile(m_ZebTrajectoryFile, out var trajectoryPoints, out errorMessage))
            {
                return false;
            }

            m_Logger?.Info("Filtering data by range...");
            m_IndicesToRetain = FilterCloudPoints(ref cloudPoints, trajectoryPoints, out var numberOfRetainedIndices);
            m_NumberOfRetainedIndices = numberOfRetainedIndices;
            return true;
        }

        /// <summary>
        /// The trajectory time stamps must ascend, and at least one sample is needed for
        /// trajectoryTimes[0]. The cursor only moves forward, so the matching costs one pass over
        /// both sequences.
        /// </summary>
        private int[] FilterCloudPoints(ref PointCloudData cloudPoints, RevoTrajectoryPoint[] trajectoryPoints, out int numberOfRetainedIndices)
        {
            double[] gpsTime = cloudPoints.GpsTime;
            numberOfRetainedIndices = 0;
            // This sorts the first ActiveIndicesCount entries in place by their GPS time. The loop
            // below treats the result as ascending in time.
            Array.Sort(m_Classifier.ActiveIndices, 0, m_Classifier.ActiveIndicesCount, new DoubleArrayAscendingComparer(gpsTime));
            List<double> trajectoryTimes = trajectoryPoints.Select((RevoTrajectoryPoint x) => x.TimeStamp).ToList();
            int lastTrajectoryIndex = trajectoryPoints.Count() - 1;
            List<int> retainedIndices = new List<int>(m_Classifier.ActiveIndicesCount);
            int trajectoryCursor = 0;
            for (int i = 0; i < m_Classifier.ActiveIndicesCount; i++)
            {
                int pointIndex = m_Classifier.ActiveIndices[i];
                double pointTime = cloudPoints.GpsTime[pointIndex];
                // Points earlier than the first trajectory sample are skipped, not matched to it.
                if (pointTime < trajectoryTimes[0])
                {
                    continue;
                }

                // Because the points are in time order, every later point is also past the
                // trajectory's end, so the loop stops.
                if (pointTime > trajectoryTimes[lastTrajectoryIndex])
                {
                    break;
                }

                // The cursor stops at the first sample whose time is at least the point's time, or
                // at the last sample.
                while (trajectoryCursor < lastTrajectoryIndex && pointTime > trajectoryTimes[trajectoryCursor])
                {
                    trajectoryCursor++;
                }

                int nearestTrajectoryIndex = trajectoryCursor;
                // On an exact time match the sample at the cursor is used. Otherwise the cursor is
                // above index 0 here, because equality with the first time is handled above, so
                // the index trajectoryCursor - 1 is valid.
                if (pointTime != trajectoryTimes[trajectoryCursor])
                {
                    double gapToPrevious = pointTime - trajectoryTimes[trajectoryCursor - 1];
                    double gapToNext = trajectoryTimes[trajectoryCursor] - pointTime;
                    // Times 10, 20, 30 and a point at 24 leave the cursor at index 2. The gaps are
                    // 4 and 6, so index 1 is chosen. At 25 the gaps tie and the later sample wins.
                    if (gapToPrevious < gapToNext)
                    {
                        nearestTrajectoryIndex--;
                    }
                }

                double dx = trajectoryPoints[nearestTrajectoryIndex].X - cloudPoints.XValues[pointIndex];
                double dy = trajectoryPoints[nearestTrajectoryIndex].Y - cloudPoints.YValues[pointIndex];
                double dz = trajectoryPoints[nearestTrajectoryIndex].Z - cloudPoints.ZValues[pointIndex];
                double range = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                if (range >= m_MinFilterRange && range <= m_MaxFilterRange)
                {
                    numberOfRetainedIndices++;
                    // This stores i, the position within the sorted ActiveIndices, rather than
                    // pointIndex.
                    retainedIndices.Add(i);
                }
            }

            return retainedIndices.ToArray();
        }
    }
}
