using GarviTor.Spatial;
using GarviTor.Spatial.ICP;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.PCL;
using GarviTor.Spatial.Transformations;
using Extensions = GarviTor.General.Extensions.DateTimeExtensions;
using OctreeWithSearchFunctionsWrapper = GarviTor.Spatial.PCL.PCL.OctreeWithSearchFunctionsWrapper;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace GarviTor.Tools.ICPRegistration.Common.Registration
{
    /// <summary>
    /// This class implements the required steps to execute the
    /// Iterative Closest Point (ICP) algorithm.
    /// </summary>
    public class ICPRegistration
    {
        #region Constants for non-uniform sampling filter.
        private const double s_SearchRadius = 0;
        private const int s_KNearestNeighbours = 7;
        private const int s_BinsX = 10;
        private const int s_BinsY = 10;
        private const int s_BinsZ = 10;
        #endregion Constants for non-uniform sampling filter.

        private ICPOptions m_ICPOptions;
        private readonly Action<string> m_ProgressUpdater;
        public double ReferenceFinalOverlapPercentage { get; set; }
        public double ComparisonFinalOverlapPercentage { get; set; }
        public int ReferenceDownsamplingPointCount { get; set; }
        public int ComparisonDownsamplingPointCount { get; set; }
        public ICPResults RegistrationResults { get; private set; }
        public uint OccupiedVoxelThreshold { get; set; }
        public double? FinalOverlapVoxelSize { get; set; }
        public bool FinalOverlapPercentageRepresentsVoxels { get; set; }
        public bool IncludeAdditionalVoxelsBasedOnDistance { get; set; }
        public string DebugReferenceInPath { get; set; }
        public string DebugComparisonInPath { get; set; }
        public string DebugOutDirectory { get; set; }
        public double FinalOverlapPercentage { get; set; } = 100;

        /// <summary>
        /// Default = true.
        /// </summary>
        public bool IncludeAllOverlappedVoxels { get; set; } = true;
        public Matrix<double> TransformationMatrix { get; private set; }

        #region Processing statistics
        public TimeSpan FilteringTime
        {
            get
            {
                return m_FilteringStopwatch.Elapsed;
            }
        }

        public TimeSpan ICPProcessingTime
        {
            get
            {
                return m_ICPStopwatch.Elapsed;
            }
        }

        private Stopwatch m_FilteringStopwatch = new Stopwatch();
        private Stopwatch m_ICPStopwatch = new Stopwatch();
        #endregion Processing statistics

        /// <summary>
        /// The progress updater may be null, in which case all progress messages are skipped.
        /// </summary>
        public ICPRegistration(ICPOptions iCPOPtions, Action<string> progressUpdater = null)
        {
            m_ICPOptions = iCPOPtions;
            m_ProgressUpdater = progressUpdater;
        }
        /// <summary>
        /// Execute a run of the ICP registration.
        /// </summary>
        /// <param name="xValuesRef">x values of the reference points.</param>
        /// <param name="yValuesRef">y values of the reference points.</param>
        /// <param name="zValuesRef">z values of the reference points.</param>
        /// <param name="xValuesComp">x values of the comparison points.</param>
        /// <param name="yValuesComp">y values of the comparison points.</param>
        /// <param name="zValuesComp">z values of the comparison points.</param>
        /// <param name="errorMessage">
        /// An error messagereturned if the method fails.
        /// </param>
        public bool Register(ref double[] xValuesRef, ref double[] yValuesRef, ref double[] zValuesRef,
            ref double[] xValuesComp, ref double[] yValuesComp, ref double[] zValuesComp, 
            out string errorMessage)
        {
            // This overload computes the extents from the points themselves, before any filtering.
            ThreeDRange referenceExtents = ThreeDRange.Create(xValuesRef, yValuesRef, zValuesRef);
            ThreeDRange comparisonExtents = ThreeDRange.Create(xValuesComp, yValuesComp, zValuesComp);
            return Register(referenceExtents, comparisonExtents, ref xValuesRef, ref yValuesRef, ref zValuesRef,
                ref xValuesComp, ref yValuesComp, ref zValuesComp, out errorMessage);
        }

        /// <summary>
        /// Execute a run of the ICP registration.
        /// </summary>
        /// <param name="xValuesRef">x values of the reference points.</param>
        /// <param name="yValuesRef">y values of the reference points.</param>
        /// <param name="zValuesRef">z values of the reference points.</param>
        /// <param name="xValuesComp">x values of the comparison points.</param>
        /// <param name="yValuesComp">y values of the comparison points.</param>
        /// <param name="zValuesComp">z values of the comparison points.</param>
        /// <param name="errorMessage">
        /// An error messagereturned if the method fails.
        /// </param>
        public bool Register(ThreeDRange referenceExtents, ThreeDRange comparisonExtents,
            ref double[] xValuesRef, ref double[] yValuesRef, ref double[] zValuesRef,
            ref double[] xValuesComp, ref double[] yValuesComp, ref double[] zValuesComp,
            out string errorMessage)
        {
            #region Validation
            // The paired check only applies when FinalOverlapPercentage is negative, because a
            // non-negative value is used as the fallback for whichever per-cloud value is unset.
            // With a negative fallback, a single per-cloud value would leave the other cloud with
            // a negative percentage.
            if (FinalOverlapPercentage < 0)
            {
                if ((ReferenceFinalOverlapPercentage > 0 && ComparisonFinalOverlapPercentage <= 0) ||
                    (ReferenceFinalOverlapPercentage <= 0 && ComparisonFinalOverlapPercentage > 0))
                {
                    errorMessage = "If defining one of the reference or comparison final overlap values, " +
                        "then the other must also be defined.";
                    return false;
                }
            }

            #endregion Validation

            DateTime startTime = DateTime.Now;
            m_ProgressUpdater?.Invoke("Starting ICP...");

            #region Clean state
            int[] referenceDebugIndices = null;
            int[] comparisonDebugIndices = null;
            TransformationMatrix = null;
            #endregion Clean state

            #region Determine extents and check points
            // Both octrees share the combined bounding box, so voxels in the two clouds line up
            // and overlap can be compared voxel by voxel.
            ThreeDRange combinedExtents = ThreeDRange.CreateCombinedExtents(referenceExtents, comparisonExtents);

            if (!ValidatePoints(xValuesRef, yValuesRef, zValuesRef, xValuesComp, yValuesComp, zValuesComp,
                out errorMessage))
            {
                return false;
            }
            #endregion Determine extents and check points

            #region Set overlaps
            // A per-cloud value of zero or below means "unset" and falls back to
            // FinalOverlapPercentage. Values above 100 are clamped to 100, which the next block
            // treats as "no overlap filtering".
            double refFinalOverlapPercentage = ReferenceFinalOverlapPercentage;
            double compFinalOverlapPercentage = ComparisonFinalOverlapPercentage;
            if (refFinalOverlapPercentage <= 0)
            { refFinalOverlapPercentage = FinalOverlapPercentage; }

            if (compFinalOverlapPercentage <= 0)
            { compFinalOverlapPercentage = FinalOverlapPercentage; }

            if (refFinalOverlapPercentage > 100)
            { refFinalOverlapPercentage = 100; }

            if (compFinalOverlapPercentage > 100)
            { compFinalOverlapPercentage = 100; }
            #endregion Set overlaps

            m_FilteringStopwatch.Start();
            // Overlap filtering runs only when at least one cloud has a percentage strictly
            // between 0 and 100. At exactly 100, or at 0 or below, that cloud is passed through
            // with all its points. Even so, if only one cloud qualifies, both clouds still go
            // through the octree and filter step.
            if ((refFinalOverlapPercentage > 0 && refFinalOverlapPercentage != 100) ||
                (compFinalOverlapPercentage > 0 && compFinalOverlapPercentage != 100))
            {
                #region Generate octrees
                // The voxel size is chosen from the reference point count only; the comparison
                // cloud size is not considered.
                double voxelSize = SetFinalOverlapResolution(xValuesRef.Length);
                m_ProgressUpdater?.Invoke("");

                OctreeWithSearchFunctionsWrapper refOctree;
                OctreeWithSearchFunctionsWrapper compOctree;

                if (!CreateOctrees(xValuesRef, yValuesRef, zValuesRef, 
                    xValuesComp, yValuesComp, zValuesComp, voxelSize, combinedExtents, 
                    out refOctree, out compOctree, out errorMessage))
                {
                    return false;
                }
                #endregion Generate octrees

                #region Determine points in final overlap
                m_ProgressUpdater?.Invoke("");
                List<int> indicesOfRetainedReference;
                List<int> indicesOfRetainedComparison;
                if (!FilterFinalOverlap(refOctree, compOctree, refFinalOverlapPercentage, compFinalOverlapPercentage,
                    out indicesOfRetainedReference, out indicesOfRetainedComparison, out errorMessage))
                {
                    return false;
                }
                #endregion Determine points in final overlap

                // The arrays are replaced through the ref parameters, so the caller's arrays end
                // up holding only the retained points once Register returns.
                ReduceArrays(xValuesRef, yValuesRef, zValuesRef, indicesOfRetainedReference.ToArray(),
                    out xValuesRef, out yValuesRef, out zValuesRef);

                ReduceArrays(xValuesComp, yValuesComp, zValuesComp, indicesOfRetainedComparison.ToArray(),
                    out xValuesComp, out yValuesComp, out zValuesComp);

                #region Output overlapped point clouds
                if (!string.IsNullOrEmpty(DebugReferenceInPath) || !string.IsNullOrEmpty(DebugComparisonInPath))
                {
                    m_ProgressUpdater?.Invoke("");
                }
                if (!string.IsNullOrEmpty(DebugReferenceInPath))
                {
                    // These indices refer to the original input arrays, so they can address points
                    // in the source file on disk. Later sampling steps compose onto them.
                    referenceDebugIndices = indicesOfRetainedReference.ToArray();
                    m_ProgressUpdater?.Invoke("Writing debug final overlap reference point cloud....");
                    if (!DebugOutputs(DebugReferenceInPath, DebugOutDirectory, 
                        $"_FinalOverlap{refFinalOverlapPercentage:F1}%Resolution{voxelSize}m", referenceDebugIndices, out errorMessage))
                    {
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(DebugComparisonInPath))
                {
                    comparisonDebugIndices = indicesOfRetainedComparison.ToArray();
                    m_ProgressUpdater?.Invoke("Writing debug final overlap comparison point cloud....");
                    if (!DebugOutputs(DebugComparisonInPath, DebugOutDirectory, 
                        $"_FinalOverlap{compFinalOverlapPercentage:F1}%Resolution{voxelSize}m", comparisonDebugIndices, out errorMessage))
                    {
                        return false;
                    }
                }
                #endregion Output overlapped point clouds
            }

            #region Determine sampled points
            // Downsampling runs after overlap filtering, so the requested point count is taken
            // from the overlap-reduced cloud rather than the full input.
            if (ReferenceDownsamplingPointCount > 0 || ComparisonDownsamplingPointCount > 0)
            {
                m_ProgressUpdater?.Invoke("");
            }

            if (ReferenceDownsamplingPointCount > 0)
            {
                int[] indicesOfRetained;
                if (!NormalSpaceSamplingFilter(xValuesRef, yValuesRef, zValuesRef,
                        ReferenceDownsamplingPointCount, out indicesOfRetained, out errorMessage, description: "reference point cloud"))
                {
                    return false;
                }
                
                ReduceArrays(xValuesRef, yValuesRef, zValuesRef, indicesOfRetained,
                    out xValuesRef, out yValuesRef, out zValuesRef);
                
                if (!string.IsNullOrEmpty(DebugReferenceInPath))
                {
                    // Example: overlap kept original points {3, 8, 12, 20}; sampling then keeps
                    // reduced positions {1, 3}, which map to original points {8, 20}.
                    referenceDebugIndices = referenceDebugIndices == null
                        ? indicesOfRetained
                        : indicesOfRetained.Select<int, int>(x => referenceDebugIndices[x]).ToArray();
                    m_ProgressUpdater?.Invoke("Writing debug downsampled reference point cloud....");
                    if (!DebugOutputs(DebugReferenceInPath, DebugOutDirectory,
                        $"_DownsampleCount{ReferenceDownsamplingPointCount}", referenceDebugIndices, out errorMessage))
                    {
                        return false;
                    }
                }
            }

            if (ComparisonDownsamplingPointCount > 0)
            {
                if (ReferenceDownsamplingPointCount > 0 && !string.IsNullOrEmpty(DebugReferenceInPath))
                {
                    m_ProgressUpdater?.Invoke("");
                }

                int[] indicesOfRetained;
                if (!NormalSpaceSamplingFilter(xValuesComp, yValuesComp, zValuesComp,
                        ComparisonDownsamplingPointCount, out indicesOfRetained, out errorMessage, description: "comparison point cloud"))
                {
                    return false;
                }
                ReduceArrays(xValuesComp, yValuesComp, zValuesComp, indicesOfRetained,
                    out xValuesComp, out yValuesComp, out zValuesComp);
                
                // As for the reference cloud, sampling indices are relative to the overlap-reduced
                // arrays and are composed with the earlier indices to address points in the
                // original comparison file.
                if (!string.IsNullOrEmpty(DebugComparisonInPath))
                {
                    comparisonDebugIndices = comparisonDebugIndices == null
                        ? indicesOfRetained
                        : indicesOfRetained.Select<int, int>(x => comparisonDebugIndices[x]).ToArray();
                    m_ProgressUpdater?.Invoke("Writing debug downsampled comparison point cloud....");
                    if (!DebugOutputs(DebugComparisonInPath, DebugOutDirectory,
                        $"_DownsampleCount{ComparisonDownsamplingPointCount}", comparisonDebugIndices, out errorMessage))
                    {
                        return false;
                    }
                }
            }
            #endregion Determine sampled points


            // The filtering time includes writing the debug files, because the stopwatch only
            // stops here. On an early failure return the stopwatch is left running.
            m_FilteringStopwatch.Stop();
            m_ProgressUpdater?.Invoke("");
            
            #region Run ICP
            // This call uses the private Register overload with the ICP options, not the public
            // entry point. The arrays passed here are the reduced ones.
            m_ICPStopwatch.Start();
            Matrix<double> transformationMatrix;
            if (!Register(xValuesRef, yValuesRef, zValuesRef, xValuesComp, yValuesComp, zValuesComp,
                m_ICPOptions, out transformationMatrix, out errorMessage))
            {
                return false;
            }
            // TransformationMatrix is cleared at the start of each run and only set after success,
            // so it stays null after any failure.
            TransformationMatrix = transformationMatrix;
            m_ICPStopwatch.Stop();
            #endregion Run ICP

            m_ProgressUpdater?.Invoke("");
            m_ProgressUpdater?.Invoke("ICP complete. " + Extensions.FormatProcessingTime(startTime, "Elapsed time"));
            
            return true;
        }

        /// <summary>
        /// Create the PCL octrees for the reference and comparison points.
        /// </summary>
        private bool CreateOctrees(double[] xValuesRef, double[] yValuesRef, double[] zValuesRef,
            double[] xValuesComp, double[] yValuesComp, double[] zValuesComp, double resolution,
            ThreeDRange combinedExtents,
            out OctreeWithSearchFunctionsWrapper referenceOctree,
            out OctreeWithSearchFunctionsWrapper comparisonOctree,
            out string errorMessage)
        {
            #region Build Octree for reference points
            if (!BuildOctree(xValuesRef, yValuesRef, zValuesRef, xValuesRef.Length,
                resolution, combinedExtents, out referenceOctree, out errorMessage))
            {
                errorMessage = "Reference octree - " + errorMessage;
                referenceOctree = null;
                comparisonOctree = null;
                return false;
            }
            #endregion Build Octree for reference points

            #region Build Octree for comparison points
            if (!BuildOctree(xValuesComp, yValuesComp, zValuesComp, xValuesComp.Length,
                resolution, combinedExtents, out comparisonOctree, out errorMessage))
            {
                errorMessage = "Comparison octree - " + errorMessage;
                referenceOctree = null;
                comparisonOctree = null;
                return false;
            }
            #endregion Build Octree for comparison points
            return true;
        }

        /// <summary>
        /// Create new arrays reduced to the specified indices.
        /// </summary>
        /// <param name="xValues">x values to reduce.</param>
        /// <param name="yValues">y values to reduce.</param>
        /// <param name="zValues">z values to reduce.</param>
        /// <param name="indicesOfRetained">Indices of the values to retain.</param>
        /// <param name="xValuesReduced">Reduced x values.</param>
        /// <param name="yValuesReduced">Reduced y values.</param>
        /// <param name="zValuesReduced">Reduced z values.</param>
        private void ReduceArrays(double[] xValues, double[] yValues, double[] zValues,
            int[] indicesOfRetained,
            out double[] xValuesReduced, out double[] yValuesReduced, out double[] zValuesReduced)
        {
            // Each index must be within the bounds of all three input arrays. Duplicate indices
            // yield duplicate points, and an empty index array yields empty outputs.
            int count = indicesOfRetained.Length;
            xValuesReduced = new double[count];
            yValuesReduced = new double[count];
            zValuesReduced = new double[count];

            for (int i = 0; i < count; ++i)
            {
                int index = indicesOfRetained[i];
                xValuesReduced[i] = xValues[index];
                yValuesReduced[i] = yValues[index];
                zValuesReduced[i] = zValues[index];
            }
        }

        /// <summary>
        /// Calculate the voxel size to use for final overlap.
        /// </summary>
        private double SetFinalOverlapResolution(int numberOfPoints)
        {
            double voxelSize;

            // An explicit positive FinalOverlapVoxelSize takes precedence. Otherwise clouds with
            // more than 10,000,000 points use 1.0 m voxels and smaller clouds use 0.5 m, which
            // limits the voxel count on large inputs.
            if ((FinalOverlapVoxelSize != null) && (FinalOverlapVoxelSize.Value > 0))
            {
                voxelSize = FinalOverlapVoxelSize.Value;
            }
            else if (numberOfPoints > 10000000)
            {
                voxelSize = 1.0;
            }
            else
            {
                voxelSize = 0.5;
            }
            m_ProgressUpdater?.Invoke($"Using a voxel size of: {voxelSize}m");
            return voxelSize;
        }

        /// <summary>
        /// Determine the points of each point cloud that lie in the final overlap.
        /// </summary>
        private bool FilterFinalOverlap(
            OctreeWithSearchFunctionsWrapper referenceOctree,
            OctreeWithSearchFunctionsWrapper comparisonOctree,
            double refFinalOverlapPercentage, double compFinalOverlapPercentage,
            out List<int> indicesOfRetainedReference,
            out List<int> indicesOfRetainedComparison,
            out string errorMessage)
        {
            // Each filter takes its own octree first and the other cloud's octree second, so the
            // two runs are mirror images that share the same settings.
            var rof = new OverlapFilter(referenceOctree, comparisonOctree, "reference point cloud");
            rof.OccupiedVoxelThreshold = OccupiedVoxelThreshold;
            rof.FinalOverlapPercentageRepresentsVoxels = FinalOverlapPercentageRepresentsVoxels;
            rof.IncludeAdditionalVoxelsBasedOnDistance = IncludeAdditionalVoxelsBasedOnDistance;
            rof.IncludeAllOverlappedVoxels = IncludeAllOverlappedVoxels;
            if (!rof.Run(refFinalOverlapPercentage, 
                out indicesOfRetainedReference, out errorMessage, m_ProgressUpdater))
            {
                errorMessage = "Reference pointset - " + errorMessage;
                indicesOfRetainedReference = null;
                indicesOfRetainedComparison = null;
                return false;
            }

            var cof = new OverlapFilter(comparisonOctree, referenceOctree, "comparison point cloud");
            cof.OccupiedVoxelThreshold = OccupiedVoxelThreshold;
            cof.FinalOverlapPercentageRepresentsVoxels = FinalOverlapPercentageRepresentsVoxels;
            cof.IncludeAdditionalVoxelsBasedOnDistance = IncludeAdditionalVoxelsBasedOnDistance;
            cof.IncludeAllOverlappedVoxels = IncludeAllOverlappedVoxels;
            if (!cof.Run(compFinalOverlapPercentage,
                out indicesOfRetainedComparison, out errorMessage, m_ProgressUpdater))
            {
                errorMessage = "Comparison pointset - " + errorMessage;
                indicesOfRetainedReference = null;
                indicesOfRetainedComparison = null;
                return false;
            }
            // On success the error message is set to empty rather than left holding the result of
            // the last filter.
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Builds the PCL octree data structure.
        /// </summary>
        /// <param name="xValues">x values of the points.</param>
        /// <param name="yValues">y values of the points.</param>
        /// <param name="zValues">z values of the points.</param>
        /// <param name="pointCount">Number of points.</param>
        /// <param name="resolution">Voxel size for the octree.</param>
        /// <param name="extents">The data extents.</param>
        /// <param name="octree">The resulting octree.</param>
        /// <param name="errorMessage">
        /// An error message returned if the method fails.
        /// </param>
        /// <returns>True on success, false on failure with an error message returned.</returns>
        private bool BuildOctree(double[] xValues, double[] yValues, double[] zValues,
            int pointCount, double resolution, ThreeDRange extents,
            out OctreeWithSearchFunctionsWrapper octree, out string errorMessage)
        {
            // The bounding box must be defined before the octree is built, so that both clouds use
            // the same extents.
            octree = new OctreeWithSearchFunctionsWrapper();
            octree.DefineBoundingBox(extents);
            if (!octree.BuildOctree(xValues, yValues, zValues, pointCount, resolution, m_ProgressUpdater))
            {
                errorMessage = "Failed to build octree";
                return false;
            }
            
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Performs the ICP alignment.
        /// </summary>
        /// <param name="xValuesReference">
        /// The x-component of the reference set of points.
        /// </param>
        /// <param name="yValuesReference">
        /// The y-component of the reference set of points.
        /// </param>
        /// <param name="zValuesReference">
        /// The z-component of the reference set of points.
        /// </param>
        /// <param name="xValuesComparison">
        /// The x-component of the comparison set of points.
        /// </param>
        /// <param name="yValuesComparison">
        /// The y-component of the comparison set of points.
        /// </param>
        /// <param name="zValuesComparison">
        /// The z-component of the comparison set of points.
        /// </param>
        /// <param name="icpOptions">The options for the ICP calculations.</param>
        /// <param name="transformationMatrix">
        /// Matrix containing the result of the ICP call.
        /// </param>
        /// <param name="errorMessage">
        /// Error message returned if the method fails.
        /// </param>
        /// <returns>
        /// True if the ICP algorithm was able to successfully converge,
        /// otherwise false.
        /// </returns>
        private bool Register(double[] xValuesReference, double[] yValuesReference, double[] zValuesReference,
            double[] xValuesComparison, double[] yValuesComparison, double[] zValuesComparison,
            ICPOptions icpOptions,
            out Matrix<double> transformationMatrix, out string errorMessage)
        {
            #region Translate to origin
            // Find the midpoint of the overlap extents and translate
            // the points by (-midpointX, -midpointY, -mappointZ)
            // so the overlap midpoint is at the origin (0,0,0).
            // The composite transformation matrix to go from original coordinate
            // space to origin space is the product of the 3 matrices:
            // IdentityTransform, ReferenceTransformationMatrix, and ComparisonTransformationMatrix.
            // The composite transformation matrix to go from origin space to
            // original coordinate space involves taking the inverse of the
            // reference and comparison matrices.                        
            Matrix<double> inverseReferenceTransformationMatrix = Transformations.IdentityTransform;
            Matrix<double> inverseComparisonTransformationMatrix = Transformations.IdentityTransform;
            // TranslateToOrigin shifts the coordinate arrays in place before ICP. It moves the
            // points by the negated midpoint of the overlap extents, which puts the overlap
            // midpoint at the origin.
            if (!Translations.TranslateToOrigin(xValuesReference, yValuesReference, zValuesReference,
                xValuesComparison, yValuesComparison, zValuesComparison,
                out inverseReferenceTransformationMatrix, out inverseComparisonTransformationMatrix,
                out errorMessage, m_ProgressUpdater))
            {
                transformationMatrix = null;
                return false;
            }
            #endregion Translate to origin


            #region ICP
            DateTime startTime = DateTime.Now;
            m_ProgressUpdater?.Invoke($"Performing point cloud {icpOptions.TransformationEstimation} ICP alignment....");
            ICPResults icpResults;
            // A false result here is reported as a failure to converge. RegistrationResults is
            // only updated when ICP succeeds, so after a failure it keeps the value from any
            // earlier run.
            if (!DllWrapper.ICP3D(xValuesReference, yValuesReference, zValuesReference,
                xValuesComparison, yValuesComparison, zValuesComparison, icpOptions,
                out icpResults, false))
            {
                errorMessage = "ICP registration could not converge.";
                transformationMatrix = null;
                return false;
            }
            RegistrationResults = icpResults;

            // The ICP transformation acts in origin-centred space, so it is wrapped between the
            // two matrices returned by TranslateToOrigin to map back to original coordinates.
            // Matrix products do not commute, so this order must be kept.
            transformationMatrix = inverseReferenceTransformationMatrix * icpResults.Transformation * inverseComparisonTransformationMatrix;

            m_ProgressUpdater?.Invoke($"ICP converged with Correspondence Fitness Score: {icpResults.FitnessScoreToCorrespondences}.");
            m_ProgressUpdater?.Invoke(Extensions.FormatProcessingTime(startTime, "ICP calculation time"));
            errorMessage = string.Empty;
            return true;
            #endregion ICP
        }

        /// <summary>
        /// Execute the non-uniform normal sampling filter.
        /// </summary>
        /// <param name="xValues">x data values to sample.</param>
        /// <param name="yValues">y data values to sample.</param>
        /// <param name="zValues">z data values to sample.</param>
        /// <param name="sampleSize">The number of points to retain.</param>
        /// <param name="indicesOfRetained">
        /// Indices of the points retained on success.
        /// </param>
        /// <param name="errorMessage">
        /// An error message returned if the process fails.</param>
        /// <param name="description">
        /// An optional text string description to include in status messages.
        /// </param>
        /// <returns>
        /// Returns true on success, and false if this process fails and the
        /// <paramref name="errorMessage"/> variable must be examined.</returns>
        private bool NormalSpaceSamplingFilter(double[] xValues, double[] yValues, double[] zValues,
            int sampleSize, out int[] indicesOfRetained, out string errorMessage,
            string description = "")
        {
            if (!string.IsNullOrWhiteSpace(description))
            { description = " \"" + description + "\""; }
            DateTime startTime = DateTime.Now;
            m_ProgressUpdater?.Invoke($"Starting non-uniform sampling{description}. " +
                $"Sampling size: {sampleSize:n0}....");
            int returnedArrayCount = 0;
            indicesOfRetained = null;
            errorMessage = string.Empty;

            // A search radius of 0 means the normals are estimated from the 7 nearest neighbours.
            // The 10×10×10 bins divide normal space into 1000 cells for sampling.
            var filter = new NormalSpaceSamplingFilterWrapper(sampleSize)
            {
                SearchRadius = s_SearchRadius,
                KNearestNeighbours = s_KNearestNeighbours,
                BinsX = s_BinsX,
                BinsY = s_BinsY,
                BinsZ = s_BinsZ
            };
            // The filter fills and returns indicesOfRetained, which index into the arrays as they
            // were passed in. On failure errorMessage is set by the filter.
            if (!((PCLFilter)filter).ApplyFilter(xValues, yValues, zValues,
                null, null, ref indicesOfRetained, ref returnedArrayCount, ref errorMessage))
            {
                m_ProgressUpdater?.Invoke("Non-uniform sampling failed. " +
                    Extensions.FormatProcessingTime(startTime, "Elapsed time"));
                return false;
            }
            m_ProgressUpdater?.Invoke("Non-uniform sampling complete. " +
                Extensions.FormatProcessingTime(startTime, "Elapsed time"));
            return true;
        }



        /// <summary>
        /// Write the points at the given indices to a new point cloud file.
        /// </summary>
        private bool DebugOutputs(string pointCloudFilePath, string outputDirectory,
            string suffix, IEnumerable<int> indicesToWrite, out string errorMessage)
        {
            string outPath = outputDirectory;
            if (string.IsNullOrEmpty(outPath))
            { outPath = Path.GetDirectoryName(pointCloudFilePath); }
            // The output name is the source file name plus the suffix, with the original extension
            // kept. Example: "scan.laz" with suffix "_DownsampleCount5000" becomes
            // "scan_DownsampleCount5000.laz". With no output directory, the file is written next
            // to the source.
            outPath = Path.Combine(outPath, Path.GetFileNameWithoutExtension(pointCloudFilePath));
            outPath = outPath + suffix + Path.GetExtension(pointCloudFilePath);

            // The indices are sorted in ascending order because the writer reads the source points
            // in sorted order.
            if (!LASZFileReadWrite.ReadAndWriteSortedPointsToLASZFile(pointCloudFilePath, outPath,
                indicesToWrite.OrderBy<int, int>(x => x).ToList(),
                out errorMessage, m_ProgressUpdater))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check that all arrays actually contain points.
        /// </summary>
        /// <returns>
        /// False if any of the arrays are not initialised or do not contain points
        /// and will return an errorMessage.
        /// True otherwise with an empty error message.
        /// </returns>
        private bool ValidatePoints(double[] xValuesRef, double[] yValuesRef, double[] zValuesRef,
            double[] xValuesComp, double[] yValuesComp, double[] zValuesComp,
            out string errorMessage)
        {
            // An array that is null or empty is rejected. The three arrays are assumed to have
            // equal lengths, since no check compares them here.
            if (xValuesRef == null || yValuesRef == null || zValuesRef == null ||
                xValuesRef.Length < 1 || yValuesRef.Length < 1 || zValuesRef.Length < 1)
            {
                errorMessage = "Reference point cloud contains no points";
                return false;
            }

            if (xValuesComp == null || yValuesComp == null || zValuesComp == null ||
                xValuesComp.Length < 1 || yValuesComp.Length < 1 || zValuesComp.Length < 1)
            {
                errorMessage = "Comparison point cloud contains no points";
                return false;
            }
            errorMessage = string.Empty;
            return true;
        }
    }
}
