/*
 * Finds clusters of high-intensity points in a LAS/LAZ point cloud and saves their centres as
 * named reference targets. DoProcessing makes the output folder, reads the file, keeps points
 * whose intensity is at least a fraction of the maximum, optionally subsamples them and groups
 * them with ClusterSearch. Each cluster gets a principal-component analysis of its coordinates.
 * Clusters that pass the point-count, circularity and spread limits are named R1, R2, … and
 * located at their centroid. The targets go to a gs-ref JSON file, and in debug mode every cluster
 * is also written to a LAZ file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.DataFiles.Files;
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.Filters.ClusterExtraction;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.LASZFiles;
using laszip.net;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using static GarviTor.Spatial.LASZFiles.LasPointReaderArrayAndIntensity;

namespace GarviTor.Tools.ExtractTargets.Common
{
    public class ExtractTargetsProcessor
    {
        private readonly Logger m_Logger;
        private readonly string m_LAZFilePath;
        private readonly int m_SubsampleRate;
        private readonly string m_OutputFolder;
        private readonly double m_LaserThreshold;
        private readonly int m_MinimumPoints;
        private readonly double m_ClusteringEpsilon;
        private readonly int m_ClusteringMinPoints;
        private readonly double m_MinimumCircularity;
        private readonly double m_MinimumSpread;
        private readonly double m_MaximumSpread;
        private readonly string m_DatasetName;
        private readonly bool m_DebugMode;

        /// <summary>
        /// Only stores the settings; nothing is validated here, and all of them are read-only
        /// during DoProcessing.
        /// </summary>
        public ExtractTargetsProcessor(string LAZFile, int subsampleRate, string outputFolder, double laserThreshold,
            int minimumPoints, double clusteringEpsilon, int clusteringMinPoints, double minimumCircularity,
            double minimumSpread, double maximumSpread, string datasetName, bool debugMode, Logger logger)
        {
            m_LAZFilePath = LAZFile;
            m_SubsampleRate = subsampleRate;
            m_OutputFolder = outputFolder;
            m_LaserThreshold = laserThreshold;
            m_MinimumPoints = minimumPoints;
            m_ClusteringEpsilon = clusteringEpsilon;
            m_ClusteringMinPoints = clusteringMinPoints;
            m_MinimumCircularity = minimumCircularity;
            m_MinimumSpread = minimumSpread;
            m_MaximumSpread = maximumSpread;
            m_DatasetName = datasetName;
            m_DebugMode = debugMode;
            m_Logger = logger;
        }

        /// <summary>
        /// Returns false with errorMessage set when the folder cannot be created, the input cannot
        /// be read or clustering fails. Returns true otherwise, including when no target qualifies,
        /// in which case a warning is logged and no gs-ref file is written.
        /// </summary>
        public bool DoProcessing(out string errorMessage)
        {
            errorMessage = "";
            
            try
            {
                System.IO.Directory.CreateDirectory(m_OutputFolder);
            }
            catch (Exception ex)
            {
                errorMessage =
                    $"Error while creating directory to write file(s) to ({m_OutputFolder}): {ex.Message}";
                return false;
            }

            var points = new LasPointReaderArrayAndIntensity();
            laszip_header header = default;
            if (!LASZFileReadWrite.ReadLASZFile(m_LAZFilePath, points, out header, out errorMessage, m_Logger.Info, "input"))
            {
                return false;
            }
            
            m_Logger?.Info("Searching for reflective targets...");

            var maxIntensity = points.MaxIntensity;
            // Keeps points at or above the relative threshold. For example, with a maximum
            // intensity of 4000 and a threshold of 0.8, only intensities of 3200 or more survive.
            // The three trailing constructor arguments are set to zero.
            var cloudPoints = points.Points.Where(point => point.Intensity >= (maxIntensity * m_LaserThreshold))
                .Select(x =>
                    new PointCloudPoint(x.X, x.Y, x.Z, x.Intensity, 0, 0, 0)).ToList();

            // Keeps every Nth filtered point starting at index 0. With a rate of 3 over 10 points,
            // indices 0, 3, 6 and 9 remain.
            if (m_SubsampleRate != 0) //If 0, do not subsample
            {
                var subsampled = new List<PointCloudPoint>();
                for (int i = 0; i < cloudPoints.Count; i += m_SubsampleRate)
                {
                    subsampled.Add(cloudPoints[i]);
                }

                cloudPoints = subsampled;
            }

            List<List<PointCloudPoint>> clusters = null;
            if (!new ClusterSearch<PointCloudPoint>(cloudPoints)
                {
                    Epsilon = m_ClusteringEpsilon,
                    MinimumPoints = m_ClusteringMinPoints
                }
                .Run(out clusters, out errorMessage, m_Logger.Info)) return false;

            if (clusters.Count == 0)
            {
                m_Logger?.Warning("Failed to find control points. No clusters of high intensity points were found");
                return true;
            }

            var targetPlanePoints = new List<GeoXYZDataPoint>();
            var targetNames = new List<string>();
            var targetIndex = 1;

            foreach (var cluster in clusters)
            {
                if (cluster.Count < m_MinimumPoints) continue;
                // Builds an N×3 matrix of X, Y and Z, with one row per point. Dividing the column
                // sums by N gives the mean position.
                var clusterMatrix = DenseMatrix.OfRowArrays(cluster.Select(p => new[] { p.X, p.Y, p.Z }).ToArray());
                var clusterCenter = clusterMatrix.ColumnSums() / clusterMatrix.RowCount;

                // Centres every row on the mean so that the product below is a covariance about
                // the centroid.
                for (var rowIndex = 0; rowIndex < clusterMatrix.RowCount; rowIndex++)
                {
                    for (var colIndex = 0; colIndex < clusterMatrix.ColumnCount; colIndex++)
                    {
                        clusterMatrix[rowIndex, colIndex] -= clusterCenter[colIndex];
                    }
                }

                // Sample covariance, a symmetric 3×3 matrix divided by N−1.
                var covarianceMatrix = clusterMatrix.Transpose() * clusterMatrix / (clusterMatrix.RowCount - 1);
                var svd = covarianceMatrix.Svd();

                // For this symmetric positive semi-definite matrix, the singular values are the
                // variances along the three principal axes. The indices are sorted so that the
                // largest variance comes first.
                var singularValues = svd.W.Diagonal().ToArray();
                var sortedSingularValues = singularValues
                    .Select((value, index) => new { Value = value, Index = index })
                    .OrderByDescending(item => item.Value)
                    .Select(item => item.Index)
                    .ToArray();

                // Square roots turn the variances into standard deviations along the primary,
                // secondary and tertiary axes.
                var primaryComponentSD = Math.Sqrt(singularValues[sortedSingularValues[0]]);
                var secondaryComponentSD = Math.Sqrt(singularValues[sortedSingularValues[1]]);
                var tertiaryComponentSD = Math.Sqrt(singularValues[sortedSingularValues[2]]);

                // Drops degenerate clusters, such as collinear or coincident points, before the
                // circularity formula divides by these values.
                if (primaryComponentSD == 0 || secondaryComponentSD == 0) continue;

                // Rewards a flat, round patch. For example, SDs of 0.10, 0.08 and 0.01 give
                // (0.08/0.10)·((0.08−0.01)/0.08) = 0.8·0.875 = 0.7. Elongation lowers the first
                // factor and thickness lowers the second.
                var shapeCircularity = (secondaryComponentSD / primaryComponentSD) *
                                       ((secondaryComponentSD - tertiaryComponentSD) / secondaryComponentSD);

                // Accepts the cluster when its circularity is at least the minimum and its primary
                // spread lies between the minimum and maximum spread, inclusive.
                if (!(shapeCircularity < m_MinimumCircularity) && !(primaryComponentSD > m_MaximumSpread) &&
                    !(primaryComponentSD < m_MinimumSpread))
                {
                    // The counter advances only for accepted clusters, so the names are
                    // consecutive no matter how many clusters were skipped.
                    var targetName = $"R{targetIndex}";

                    if (m_DebugMode)
                    {
                        Console.WriteLine($"Dimensions of the Cluster {targetName}:");
                        Console.WriteLine($"Width: {primaryComponentSD}");
                        Console.WriteLine($"Height: {secondaryComponentSD}");
                        Console.WriteLine($"Depth: {tertiaryComponentSD}");

                        Console.WriteLine($"Circular shape value: {shapeCircularity}");
                        Console.WriteLine($"Number of points: {cluster.Count}");
                        Console.WriteLine("\n");
                    }

                    // Names and centres are appended in the same iteration, so the two lists stay
                    // index-aligned for CreateFromTargets.
                    targetNames.Add(targetName);

                    targetIndex++;
                    // Averages the cluster's original points. clusterMatrix cannot be used here
                    // because it was mean-centred in place.
                    var targetCenterX = cluster.Average(point => point.X);
                    var targetCenterY = cluster.Average(point => point.Y);
                    var targetCenterZ = cluster.Average(point => point.Z);
                    targetPlanePoints.Add(new GeoXYZDataPoint(targetCenterX, targetCenterY, targetCenterZ));
                }
            }

            // Reached when clusters exist but every one failed the filters.
            if (targetPlanePoints.Count == 0)
            {
                m_Logger?.Warning("Failed to find control points. No clusters of high intensity points were found");
                return true;
            }

            if (m_DebugMode)
            {
                // Prefixes the dataset name with an underscore when one is given, so "site"
                // becomes "site_reflective_clusters.laz".
                var clustersFileName =
                    $"{(string.IsNullOrEmpty(m_DatasetName) ? "" : $"{m_DatasetName}_")}reflective_clusters.laz";
                var lazFilePath = Path.Combine(m_OutputFolder, clustersFileName);
                // Includes every cluster, accepted or rejected. Each point's SourceID is set to
                // its zero-based position in clusters, which does not match the R numbering of
                // accepted targets.
                var cloudPointsMapped = clusters
                    .SelectMany((cloudCluster, clusterIndex) => cloudCluster.Select((point, _) =>
                    {
                        point.SourceID = (ushort)(clusterIndex);
                        return point;
                    }))
                    .ToList();

                // Reuses the input file's header, and the write's error message is discarded.
                LASZFileReadWrite.WriteLASZFile(lazFilePath, cloudPointsMapped, header, out _, null);
            }

            var gsrefFileName =
                $"{(string.IsNullOrEmpty(m_DatasetName) ? "" : $"{m_DatasetName}_")}reflective.gs-ref";
            // The file name follows the same dataset-prefix rule as the debug LAZ file.
            var gsrefFile = new GsRefJsonFile(Path.Combine(m_OutputFolder, gsrefFileName));
            var properties = new GsRefFileContents(m_DatasetName);
            properties.CreateFromTargets(m_DatasetName, new GeoXYZDataPoint(), targetNames, targetPlanePoints,
                out errorMessage);
            gsrefFile.FileContents = properties;
            gsrefFile.Write(out errorMessage);
            return true;
        }
    }
}
