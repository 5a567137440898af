/*
 * Produces two vertical cross-section images of a point cloud, one through each horizontal axis,
 * after the cloud is turned by a yaw angle found from the cloud and its trajectory. Process checks
 * both input files and gets the yaw from CloudOrientation. It then shifts the yaw by a quarter
 * turn when needed and rotates the points to measure both full and outlier-trimmed X and Y
 * extents, storing them in fields. The trimmed extents place a band of the slice thickness at each
 * axis centre, and the full extents give the band's length. Each slice then runs on its own PLINQ
 * worker through a LAZ cut, a raster TIFF, a PNG and an optional aligned LAZ, and any failures are
 * joined into one message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.Utilities.FileHandling;
using GarviTor.GDAL.Functions;
using GarviTor.PDAL.Functions;
using GarviTor.Spatial.PointClouds;
using GarviTor.Spatial.Transformations;
using GarviTor.ZEBClouds;
using GarviTor.Licensing.Utilities;
using MathNet.Numerics.LinearAlgebra;
using GarviTor.General.Extensions;
using GarviTor.GDAL;

namespace GarviTor.Tools.VerticalProfiler.Common;

/// <summary>
/// Processor to create vertical profiles of a cloud, given a parsed ZebTrajectory file.
/// </summary>
/// <remarks>
/// <para>The cloud is rotated into its principle axis, and the slices are created 
/// from the edges of this bounding region.</para>
/// </remarks>
public class VerticalProfilerProcessor
{
    /// <summary>
    /// Rotated-frame rectangle for one slice, plus the name prefix passed to its conversion steps.
    /// One axis is the thin band from CalculateSliceEdges and the other is the cloud's full extent.
    /// </summary>
    private struct SliceInfo(string fileId, double xMin, double xMax, double yMin, double yMax)
    {
        public string FileId { get; } = fileId;

        public double XMin { get; } = xMin;

        public double XMax { get; } = xMax;

        public double YMin { get; } = yMin;

        public double YMax { get; } = yMax;
    }

    #region Constants

    /// <summary>
    /// Neighbour count passed to CloudOrientation together with the decimation rate.
    /// </summary>
    private const uint s_NormalNeighbourSearch = 100;

    /// <summary>
    /// A quarter turn, used by CoerceYawIntoSmallestMovement to shift the yaw.
    /// </summary>
    private const double s_Rad90deg = (Math.PI / 2);

    /// <summary>
    /// Raster cell size handed to LazToGtiff; 0.005 m gives 5 mm cells.
    /// </summary>
    private const double s_RasterResolutionMetres = 0.005;

    private const PngColour s_PngColour = PngColour.Grayscale;

    private const bool s_PngOpaque = true;

    /// <summary>
    /// Passed to each conversion step so that its intermediate files are removed after use.
    /// </summary>
    private const bool s_RemoveIntermediaryFiles = true;

    #endregion

    private readonly string m_ZebTrajectoryFileIn;

    private readonly string m_PointCloudFileIn;
    /// <summary>
    /// Stays 1 unless the constructor receives a rate.
    /// </summary>
    private readonly uint m_DecimationRate = 1;

    /// <summary>
    /// Set by CloudOrientation.Process, then adjusted by CoerceYawIntoSmallestMovement. The same
    /// value drives the bounds rotation and every VerticalSliceLaz call, so bounds and slices share
    /// one frame.
    /// </summary>
    private double m_YawAngleRadians;

    private readonly double m_SliceThickness = DefaultSliceThickness;

    /// <summary>
    /// Full extents of the rotated cloud, filled by FindBoundsOfRotatedCloud. They give each slice
    /// its length along the axis it does not cut.
    /// </summary>
    private double m_SliceBoundsMinimumX;
    private double m_SliceBoundsMaximumX;
    private double m_SliceBoundsMinimumY;
    private double m_SliceBoundsMaximumY;

    /// <summary>
    /// Passed to CloudBoundsCalculator so that the slice centres ignore stray points at the
    /// extremes.
    /// </summary>
    private readonly double m_OutliersPercentageIgnored = DefaultOutliersIgnored;

    /// <summary>
    /// Outlier-trimmed extents of the rotated cloud. Only their midpoints matter, through
    /// CalculateSliceEdges.
    /// </summary>
    private double m_CentreCalculationsMinimumX;
    private double m_CentreCalculationsMaximumX;
    private double m_CentreCalculationsMinimumY;
    private double m_CentreCalculationsMaximumY;

    private readonly string m_OutputFolder;

    private readonly bool m_WriteAlignedLaz;

    /// <summary>
    /// May be null, so every call uses ?.Invoke. Once the slices run in parallel, it can be called
    /// from two threads at once.
    /// </summary>
    private readonly Action<string> m_ProgressUpdate;

    public static double DefaultSliceThickness => 1.5;

    public static double DefaultOutliersIgnored => 20;

    /// <summary>
    /// A null decimation rate or slice thickness keeps the field defaults of 1 and
    /// DefaultSliceThickness. No file access happens here; the inputs are checked in Process.
    /// </summary>
    public VerticalProfilerProcessor(string zebTrajectoryFileIn,
                                     string pointCloudFileIn,
                                     string outputFolder,
                                     uint? decimationRate,
                                     double? sliceThickness,
                                     bool writeAlignedLaz, 
                                     Action<string> onProgressUpdate)
    {
        m_ZebTrajectoryFileIn = zebTrajectoryFileIn;
        m_PointCloudFileIn = pointCloudFileIn;
        m_OutputFolder = outputFolder;

        if (decimationRate != null) m_DecimationRate = decimationRate.Value;

        if (sliceThickness != null) m_SliceThickness = sliceThickness.Value;

        m_WriteAlignedLaz = writeAlignedLaz;
        m_ProgressUpdate = onProgressUpdate;
    }

    /// <summary>
    /// Create a vertical profile of the point cloud, writing the LAZ, TIFF and PNG files
    /// to the output folder.
    /// </summary>
    public bool Process(out string errorMessage)
    {
        errorMessage = "";

        // An invalid input returns false with the message from ValidateFileForReading, before any
        // processing or progress report.
        if (!m_PointCloudFileIn.ValidateFileForReading("point cloud", out errorMessage)) return false;

        if (!m_ZebTrajectoryFileIn.ValidateFileForReading("ZEB trajectory", out errorMessage)) return false;

        m_ProgressUpdate?.Invoke("Starting vertical profiling...");
        var stopWatch = DateTime.Now;

        // Find the principle axis of the trajectory, and use that as the yaw angle when
        // creating the vertical profiles.
        var cloudOrientation = new CloudOrientation(m_PointCloudFileIn, 
                                                    m_ZebTrajectoryFileIn, 
                                                    m_DecimationRate, 
                                                    s_NormalNeighbourSearch, 
                                                    m_ProgressUpdate);

        // The yaw is written straight into the field. On failure nothing later runs and the output
        // folder is not created.
        if (!cloudOrientation.Process(out m_YawAngleRadians, out errorMessage)) return false;

        m_ProgressUpdate?.Invoke("Finding bounds of rotated cloud...");

        // Must come before FindBoundsOfRotatedCloud, because the bounds are measured in the frame
        // of the adjusted yaw that VerticalSliceLaz later uses.
        CoerceYawIntoSmallestMovement();

        if (!FindBoundsOfRotatedCloud(cloudOrientation.CloudPoints, out errorMessage)) return false;

        m_ProgressUpdate?.Invoke(stopWatch.FormatProcessingTime("Total cloud processing time"));
        m_ProgressUpdate?.Invoke(string.Format("Orientation Angle: {0:0.00000}", m_YawAngleRadians));

        // Created only after the cloud work succeeds; CreateDirectory does nothing if the folder
        // already exists.
        Directory.CreateDirectory(m_OutputFolder);

        // The x-slice band is centred on the trimmed X midpoint. For example, trimmed X of 2 to 10
        // with a 1.5 m thickness gives 5.25 to 6.75.
        CalculateSliceEdges(m_CentreCalculationsMaximumX, 
                            m_CentreCalculationsMinimumX, 
                            out var xSliceLeft, 
                            out var xSliceRight);

        m_ProgressUpdate?.Invoke($"xSliceLeft: {xSliceLeft:0.00}");
        m_ProgressUpdate?.Invoke($"xSliceRight: {xSliceRight:0.00}");

        CalculateSliceEdges(m_CentreCalculationsMaximumY, 
                            m_CentreCalculationsMinimumY, 
                            out var ySliceLeft, 
                            out var ySliceRight);

        m_ProgressUpdate?.Invoke($"ySliceLeft: {ySliceLeft:0.00}");
        m_ProgressUpdate?.Invoke($"ySliceRight: {ySliceRight:0.00}");

        // The x-slice is thin in X and spans the full Y range; the y-slice is the reverse. The
        // query yields one string per slice: empty for a pass, otherwise that slice's error.
        var errorMessages = new Dictionary<VerticalSliceXY, SliceInfo>
        {
            { VerticalSliceXY.Xslice, new SliceInfo("x-slice", xSliceLeft, xSliceRight, m_SliceBoundsMinimumY, m_SliceBoundsMaximumY) },
            { VerticalSliceXY.Yslice, new SliceInfo("y-slice", m_SliceBoundsMinimumX, m_SliceBoundsMaximumX, ySliceLeft, ySliceRight) }
        }.AsParallel()
         .Select(x =>
         {
             // Both slices read the same input cloud and write to the same folder concurrently.
             // Each call passes its own FileId to every conversion step.
             var pass = CreateSlicePng(x.Value.FileId, x.Key, x.Value.XMin, x.Value.XMax,
                                       x.Value.YMin, x.Value.YMax, out var sliceErrorMessage);
             return pass ? "" : sliceErrorMessage;
         }).ToList();

        // Any one failing slice fails the whole run, although the other slice may already have
        // written its outputs.
        if (errorMessages.Any(x => !string.IsNullOrEmpty(x)))
        {
            // Entries may come in either order because the parallel query is not ordered. A
            // passing slice adds an empty line.
            errorMessage = string.Join("\r\n", errorMessages);
            return false;
        }

        m_ProgressUpdate?.Invoke("Vertical profiling operation complete.");

        return true;
    }

    /// <summary>
    /// Don't want 90 degrees rotation around Z.
    /// </summary>
    private void CoerceYawIntoSmallestMovement()
    {
        // Example: a yaw of 1.0 rad is above 0.785 and becomes 1.0 − 1.571 = −0.571, while −1.0
        // becomes 0.571. At most one quarter turn is applied, so only inputs within ±135° end up
        // within ±45°.
        const double max45Degrees = Math.PI / 4;
        if (m_YawAngleRadians > max45Degrees)
        {
            m_YawAngleRadians -= s_Rad90deg;
        }
        else if (m_YawAngleRadians < -max45Degrees)
        {
            m_YawAngleRadians += s_Rad90deg;
        }
    }

    /// <summary>
    /// Find the bounds of the cloud using the given yaw information.
    /// This method also sorts the variables which determine where the slices are placed.
    /// </summary>
    /// <param name="cloudPoints">
    /// The cloud point to find Min/Max X and Y in the rotated coordinate system.
    /// </param>
    /// <returns>Pass or fail</returns>
    private bool FindBoundsOfRotatedCloud(List<Spatial.PointCloudPoint> cloudPoints, out string errorMessage)
    {
        errorMessage = "";

        // Each point becomes a 3-vector and is turned about Z by the yaw, so X and Y here are in
        // the slicing frame, not the file's frame.
        var rotatedXYZs = Rotations.RotatePointsAroundZ(cloudPoints
                                                        .Select(x => Vector<double>.Build.DenseOfArray(new[]
                                                        {
                                                            x.X,
                                                            x.Y,
                                                            x.Z
                                                        })), 
                                                        m_YawAngleRadians)
                                   .ToList();

        // Get the very edges of the rotated cloud
        var rotatedCloudBounds = new CloudBoundsCalculator(rotatedXYZs);

        // These four calls fill the bound fields through ref. A failure returns that call's
        // message and leaves the later fields unset.
        if (!rotatedCloudBounds.GetXBounds(ref m_SliceBoundsMinimumX, 
                                           ref m_SliceBoundsMaximumX, 
                                           ref errorMessage)) return false;

        if (!rotatedCloudBounds.GetYBounds(ref m_SliceBoundsMinimumY, 
                                           ref m_SliceBoundsMaximumY, 
                                           ref errorMessage)) return false;

        // The centre of each slice is calculated from the bounds of the cloud with the
        // outlier percentage ignored.

        if (!rotatedCloudBounds.GetXBounds(m_OutliersPercentageIgnored,
                                           ref m_CentreCalculationsMinimumX,
                                           ref m_CentreCalculationsMaximumX,
                                           ref errorMessage)) return false;

        if (!rotatedCloudBounds.GetYBounds(m_OutliersPercentageIgnored,
                                           ref m_CentreCalculationsMinimumY,
                                           ref m_CentreCalculationsMaximumY,
                                           ref errorMessage)) return false;

        return true;
    }

    /// <summary>
    /// From the maximum and minimum points of the Rotated cloud points: calculate the left
    /// and right boundary for a particular slice's image edge.
    /// </summary>
    private void CalculateSliceEdges(double maximumImageEdge, 
                                     double minimumImageEdge, 
                                     out double sliceLeft, out double sliceRight)
    {
        // Centres the band on the midpoint of the two edges: left is the midpoint minus half the
        // thickness, and right is left plus the thickness. The band is therefore always exactly
        // m_SliceThickness wide, even when the edges are closer together than that.
        sliceLeft = ((maximumImageEdge + minimumImageEdge - m_SliceThickness) / 2);
        sliceRight = sliceLeft + m_SliceThickness;
    }

    private bool CreateSlicePng(string fileID,
                                VerticalSliceXY xOrYSlice, 
                                double minX, double maxX,
                                double minY, double maxY,
                                out string errorMessage)
    {
        // The steps run in order, each feeding its output file to the next. The first failure
        // stops the chain and its message is returned.
        if (!CreateLaz(fileID, xOrYSlice, minX, maxX, minY, maxY, 
                       out var outputLazFile, out errorMessage)) return false;

        if (!CreateTiff(fileID, outputLazFile, out var outputTiffFile, out errorMessage)) return false;

        if (!CreatePng(fileID, outputTiffFile, out errorMessage)) return false;

        // Runs only when requested. It re-reads the input cloud with the same bounds rather than
        // reusing the slice LAZ, which CreateTiff tries to delete.
        if (m_WriteAlignedLaz && !CreateAlignedLaz(fileID, minX, maxX, minY, maxY, out errorMessage))
        {
            return false;
        }

        return true;
    }

    private bool CreateLaz(string fileID,
                           VerticalSliceXY xOrYSlice, 
                           double minX, double maxX,
                           double minY, double maxY, 
                           out string outputLazFile, out string errorMessage)
    {
        m_ProgressUpdate?.Invoke($"Creating {fileID} LAZ...");
        // Cuts the input cloud to the rectangle in the frame given by the yaw; xOrYSlice tells it
        // which of the two slices this is.
        if (!VerticalSliceLaz.Process(fileID,
                                      m_PointCloudFileIn,
                                      m_YawAngleRadians,
                                      xOrYSlice,
                                      minX, maxX,
                                      minY, maxY,
                                      m_OutputFolder,
                                      s_RemoveIntermediaryFiles,
                                      m_ProgressUpdate,
                                      out outputLazFile,
                                      out errorMessage))
        {
            return false;
        }
        m_ProgressUpdate?.Invoke($"{fileID} LAZ creation complete.");

        return true;
    }

    private bool CreateTiff(string fileID,
                            string sliceLazFile,
                            out string outputTiffFile,
                            out string errorMessage)
    {
        errorMessage = "";
        outputTiffFile = default;

        // Using PDAL to create a tiff from a LAZ file so we can use the PDAL stats function.
        m_ProgressUpdate?.Invoke($"Rasterising {fileID}...");
        // On failure the slice LAZ is left in place, because the deletion below is skipped.
        if (!LazToGtiff.Process(fileID,
                                sliceLazFile,
                                s_RasterResolutionMetres,
                                m_OutputFolder,
                                s_RemoveIntermediaryFiles,
                                m_ProgressUpdate,
                                out outputTiffFile,
                                out errorMessage))
        {
            // Failed
            return false;
        }

        // The slice LAZ is no longer needed once it has been rasterised.
        FileUtilities.AttemptFileDelete(sliceLazFile, m_ProgressUpdate);

        m_ProgressUpdate?.Invoke($"{fileID} rasterising complete.");

        return true;
    }

    private bool CreatePng(string fileID, string tiffFile, out string errorMessage)
    {
        // Converting TIFF to PNG isn't NEEDED but it's easier to handle from a Viewer/CAD tool perspective.
        errorMessage = "";

        m_ProgressUpdate?.Invoke($"Creating PNG file for {fileID}...");

        string pngFile = default, auxiliaryFile = default;

        // Uses grayscale, opaque output as set in the constants.
        if (!TiffToPng.ConvertTiffToPng(fileID,
                                        tiffFile,
                                        s_PngColour,
                                        s_PngOpaque,
                                        true,
                                        s_RemoveIntermediaryFiles,
                                        m_ProgressUpdate,
                                        out pngFile,
                                        out auxiliaryFile,
                                        out errorMessage))
        {
            // Failed
            return false;
        }

        m_ProgressUpdate?.Invoke($"PNG file for {fileID} complete.");

        return true;
    }

    private bool CreateAlignedLaz(string fileID,
                                  double minX,
                                  double maxX,
                                  double minY,
                                  double maxY,
                                  out string errorMessage)
    {
        var alignedLazFile = Path.Combine(m_OutputFolder, $"{fileID}-aligned.laz");

        m_ProgressUpdate?.Invoke($"Creating aligned {fileID} LAZ...");

        // Writes the slice of the cloud turned back to its original orientation, with this
        // slice's bounds.
        if (!VerticalSliceLaz.Process(fileID,
                                      m_PointCloudFileIn,
                                      m_YawAngleRadians,
                                      VerticalSliceXY.OriginalOrientation,
                                      minX, maxX,
                                      minY, maxY,
                                      m_OutputFolder,
                                      s_RemoveIntermediaryFiles,
                                      m_ProgressUpdate,
                                      out alignedLazFile,
                                      out errorMessage))
        {
            return false;
        }
        m_ProgressUpdate?.Invoke($"{fileID} aligned LAZ creation complete.");
        return true;
    }
}

/// <summary>
/// Supplies this tool's title and product entries to the licensing base class through its
/// overrides.
/// </summary>
public class VerticalProfilerToolInfo : ApplicationLicenceInfo
{
    public override string ApplicationTitle => "GarviTor Vertical Profiler Tool";

    public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.VP;

    public override VelnonorLicensing.ProductDescription VelnonorProductDescription =>
        VelnonorLicensing.GetLatestSceneProductDescription();
}
