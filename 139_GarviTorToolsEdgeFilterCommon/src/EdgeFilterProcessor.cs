/*
 * Marks points of a point cloud for removal when, seen from some scanner position along a
 * trajectory, they lie on a local surface that the line of sight meets almost edge-on. Parameters
 * arrive as string pairs and are checked before a processor is built. FindRetainedIndices samples
 * the trajectory into positions, drops positions close to earlier ones, and then handles each
 * position in turn. For each position it finds visible points with an inversion kernel and a
 * convex hull, bins points into a panoramic raster, gathers nearby points from neighbouring
 * pixels, fits a plane, and tests the viewing angle. One shared array of discard flags carries
 * results across positions, and optional debug LASZ clouds can be written along the way.
 */
namespace GarviTor.Tools.EdgeFilter.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using GarviTor.Classifiers;
    using GarviTor.DataFiles.DataFileUtilities;
    using GarviTor.DataFiles.Files;
    using GarviTor.General.Extensions;
    using GarviTor.General.Logging;
    using GarviTor.Licensing.Utilities;
    using GarviTor.Maths.NumberTheory;
    using GarviTor.Maths.Statistics;
    using GarviTor.Spatial;
    using GarviTor.Spatial.DataStructures;
    using GarviTor.Spatial.Interpolants;
    using GarviTor.Spatial.LASZ;
    using GarviTor.Spatial.PCL;
    using GarviTor.Spatial.PointClouds;
    using GarviTor.Spatial.Rasters;
    using GarviTor.Spatial.Transformations;
    using GarviTor.Utilities.Collections;
    using GarviTor.Utilities.FileHandling;
    using MathNet.Numerics.LinearAlgebra;

    /// <summary>
    /// Discards points and keeps the rest, reporting the kept ones to the base classifier as
    /// positions within its active indices rather than as cloud indices.
    /// </summary>
    public class EdgeFilterProcessor : LicensedClassifier<PointCloudData>
    {
        /// <summary>
        /// Only XYZ coordinates are read from the point data.
        /// </summary>
        public static LasPointDataTypes[] RequiredDataTypes { get; } = new LasPointDataTypes[] { LasPointDataTypes.XYZ };

        private const string s_DebugLaszDirName = "debug-clouds";

        /// <summary>
        /// Passed to the exponential inversion kernel before every visibility search; it is not
        /// exposed as a parameter.
        /// </summary>
        private static readonly double s_DefaultHiddenPointRemovalOperator = -1e-4;
        /// <summary>
        /// Empty default paths make parameter parsing fail unless both files are supplied.
        /// </summary>
        private static readonly string s_DefaultLaszFilePath = string.Empty;
        private static readonly string s_DefaultTrajectoryFilePath = string.Empty;
        private static readonly double s_DefaultTimeStep = 5;
        private static readonly double s_DefaultPositionSimilarityThreshold = 1;
        private static readonly int s_DefaultRasterWidth = 6928;
        private static readonly double s_DefaultCharacteristicPointDistanceThreshold = 0.1;
        private static readonly bool s_DefaultShouldWriteAllDiscardedPointsDebugCloud = false;
        private static readonly bool s_DefaultShouldWriteIntermediateDebugClouds = false;

        private readonly string m_LaszFilePath;
        private readonly string m_TrajectoryFilePath;
        private readonly double m_TimeStep;
        private readonly double m_PositionSimilarityThreshold;
        private readonly PanoramicRasterProperties m_RasterProperties;
        /// <summary>
        /// Stored squared so neighbour tests can compare squared distances without taking a square
        /// root.
        /// </summary>
        private readonly double m_CharacteristicPointDistanceThresholdSquared;
        private readonly bool m_ShouldWriteAllDiscardedPointsDebugCloud;
        private readonly bool m_ShouldWriteIntermediateDebugClouds;

        public EdgeFilterProcessor(
          string laszFilePath,
          string trajectoryFilePath,
          double timeStep,
          double positionSimilarityThreshold,
          int rasterWidth,
          double characteristicPointDistanceThreshold,
          bool shouldWriteAllDiscardedPointsDebugCloud,
          bool shouldWriteIntermediateDebugClouds,
          ClassifierParameters parameters,
          Logger logger)
          : base(new EdgeFilterToolInfo(), parameters, logger)
        {
            m_LaszFilePath = laszFilePath;
            m_TrajectoryFilePath = trajectoryFilePath;
            m_TimeStep = timeStep;
            m_PositionSimilarityThreshold = positionSimilarityThreshold;
            // The raster geometry is fixed here from the width alone and shared by every binning
            // and window lookup.
            m_RasterProperties = new PanoramicRasterProperties(rasterWidth, hemisphereInPositiveX: true, zeroAzimuthFromNegativeY: true);
            // For example, the default threshold of 0.1 is stored as 0.01.
            m_CharacteristicPointDistanceThresholdSquared = Math.Pow(characteristicPointDistanceThreshold, 2);
            m_ShouldWriteAllDiscardedPointsDebugCloud = shouldWriteAllDiscardedPointsDebugCloud;
            m_ShouldWriteIntermediateDebugClouds = shouldWriteIntermediateDebugClouds;
        }

        /// <summary>
        /// Returns null when any parameter fails to parse or validate, or when either file path is
        /// missing.
        /// </summary>
        public static EdgeFilterProcessor CreateEdgeFilter(Dictionary<string, string> parameterDefinitions, Logger logger)
        {
            if (!GetParametersFromPipelineStrings(parameterDefinitions,
              out string laszFilePath,
              out string trajectoryFilePath,
              out double timeStep,
              out double positionSimilarityThreshold,
              out int rasterWidth,
              out double characteristicPointDistanceThreshold,
              out bool shouldWriteAllDiscardedPointsDebugCloud,
              out bool shouldWriteIntermediateDebugClouds,
              out ClassifierParameters classifierParameters))
            {
                return null;
            }

            return new EdgeFilterProcessor(
              laszFilePath,
              trajectoryFilePath,
              timeStep,
              positionSimilarityThreshold,
              rasterWidth,
              characteristicPointDistanceThreshold,
              shouldWriteAllDiscardedPointsDebugCloud,
              shouldWriteIntermediateDebugClouds,
              classifierParameters,
              logger);
        }

        /// <summary>
        /// Runs the same parsing and file checks as CreateEdgeFilter but keeps none of the values,
        /// so verifying already reads the input and trajectory files.
        /// </summary>
        public static bool EdgeFilterParameterVerification(Dictionary<string, string> parameterPairs)
        {
            return GetParametersFromPipelineStrings(parameterPairs,
              out _,
              out _,
              out _,
              out _,
              out _,
              out _,
              out _,
              out _,
              out _);
        }

        /// <summary>
        /// Positions are handled one after another. A point discarded at one position is skipped as
        /// a candidate at later positions, but it still serves as a neighbour, because the full
        /// raster is always built from every active index.
        /// </summary>
        protected override bool FindRetainedIndices(ref PointCloudData cloudPoints, out string errorMessage)
        {
            m_Logger?.Info("Starting edge filtering...");
            // One flag per cloud point, indexed by cloud index. Once set, a flag is never cleared.
            bool[] discardIndexArray = new bool[cloudPoints.XValues.Length];
            // Any failure while reading or sampling the trajectory ends filtering with that error
            // message.
            if (!GetScannerPositions(out List<Vector<double>> scannerPositions, out errorMessage))
            {
                return false;
            }
            m_Logger?.Info("");

            for (int i = 0; i < scannerPositions.Count; ++i)
            {
                int scannerPositionIndex = i + 1;
                // The position number is zero-padded to the digit count of the total; with 12
                // positions the format is d2, so the first header reads Position 01/12.
                string announcement = $"{new string('-', 3)} Position {scannerPositionIndex.ToString($"d{Math.Ceiling(Math.Log10(scannerPositions.Count))}")}/{scannerPositions.Count} {new string('-', 3)}";
                m_Logger?.Info(announcement);
                DateTime start = DateTime.Now;

                Vector<double> scannerPosition = scannerPositions[i];
                if (!GetSortedVisiblePointIndices(cloudPoints,
                  scannerPosition,
                  out int[] visiblePointIndices,
                  out errorMessage))
                {
                    return false;
                }
                int totalVisibleIndices = visiblePointIndices.Length;
                // Points already discarded at earlier positions are dropped here, so each point is
                // tested only until one position marks it.
                visiblePointIndices = visiblePointIndices.Where(x => !discardIndexArray[x]).ToArray();
                int unfilteredVisibleIndices = visiblePointIndices.Length;
                // This is the share of visible points still unfiltered. For example, 1,999 of
                // 3,000 gives 66.633..., and flooring ten times that before dividing by ten logs
                // 66.6 rather than rounding up.
                double percentFiltered = 100.0 * unfilteredVisibleIndices / totalVisibleIndices;
                double roundedPercentFiltered = Math.Floor(10 * percentFiltered) / 10;
                m_Logger?.Info($"Processing {unfilteredVisibleIndices:n0} out of {totalVisibleIndices:n0} points ({roundedPercentFiltered:f1}%) which have not already been filtered...");

                if (m_ShouldWriteIntermediateDebugClouds)
                {
                    if (!WriteSortedPointsToDebugLaszFile("all-unfiltered-visible-points", visiblePointIndices.ToList(), out errorMessage, scannerPositionIndex))
                    {
                        return false;
                    }
                }

                m_Logger?.Info("Running edge filter on visible data...");
                // The two rasters hold positions within their own index arrays: the full one
                // within the active indices, the visible one within the filtered visible indices.
                // EdgeFilter relies on this pairing.
                List<int>[,] fullIndexMap = BinPointsIntoRaster(cloudPoints, m_Classifier.ActiveIndices, m_Classifier.ActiveIndicesCount, scannerPosition);
                List<int>[,] visibleIndexMap = BinPointsIntoRaster(cloudPoints, visiblePointIndices, visiblePointIndices.Length, scannerPosition);
                EdgeFilter(cloudPoints,
                  fullIndexMap,
                  m_Classifier.ActiveIndices,
                  visibleIndexMap,
                  visiblePointIndices,
                  scannerPosition,
                  out int[] edgeVisiblePointIndices,
                  out int[] nonEdgeVisiblePointIndices);

                if (m_ShouldWriteIntermediateDebugClouds)
                {
                    if (!WriteSortedPointsToDebugLaszFile("discarded-visible-points", edgeVisiblePointIndices.ToList(), out errorMessage, scannerPositionIndex))
                    {
                        return false;
                    }
                    if (!WriteSortedPointsToDebugLaszFile("retained-visible-points", nonEdgeVisiblePointIndices.ToList(), out errorMessage, scannerPositionIndex))
                    {
                        return false;
                    }
                }

                // Flags are set only after this position's edge test has finished, so its own
                // discards cannot change its visible set.
                foreach (int edgeVisibleIndex in edgeVisiblePointIndices)
                {
                    discardIndexArray[edgeVisibleIndex] = true;
                }

                m_Logger?.Info($"Finished processing data from position {scannerPositionIndex} of {scannerPositions.Count}. {start.FormatProcessingTime("Elapsed time")}");
                m_Logger?.Info(new string('-', announcement.Length));
                m_Logger?.Info("");
            }

            if (m_ShouldWriteAllDiscardedPointsDebugCloud)
            {
                // The combined cloud is taken in active-index order and written beside the input
                // file rather than under a position folder.
                if (!WriteSortedPointsToDebugLaszFile("all-discarded-points",
                    m_Classifier.ActiveIndices.Take(m_Classifier.ActiveIndicesCount).Where(x => discardIndexArray[x]).ToList(),
                    out errorMessage))
                {
                    return false;
                }
            }

            // Update the retained indices: positions within the active indices.
            m_IndicesToRetain = Enumerable.Range(0, m_Classifier.ActiveIndicesCount).Where(i => !discardIndexArray[m_Classifier.ActiveIndices[i]]).ToArray();
            m_NumberOfRetainedIndices = m_IndicesToRetain.Count();

            m_Logger?.Info("Finished edge filtering.");
            return true;
        }

        /// <summary>
        /// Every out value is first set to its default, so keys that are absent keep their
        /// defaults. Any empty key or value, failed parse, or failed file check returns false at
        /// once. Keys that are not recognised are passed to the classifier parameters, which can
        /// reject them too.
        /// </summary>
        private static bool GetParametersFromPipelineStrings(
          Dictionary<string, string> parameterPairs,
          out string laszFilePath,
          out string trajectoryFilePath,
          out double timeStep,
          out double positionSimilarityThreshold,
          out int rasterWidth,
          out double characteristicPointDistanceThreshold,
          out bool shouldWriteAllDiscardedPointsDebugCloud,
          out bool shouldWriteIntermediateDebugClouds,
          out ClassifierParameters classifierParameters)
        {
            string errorMessage;
            laszFilePath = s_DefaultLaszFilePath;
            trajectoryFilePath = s_DefaultTrajectoryFilePath;
            timeStep = s_DefaultTimeStep;
            positionSimilarityThreshold = s_DefaultPositionSimilarityThreshold;
            rasterWidth = s_DefaultRasterWidth;
            classifierParameters = new ClassifierParameters();
            characteristicPointDistanceThreshold = s_DefaultCharacteristicPointDistanceThreshold;
            shouldWriteAllDiscardedPointsDebugCloud = s_DefaultShouldWriteAllDiscardedPointsDebugCloud;
            shouldWriteIntermediateDebugClouds = s_DefaultShouldWriteIntermediateDebugClouds;

            if (parameterPairs == null)
            {
                return false;
            }

            foreach (KeyValuePair<string, string> parameterPair in parameterPairs)
            {
                if (string.IsNullOrEmpty(parameterPair.Key) || string.IsNullOrEmpty(parameterPair.Value))
                {
                    return false;
                }

                if (parameterPair.Key == "laszFilePath")
                {
                    if (!FileUtilities.ValidateFileForReading(parameterPair.Value, "input point cloud", out errorMessage))
                    {
                        return false;
                    }
                    laszFilePath = parameterPair.Value;
                }
                else if (parameterPair.Key == "trajectoryFilePath")
                {
                    // The handler built here is only a check that the trajectory file can be
                    // opened; GetScannerPositions builds its own later.
                    if (!TrajectoryFileHandlerFactory.ConstructHandler(parameterPair.Value, out TrajectoryDataFile _, out errorMessage))
                    {
                        return false;
                    }
                    trajectoryFilePath = parameterPair.Value;
                }
                else if (parameterPair.Key == "timeStep")
                {
                    if (!double.TryParse(parameterPair.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out timeStep))
                    {
                        return false;
                    }
                }
                else if (parameterPair.Key == "positionSimilarityThreshold")
                {
                    if (!double.TryParse(parameterPair.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out positionSimilarityThreshold))
                    {
                        return false;
                    }
                }
                else if (parameterPair.Key == "rasterWidth")
                {
                    // Unlike the floating-point values, the width is parsed with the current
                    // culture and without thousands separators.
                    if (!int.TryParse(parameterPair.Value, out rasterWidth))
                    {
                        return false;
                    }
                }
                else if (parameterPair.Key == "characteristicPointDistanceThreshold")
                {
                    if (!double.TryParse(parameterPair.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out characteristicPointDistanceThreshold))
                    {
                        return false;
                    }
                }
                else if (parameterPair.Key == "shouldWriteAllDiscardedPointsDebugCloud")
                {
                    if (!bool.TryParse(parameterPair.Value, out shouldWriteAllDiscardedPointsDebugCloud))
                    {
                        return false;
                    }
                }
                else if (parameterPair.Key == "shouldWriteIntermediateDebugClouds")
                {
                    if (!bool.TryParse(parameterPair.Value, out shouldWriteIntermediateDebugClouds))
                    {
                        return false;
                    }
                }
                else if (!classifierParameters.SetParameterFromFileStrings(parameterPair, out errorMessage))
                {
                    return false;
                }
            }

            // Both file paths are required; every other value may fall back to its default.
            return !string.IsNullOrEmpty(laszFilePath) && !string.IsNullOrEmpty(trajectoryFilePath);
        }

        /// <summary>
        /// The trajectory is turned into a spline and sampled from its start to its end at steps of
        /// m_TimeStep. Each sample becomes a three-element vector, and positions close to an
        /// earlier one are then removed.
        /// </summary>
        private bool GetScannerPositions(out List<Vector<double>> scannerPositions, out string errorMessage)
        {
            scannerPositions = null;
            if (!TrajectoryFileHandlerFactory.ConstructHandler(m_TrajectoryFilePath, out TrajectoryDataFile trajectoryFile, out errorMessage))
            {
                return false;
            }

            if (!trajectoryFile.CreateTrajectorySpline(out CubicHermiteSpline<GeoXYZDataPoint> trajectory, out errorMessage))
            {
                return false;
            }

            List<double> trajectoryTimes = CollectionUtilities.Range(trajectory.InputRangeStart, trajectory.InputRangeEnd, m_TimeStep).ToList();
            if (!trajectory.InterpolateList(trajectoryTimes, out List<GeoXYZDataPoint> trajectoryPositions, out errorMessage))
            {
                return false;
            }

            scannerPositions = trajectoryPositions.Select(x => Vector<double>.Build.DenseOfArray(new double[] { x.X, x.Y, x.Z })).ToList();
            FilterSimilarScannerPositions(ref scannerPositions);
            m_Logger?.Info($"Found {scannerPositions.Count} positions to consider.");
            return true;
        }

        /// <summary>
        /// A position is dropped when it lies within the similarity threshold of any earlier
        /// position in the original list, including positions already dropped. With a threshold of
        /// 1 and positions at 0, 0.6 and 1.2 along a line, the one at 0.6 is dropped for being near
        /// 0, and the one at 1.2 is dropped for being near 0.6, so only the first is kept.
        /// </summary>
        private void FilterSimilarScannerPositions(ref List<Vector<double>> scannerPositions)
        {
            List<Vector<double>> preservedPositions = new List<Vector<double>>();

            for (int i = 0; i < scannerPositions.Count; ++i)
            {
                bool similarPositionFound = false;
                for (int j = 0; j < i; ++j)
                {
                    if ((scannerPositions[i] - scannerPositions[j]).L2Norm() < m_PositionSimilarityThreshold)
                    {
                        similarPositionFound = true;
                        break;
                    }
                }

                if (!similarPositionFound)
                {
                    preservedPositions.Add(scannerPositions[i]);
                }
            }

            scannerPositions = preservedPositions;
        }

        /// <summary>
        /// Returns cloud indices of the active points judged visible from the scanner position, in
        /// ascending order. An empty cloud is reported as an error.
        /// </summary>
        private bool GetSortedVisiblePointIndices(
            PointCloudData cloudPoints,
            Vector<double> scannerPosition,
            out int[] visiblePointIndices,
            out string errorMessage)
        {
            DateTime start = DateTime.Now;
            m_Logger?.Info("Finding points visible from current position...");
            visiblePointIndices = new int[cloudPoints.XValues.Length];
            int numVisiblePoints = 0;

            if (cloudPoints.XValues.Length == 0)
            {
                errorMessage = "Filtering was attempted on a point cloud containing no points";
                return false;
            }
            // Each active point is moved so that the scanner sits at the origin and is then
            // projected by the inversion kernel. The convex hull of the projected points, together
            // with the origin, decides visibility.
            ExponentialInversionKernel exponentialInversionKernel = new ExponentialInversionKernel();
            exponentialInversionKernel.SetHiddenPointRemovalOperator(s_DefaultHiddenPointRemovalOperator);
            SphericalProjection projection = new SphericalProjection(exponentialInversionKernel);

            const int DIMENSIONS = 3;
            // One extra triple is reserved for the origin point added after the loop.
            double[] doubleArray = new double[(m_Classifier.ActiveIndicesCount + 1) * DIMENSIONS];
            for (int i = 0; i < m_Classifier.ActiveIndicesCount; ++i)
            {
                PointUtilities.TranslateBy(cloudPoints.XValues[m_Classifier.ActiveIndices[i]], cloudPoints.YValues[m_Classifier.ActiveIndices[i]], cloudPoints.ZValues[m_Classifier.ActiveIndices[i]], -scannerPosition, out double x, out double y, out double z);
                GeoXYZDataPoint xyzDataPoint = new GeoXYZDataPoint(x, y, z);
                projection.Process(xyzDataPoint, out doubleArray[numVisiblePoints * DIMENSIONS], out doubleArray[(numVisiblePoints * DIMENSIONS) + 1], out doubleArray[(numVisiblePoints * DIMENSIONS) + 2]);
                // Until the hull step replaces it, this array maps the slot of each projected
                // point to its cloud index, so hull output can be translated back to cloud
                // indices.
                visiblePointIndices[numVisiblePoints] = m_Classifier.ActiveIndices[i];
                ++numVisiblePoints;
            }

            // With four or fewer points the hull is not computed, and every active point counts as
            // visible.
            if (numVisiblePoints > (DIMENSIONS + 1))
            {
                // Add a central point.
                ConvexHullFilterWrapper hullComputer = new ConvexHullFilterWrapper();
                doubleArray[numVisiblePoints * DIMENSIONS] = 0;
                doubleArray[(numVisiblePoints * DIMENSIONS) + 1] = 0;
                doubleArray[(numVisiblePoints * DIMENSIONS) + 2] = 0;
                // The hull routine reads numVisiblePoints + 1 points, with the origin last at slot
                // numVisiblePoints; the indices it returns are slots in doubleArray.
                if (!hullComputer.ApplyFilter(doubleArray, numVisiblePoints + 1, null, null, out int[] indexPairs, out int indexPairCount, out errorMessage))
                {
                    return false;
                }

                int[] hullPointIndices = new int[indexPairCount];
                int hullPointCount = 0;
                for (int i = 0; i < indexPairCount; ++i)
                {
                    // Hull entries that refer to the added origin point are not mapped to any
                    // cloud index, and are left out.
                    if (indexPairs[i] != numVisiblePoints)
                    {
                        hullPointIndices[hullPointCount++] = visiblePointIndices[indexPairs[i]];
                    }
                }

                visiblePointIndices = hullPointIndices;
                numVisiblePoints = hullPointCount;
            }

            // Callers depend on the result being in ascending order, and on it holding only the
            // visible points.
            Array.Resize(ref visiblePointIndices, numVisiblePoints);
            Array.Sort(visiblePointIndices);
            m_Logger?.Info($"Found {numVisiblePoints:n0} points visible from current position. {start.FormatProcessingTime("Elapsed time")}");
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Spherical coordinates are computed about the scanner position, or about the origin when
        /// none is given. They are then counted into the panoramic raster, with altitude on the
        /// rows and azimuth on the columns, both in degrees. Raster cells are read as null where
        /// nothing fell into them, and each cell holds positions within pointIndices.
        /// </summary>
        private List<int>[,] BinPointsIntoRaster(PointCloudData cloudPoints, int[] pointIndices, int countOfPointIndices, Vector<double> scannerPosition = null)
        {
            PointCloudUtilities.ComputeSphericalCoordinatesFromCartesianCoordinates(
              cloudPoints.XValues, cloudPoints.YValues, cloudPoints.ZValues,
              pointIndices, countOfPointIndices,
              out MathNet.Spatial.Units.Angle[] azimuthValues, out MathNet.Spatial.Units.Angle[] altitudeValues, out double[] radiiValues,
              translationFromOrigin: scannerPosition != null ? -scannerPosition : null);
            HistCounts2.Run(altitudeValues.Select(x => x.Degrees).ToArray(), azimuthValues.Select(x => x.Degrees).ToArray(), m_RasterProperties.AltitudeEdges, m_RasterProperties.AzimuthEdges, m_RasterProperties.DegreesPerPixel, out List<int>[,] indicesToConsider);
            return indicesToConsider;
        }

        private bool WriteSortedPointsToDebugLaszFile(string identifyingString, List<int> pointIndices, out string errorMessage, int? position = null)
        {
            string outputLaszFilepath = CreateDebugLaszFilepath(identifyingString, position);
            string laszFilename = Path.GetFileName(outputLaszFilepath);
            m_Logger?.Info("Writing debug cloud " + laszFilename + "...");
            // The selected points are copied from the input LASZ file into the new file, so the
            // indices must refer to points in that file.
            return LASZFileReadWrite.ReadAndWriteSortedPointsToLASZFile(m_LaszFilePath, outputLaszFilepath, pointIndices, out errorMessage, m_Logger.Info);
        }

        /// <summary>
        /// For example, input data/scan.laz with position 3 and identifier discarded-visible-points
        /// gives data/debug-clouds/position-3/scan_position-3_discarded-visible-points.laz; with no
        /// position it gives data/scan_discarded-visible-points.laz.
        /// </summary>
        private string CreateDebugLaszFilepath(string identifier, int? position = null)
        {
            // Position-specific clouds go in debug-clouds/position-N beside the input. The
            // combined discarded cloud goes directly beside the input.
            string debugParentDirectory = position.HasValue
                ? Path.Combine(Path.GetDirectoryName(m_LaszFilePath), s_DebugLaszDirName, $"position-{position}")
                : Path.GetDirectoryName(m_LaszFilePath);
            // The folder is created before writing; this does nothing if it already exists.
            Directory.CreateDirectory(debugParentDirectory);
            string laszFilenameBase = Path.GetFileNameWithoutExtension(m_LaszFilePath);
            string laszFilenameExtension = Path.GetExtension(m_LaszFilePath);
            return Path.Combine(debugParentDirectory, laszFilenameBase + "_" + (position.HasValue ? $"position-{position}_" : "") + identifier + laszFilenameExtension);
        }

        /// <summary>
        /// Splits the visible points into edge and non-edge sets, one pixel at a time. For each
        /// occupied visible pixel, the neighbour window is built once from the full raster and
        /// reused for every visible point in that pixel. Each visible point listed in the raster
        /// goes into exactly one of the two output arrays, and both arrays are returned sorted.
        /// </summary>
        private void EdgeFilter(
          PointCloudData cloudPoints,
          List<int>[,] fullIndexMap,
          int[] fullPointIndices,
          List<int>[,] visibleIndexMap,
          int[] visiblePointIndices,
          Vector<double> scannerPosition,
          out int[] edgeVisiblePointIndices,
          out int[] nonEdgeVisiblePointIndices)
        {
            DateTime start = DateTime.Now;
            m_Logger?.Info("Starting edge filtering for current position...");
            // Both arrays start at the size of the visible set, which is the most either can hold,
            // and are trimmed to their counts at the end.
            edgeVisiblePointIndices = new int[visiblePointIndices.Length];
            int numEdgeVisiblePoints = 0;
            nonEdgeVisiblePointIndices = new int[edgeVisiblePointIndices.Length];
            int numNonEdgeVisiblePoints = 0;

            for (int i = 0; i < m_RasterProperties.Height; ++i)
            {
                for (int j = 0; j < m_RasterProperties.Width; ++j)
                {
                    if (visibleIndexMap[i, j] != null)
                    {
                        List<int> pointsToConsider = visibleIndexMap[i, j];
                        // The window comes from the full raster, so it includes points that are
                        // not visible and points discarded at earlier positions.
                        GetPointsInWindow(cloudPoints, fullIndexMap, fullPointIndices, i, j, scannerPosition, out List<Matrix<double>> windowedPoints);
                        foreach (int visiblePointIndexIndex in pointsToConsider)
                        {
                            int visibleIndex = visiblePointIndices[visiblePointIndexIndex];
                            List<int> pointIndexIndicesInRange = GetPointIndicesInRange(cloudPoints, windowedPoints, visibleIndex, scannerPosition);
                            // When more than ten neighbours are found, about a tenth of them are
                            // kept at even spacing. For 25 neighbours the step is 2.5, and entries
                            // 2, 5, 7, 10, 12, 15, 17, 20 and 22 are kept, nine in all; entry 0 is
                            // never taken.
                            if (pointIndexIndicesInRange.Count > 10)
                            {
                                List<int> prunedPointIndexIndicesInRange = new List<int>();
                                double removalStep = ((double)pointIndexIndicesInRange.Count) / 10;
                                double range = removalStep;
                                while (range < pointIndexIndicesInRange.Count)
                                {
                                    prunedPointIndexIndicesInRange.Add(pointIndexIndicesInRange[(int)range]);
                                    range += removalStep;
                                }
                                pointIndexIndicesInRange = prunedPointIndexIndicesInRange;
                            }

                            // A plane needs at least three points, so a point with fewer
                            // neighbours is always kept as non-edge.
                            if (pointIndexIndicesInRange.Count >= 3 && IsSurfaceContainingPointTooOblique(windowedPoints, pointIndexIndicesInRange))
                            {
                                edgeVisiblePointIndices[numEdgeVisiblePoints++] = visibleIndex;
                            }
                            else
                            {
                                nonEdgeVisiblePointIndices[numNonEdgeVisiblePoints++] = visibleIndex;
                            }
                        }
                    }
                }
            }

            Array.Resize(ref edgeVisiblePointIndices, numEdgeVisiblePoints);
            Array.Resize(ref nonEdgeVisiblePointIndices, numNonEdgeVisiblePoints);
            Array.Sort(edgeVisiblePointIndices);
            Array.Sort(nonEdgeVisiblePointIndices);
            m_Logger?.Info(@"Finished edge filtering for current position. " + start.FormatProcessingTime("Elapsed time"));
        }

        /// <summary>
        /// Collects the points of the 3 by 3 block of pixels centred on the given pixel, each as a
        /// column vector relative to the scanner. Row and column indices wrap at the raster edges
        /// through modular reduction, so a pixel in column 0 also draws on the last column.
        /// </summary>
        private void GetPointsInWindow(
            PointCloudData cloudPoints,
            List<int>[,] fullIndexMap,
            int[] fullPointIndices,
            int heightIndexBase,
            int widthIndexBase,
            Vector<double> scannerPosition,
            out List<Matrix<double>> windowedPoints)
        {
            windowedPoints = new List<Matrix<double>>();

            static void examinePixel(
                PointCloudData cloudPoints,
                List<Matrix<double>> windowedPoints,
                List<int> pixelPointIndexIndices,
                Vector<double> scannerPosition,
                int[] fullPointIndices)
            {
                foreach (int pixelPointIndexIndex in pixelPointIndexIndices)
                {
                    // Raster entries are positions within fullPointIndices, so they are mapped to
                    // cloud indices before the coordinates are read.
                    int pixelPointIndex = fullPointIndices[pixelPointIndexIndex];
                    double x = cloudPoints.XValues[pixelPointIndex] - scannerPosition[0];
                    double y = cloudPoints.YValues[pixelPointIndex] - scannerPosition[1];
                    double z = cloudPoints.ZValues[pixelPointIndex] - scannerPosition[2];
                    Matrix<double> vector = Matrix<double>.Build.DenseOfColumnArrays(new double[][] { new double[] { x, y, z } });
                    windowedPoints.Add(vector);
                }
            }

            int windowPadding = 1;

            // Examine the centre pixel and its neighbouring pixels.
            for (int iOffset = -windowPadding; iOffset <= windowPadding; ++iOffset)
            {
                int iIndex = ModularArithmetic.ModularReduction(heightIndexBase + iOffset, m_RasterProperties.Height);
                for (int jOffset = -windowPadding; jOffset <= windowPadding; ++jOffset)
                {
                    int jIndex = ModularArithmetic.ModularReduction(widthIndexBase + jOffset, m_RasterProperties.Width);
                    List<int> pixelPointIndexIndices = fullIndexMap[iIndex, jIndex];
                    if (pixelPointIndexIndices != null)
                    {
                        examinePixel(cloudPoints, windowedPoints, pixelPointIndexIndices, scannerPosition, fullPointIndices);
                    }
                }
            }
        }

        /// <summary>
        /// Returns positions in windowedPoints, not cloud indices, for points strictly closer than
        /// the distance threshold to the given point. Both sides are taken relative to the scanner,
        /// so the translation cancels. A visible point falls into the same pixel of the full
        /// raster, so it normally finds itself at distance zero.
        /// </summary>
        private List<int> GetPointIndicesInRange(
            PointCloudData cloudPoints,
            List<Matrix<double>> windowedPoints,
            int visibleIndex,
            Vector<double> scannerPosition)
        {
            List<int> pointIndexIndicesInRange = new List<int>();
            double x0 = cloudPoints.XValues[visibleIndex] - scannerPosition[0];
            double y0 = cloudPoints.YValues[visibleIndex] - scannerPosition[1];
            double z0 = cloudPoints.ZValues[visibleIndex] - scannerPosition[2];
            for (int i = 0; i < windowedPoints.Count; ++i)
            {
                Matrix<double> vector = windowedPoints[i];
                double xDelta = x0 - vector[0, 0];
                double yDelta = y0 - vector[1, 0];
                double zDelta = z0 - vector[2, 0];
                if ((xDelta * xDelta) + (yDelta * yDelta) + (zDelta * zDelta) < m_CharacteristicPointDistanceThresholdSquared)
                {
                    pointIndexIndicesInRange.Add(i);
                }
            }
            return pointIndexIndicesInRange;
        }

        /// <summary>
        /// The best-fit plane normal is computed from the neighbours after subtracting their mean.
        /// The surface counts as too oblique when, for any neighbour, the line from the scanner to
        /// it makes an angle of 88 to 92 degrees with the normal. That means the line of sight runs
        /// nearly along the surface, and the method returns on the first such neighbour.
        /// </summary>
        private bool IsSurfaceContainingPointTooOblique(List<Matrix<double>> windowedPoints, List<int> pointIndicesInRange)
        {
            Matrix<double> mean = Matrix<double>.Build.Dense(3, 1);
            foreach (int pointIndexInRange in pointIndicesInRange)
            {
                mean += windowedPoints[pointIndexInRange];
            }
            mean /= pointIndicesInRange.Count;

            List<Matrix<double>> zeroMeanPoints = new List<Matrix<double>>();
            foreach (int pointIndexInRange in pointIndicesInRange)
            {
                zeroMeanPoints.Add(windowedPoints[pointIndexInRange] - mean);
            }

            MathNet.Spatial.Euclidean.Vector3D planeNormal = GarviTor.Spatial.Planes.PlaneUtilities.GetBestFitPlaneNormal(zeroMeanPoints);

            foreach (int pointIndexInRange in pointIndicesInRange)
            {
                // Window points are already relative to the scanner, so this vector is the line of
                // sight to the point.
                Matrix<double> point = windowedPoints[pointIndexInRange];
                MathNet.Spatial.Euclidean.Vector3D pointVector = new MathNet.Spatial.Euclidean.Vector3D(point[0, 0], point[1, 0], point[2, 0]);
                double angleInDegrees = pointVector.AngleTo(planeNormal).Degrees;
                double allowedDegreeDelta = 2;
                if ((90 - allowedDegreeDelta <= angleInDegrees) && (angleInDegrees <= 90 + allowedDegreeDelta))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
