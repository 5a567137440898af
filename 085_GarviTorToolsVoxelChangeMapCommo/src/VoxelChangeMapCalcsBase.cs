/*
 * Runs voxel-based change comparisons between point clouds: it checks input files, creates folders
 * for requested outputs, and loads clouds from LAS/LAZ files or voxel index maps from PLY files.
 * From these it builds IndexedVoxelMap instances, taking the grid settings for the second map from
 * the first. Each public method then passes a pair of maps to the abstract CompareMaps and writes
 * the result through the abstract WriteOutputData, so subclasses decide how points are classified
 * and stored. Every fallible step returns false with errorMessage set, and the method stops at the
 * first failure. Optional output paths that are null or empty are skipped. Progress text and
 * timings go to the optional callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GarviTor.General.Extensions;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.VoxelMaps;
using GarviTor.Utilities.FileHandling;
using laszip.net;

namespace GarviTor.Tools.VoxelChangeMap.Common
{
  /// <summary>
  /// Base for comparison tools: the five Process methods fix the order of reading, voxelising,
  /// comparing and writing, and derived classes supply only CompareMaps and WriteOutputData.
  /// </summary>
  public abstract class VoxelChangeMapCalcsBase
  {
    #region Constants

    private const byte s_VoxelMapPopulatedValue = 1;
    private const byte s_VoxelMapNotPopulatedValue = 0;

    /// <summary>
    /// Cube size used when a caller passes null for cubeSize to ProcessBothClouds or
    /// ProcessSingleCloud; the map-based methods take it from the loaded map instead.
    /// </summary>
    private const double s_DefaultCubeSize = 0.2;
    /// <summary>
    /// Populated threshold used when a caller passes null; it is handed to each IndexedVoxelMap
    /// built from a point cloud in the two cloud-only methods.
    /// </summary>
    private const uint s_DefaultPopulatedThreshold = 1;

    #endregion

    #region Private data

    /// <summary>
    /// May be null: every call uses the null-conditional operator, so passing null just turns
    /// progress reporting off.
    /// </summary>
    private readonly Action<string> m_ProgressUpdater;

    #endregion

    /// <summary>
    /// Only stores the progress callback; no work happens until a Process method is called.
    /// </summary>
    public VoxelChangeMapCalcsBase(Action<string> progressUpdater)
    {
      m_ProgressUpdater = progressUpdater;
    }

    #region ProcessXXX methods

    /// <summary>
    /// Voxelises two point clouds on one grid and compares them. The cloud to classify is always
    /// read and its voxel edges calculated, because the other map copies those parameters. Each
    /// further stage runs only if an output needs it. For example, when only
    /// otherCloudVoxelIndexMapFileOut is given, the cloud to classify is read but not processed,
    /// the other cloud is read and processed, and nothing is compared. Returns false on the first
    /// failure and true once all requested files are written.
    /// </summary>
    public bool ProcessBothClouds(string cloudToClassifyID, string otherCloudID,
      string cloudToClassifyPointCloudFile, string otherCloudPointCloudFile, string zebTrajectoryFileOfOtherCloudIn,
      string classifiedPointCloudFile,
      string cloudToClassifyVoxelBinaryMapFileOut, string cloudToClassifyVoxelIndexMapFileOut,
      string otherCloudVoxelBinaryMapFileOut, string otherCloudVoxelIndexMapFileOut,
      ThreeDRange extents, double? cubeSize, uint? populatedThreshold,
      out string errorMessage)
    {
      // Start of the whole run, used only for the final total-time message; each stage resets the
      // separate start variable.
      DateTime startTime = DateTime.Now;
      // Stays 0 unless a trajectory file is given for the other cloud and read below; this value
      // goes to the other map and to WriteOutputData.
      double otherScanStartTime = 0;

      #region Validate parameters

      #region Validate input files

      // Both clouds must be readable up front, even when no requested output will read the other
      // cloud.
      if (!FileUtilities.ValidateFileForReading(cloudToClassifyPointCloudFile,
            cloudToClassifyID + " point cloud", out errorMessage))
      {
        return false;
      }

      if (!FileUtilities.ValidateFileForReading(otherCloudPointCloudFile,
            otherCloudID + " point cloud", out errorMessage))
      {
        return false;
      }

      #endregion

      #region Create folders for specified output files

      // Output folders are created before any file is read, so a bad output path fails fast
      // instead of after long processing.
      if (!CreateFolderIfFileSpecified(classifiedPointCloudFile,
            "classified point cloud", out errorMessage))
      {
        return false;
      }

      if (!CreateFolderIfFileSpecified(cloudToClassifyVoxelBinaryMapFileOut,
            cloudToClassifyID + " voxel binary map", out errorMessage))
      {
        return false;
      }

      if (!CreateFolderIfFileSpecified(cloudToClassifyVoxelIndexMapFileOut,
            cloudToClassifyID + " voxel index map", out errorMessage))
      {
        return false;
      }

      if (!CreateFolderIfFileSpecified(otherCloudVoxelBinaryMapFileOut,
            otherCloudID + " voxel binary map", out errorMessage))
      {
        return false;
      }

      if (!CreateFolderIfFileSpecified(otherCloudVoxelIndexMapFileOut,
            otherCloudID + " voxel index map", out errorMessage))
      {
        return false;
      }

      #endregion

      #region Set default values

      // Nullable parameters fall back to the class defaults; afterwards .Value is safe for both.
      if (!cubeSize.HasValue)
      {
        cubeSize = s_DefaultCubeSize;
      }

      if (!populatedThreshold.HasValue)
      {
        populatedThreshold = s_DefaultPopulatedThreshold;
      }

      #endregion

      #endregion

      #region Read cloud to classify point cloud file

      DateTime start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Reading " + cloudToClassifyID + " point cloud....");

      if (!LASZFileReadWrite.ReadLASZFile(cloudToClassifyPointCloudFile, out List<PointCloudPoint> cloudToClassifyDataPoints,
            out laszip_header cloudToClassifyHeader, out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

      #endregion

      #region Create cloud-to-classify voxel map

      // Scan start time 0 for the cloud to classify. CalculateVoxelEdges must run before
      // CopyVoxelParameters further down, which reads the parameters it sets from this map.
      var cloudToClassifyMap = new IndexedVoxelMap(cloudToClassifyDataPoints, cubeSize.Value, populatedThreshold.Value, 0);
      if (!cloudToClassifyMap.CalculateVoxelEdges(extents, out errorMessage))
      {
        return false;
      }

      #endregion

      #region Process cloud to classify map data points

      // Processing is skipped when no output that uses this map's data is requested, which saves
      // time when only the other cloud's maps are wanted.
      if (!string.IsNullOrEmpty(classifiedPointCloudFile) ||
          !string.IsNullOrEmpty(cloudToClassifyVoxelBinaryMapFileOut) ||
          !string.IsNullOrEmpty(cloudToClassifyVoxelIndexMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Processing " + cloudToClassifyID + " point cloud data....");

        if (!cloudToClassifyMap.ProcessData(out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("Processing time"));
      }

      #endregion

      #region Read comparison field point cloud file

      // These stay null unless one of the outputs below needs the other cloud; the later blocks
      // that use otherCloudMap run only when one of these same paths is set.
      IndexedVoxelMap otherCloudMap = null;
      List<PointCloudPoint> otherCloudDataPoints = null;
      laszip_header otherCloudHeader = null;
      if (!string.IsNullOrEmpty(classifiedPointCloudFile) ||
          !string.IsNullOrEmpty(otherCloudVoxelBinaryMapFileOut) ||
          !string.IsNullOrEmpty(otherCloudVoxelIndexMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Reading " + otherCloudID + " point cloud....");

        if (!LASZFileReadWrite.ReadLASZFile(otherCloudPointCloudFile, out otherCloudDataPoints, out otherCloudHeader, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

        // Short-circuit: the trajectory file is read only when a path is given, so
        // otherScanStartTime stays 0 when none is given.
        if (!string.IsNullOrEmpty(zebTrajectoryFileOfOtherCloudIn) &&
            !RevoTrajectoryPoint.GetScanStartTime(zebTrajectoryFileOfOtherCloudIn, ref otherScanStartTime, out errorMessage))
        {
          return false;
        }

        #region Create voxel map

        otherCloudMap = new IndexedVoxelMap(otherCloudDataPoints, cubeSize.Value, populatedThreshold.Value, otherScanStartTime);
        // Takes the voxel parameters from cloudToClassifyMap, whose edges were calculated above;
        // this must happen before ProcessData so the second map is processed on those parameters.
        otherCloudMap.CopyVoxelParameters(cloudToClassifyMap);

        #endregion

        #region Process data points

        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Processing " + otherCloudID + " point cloud data....");

        if (!otherCloudMap.ProcessData(out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("Processing time"));

        #endregion
      }

      #endregion

      #region Compare clouds

      // Comparison needs both maps processed; that holds here because a non-empty classified path
      // triggered both processing blocks above.
      if (!string.IsNullOrEmpty(classifiedPointCloudFile))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Comparing point clouds....");

        // The cloud-to-classify map goes first; its point list is the one written next.
        CompareMaps(cloudToClassifyMap, otherCloudMap);

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("Processing time"));

        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing classified point cloud....");

        // Writes the classified points with the header from their own source file and the other
        // cloud's scan start time (0 without a trajectory).
        if (!WriteOutputData(classifiedPointCloudFile, cloudToClassifyDataPoints,
              cloudToClassifyHeader, otherScanStartTime, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      #endregion

      #region Cloud to classify map output

      // Binary and index maps are independent outputs; either, both or neither may be requested.
      if (!string.IsNullOrEmpty(cloudToClassifyVoxelBinaryMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing " + cloudToClassifyID + " voxel binary map file....");

        if (!BinaryVoxelMap.WriteBinaryVoxelMapToPly(cloudToClassifyVoxelBinaryMapFileOut, cloudToClassifyMap, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      if (!string.IsNullOrEmpty(cloudToClassifyVoxelIndexMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing " + cloudToClassifyID + " voxel index map file....");

        if (!cloudToClassifyMap.WriteVoxelMapToPly(cloudToClassifyVoxelIndexMapFileOut,
              out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      #endregion

      #region Other cloud map output

      // otherCloudMap is non-null here because this path is one of the conditions that built it
      // above.
      if (!string.IsNullOrEmpty(otherCloudVoxelBinaryMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing " + otherCloudID + " voxel binary map file....");

        if (!BinaryVoxelMap.WriteBinaryVoxelMapToPly(otherCloudVoxelBinaryMapFileOut, otherCloudMap, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      if (!string.IsNullOrEmpty(otherCloudVoxelIndexMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing " + otherCloudID + " voxel index map file....");

        if (!otherCloudMap.WriteVoxelMapToPly(otherCloudVoxelIndexMapFileOut,
              out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      #endregion

      m_ProgressUpdater?.Invoke(startTime.FormatProcessingTime("Total processing time"));

      return true;
    }

    /// <summary>
    /// Voxelises one cloud and writes its maps without any comparison. Unlike ProcessBothClouds,
    /// edge calculation and ProcessData always run, even if neither output path is set, so the call
    /// then only validates and processes.
    /// </summary>
    public bool ProcessSingleCloud(string pointCloudFile, string voxelBinaryMapFileOut, string voxelIndexMapFileOut,
      ThreeDRange extents, double? cubeSize, uint? populatedThreshold,
      out string errorMessage)
    {
      DateTime startTime = DateTime.Now;

      #region Validate parameters

      #region Validate input files

      // Only the input is required; both output paths are optional.
      if (!FileUtilities.ValidateFileForReading(pointCloudFile, "point cloud",
            out errorMessage))
      {
        return false;
      }

      #endregion

      #region Create folders for specified output files

      if (!CreateFolderIfFileSpecified(voxelBinaryMapFileOut,
            "voxel binary map", out errorMessage))
      {
        return false;
      }

      if (!CreateFolderIfFileSpecified(voxelIndexMapFileOut,
            "voxel index map", out errorMessage))
      {
        return false;
      }

      #endregion

      #region Set default values

      if (!cubeSize.HasValue)
      {
        cubeSize = s_DefaultCubeSize;
      }

      if (!populatedThreshold.HasValue)
      {
        populatedThreshold = s_DefaultPopulatedThreshold;
      }

      #endregion

      #endregion

      #region Read point cloud file

      DateTime start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Reading point cloud....");

      if (!LASZFileReadWrite.ReadLASZFile(pointCloudFile, out List<PointCloudPoint> cloudDataPoints, out laszip_header cloudHeader, out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

      #endregion

      #region Create voxel map

      // Scan start time is fixed at 0 because this method takes no trajectory file.
      var voxelMap = new IndexedVoxelMap(cloudDataPoints, cubeSize.Value, populatedThreshold.Value, 0);

      #endregion

      #region Process data points

      start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Processing point cloud data....");

      // Edges from the given extents must be set before ProcessData; both steps are timed together
      // as processing.
      if (!voxelMap.CalculateVoxelEdges(extents, out errorMessage))
      {
        return false;
      }

      if (!voxelMap.ProcessData(out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("Processing time"));

      #endregion

      #region Output

      if (!string.IsNullOrEmpty(voxelBinaryMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing voxel binary map file....");

        if (!BinaryVoxelMap.WriteBinaryVoxelMapToPly(voxelBinaryMapFileOut, voxelMap, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      if (!string.IsNullOrEmpty(voxelIndexMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing voxel index map file....");

        if (!voxelMap.WriteVoxelMapToPly(voxelIndexMapFileOut, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      #endregion

      m_ProgressUpdater?.Invoke(startTime.FormatProcessingTime("Total processing time"));

      return true;
    }

    /// <summary>
    /// Compares two voxel maps loaded from PLY files. The point cloud files supply the points that
    /// are classified and written. Both maps are loaded and their parameters checked before any
    /// point cloud is read, so a mismatch fails quickly. Comparison and writing of the classified
    /// cloud always run in this method. The other cloud's point file is optional; without it,
    /// otherCloudMap gets no point list from this method.
    /// </summary>
    public bool ProcessBothMaps(string cloudToClassifyID, string otherCloudID,
      string cloudToClassifyPointCloudFile, string otherCloudPointCloudFile,
      string cloudToClassifyVoxelMapFileIn, string otherCloudVoxelMapFileIn,
      string classifiedPointCloudFile, string otherCloudVoxelBinaryMapFileOut, string otherCloudVoxelIndexMapFileOut,
      out string errorMessage)
    {
      DateTime startTime = DateTime.Now;

      #region Validate parameters

      #region Validate input files

      if (!FileUtilities.ValidateFileForReading(cloudToClassifyPointCloudFile,
            cloudToClassifyID + " point cloud", out errorMessage))
      {
        return false;
      }

      // Short-circuit: validation happens only when a path is given, which makes the other cloud's
      // point file optional.
      if (!string.IsNullOrEmpty(otherCloudPointCloudFile) &&
          !FileUtilities.ValidateFileForReading(otherCloudPointCloudFile,
            otherCloudID + " point cloud", out errorMessage))
      {
        return false;
      }

      if (!FileUtilities.ValidateFileForReading(cloudToClassifyVoxelMapFileIn,
            cloudToClassifyID + " voxel map", out errorMessage))
      {
        return false;
      }

      if (!FileUtilities.ValidateFileForReading(otherCloudVoxelMapFileIn,
            otherCloudID + " voxel map", out errorMessage))
      {
        return false;
      }

      #endregion

      #region Create folders for specified output files

      if (!CreateFolderIfFileSpecified(classifiedPointCloudFile,
            "classified point cloud", out errorMessage))
      {
        return false;
      }

      if (!CreateFolderIfFileSpecified(otherCloudVoxelBinaryMapFileOut,
            otherCloudID + " voxel binary map", out errorMessage))
      {
        return false;
      }

      if (!CreateFolderIfFileSpecified(otherCloudVoxelIndexMapFileOut,
            otherCloudID + " voxel index map", out errorMessage))
      {
        return false;
      }

      #endregion

      #endregion

      #region Read file with cloud-to-classify voxel map

      DateTime start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Reading " + cloudToClassifyID + " voxel index map file....");

      // The constructor only takes the path; LoadFromPly does the reading and reports failure
      // through errorMessage.
      var cloudToClassifyMap = new IndexedVoxelMap(cloudToClassifyVoxelMapFileIn);
      if (!cloudToClassifyMap.LoadFromPly(out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

      #endregion

      #region Read file with comparision field voxel map

      start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Reading " + otherCloudID + " voxel index map file....");

      var otherCloudMap = new IndexedVoxelMap(otherCloudVoxelMapFileIn);
      if (!otherCloudMap.LoadFromPly(out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

      #endregion

      // Maps built with different processing parameters are rejected here; a mismatch gives a
      // fixed error message instead of a comparison.
      if (!cloudToClassifyMap.ProcessingParametersAreEqual(otherCloudMap))
      {
        errorMessage = "Voxel map parameter mismatch between files.";
        return false;
      }

      #region Read cloud to classify point cloud file

      start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Reading " + cloudToClassifyID + " point cloud file....");

      if (!LASZFileReadWrite.ReadLASZFile(cloudToClassifyPointCloudFile,
            out List<PointCloudPoint> cloudToClassifyDataPoints, out laszip_header cloudToClassifyHeader, out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

      // Attaches the freshly read points to the loaded map, which carries no point list of its
      // own; CompareMaps and WriteOutputData then see the same list.
      cloudToClassifyMap.PointCloudPoints = cloudToClassifyDataPoints;

      #endregion

      #region Read other cloud point cloud file

      List<PointCloudPoint> otherCloudDataPoints = null;
      laszip_header otherCloudHeader = null;
      // Skipped when no other point file was given; the comparison then runs with a map that has
      // no points attached here.
      if (!string.IsNullOrEmpty(otherCloudPointCloudFile))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Reading " + otherCloudID + " point cloud file....");

        if (!LASZFileReadWrite.ReadLASZFile(otherCloudPointCloudFile, out otherCloudDataPoints, out otherCloudHeader, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

        otherCloudMap.PointCloudPoints = otherCloudDataPoints;
      }

      #endregion

      #region Compare cloud points

      start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Comparing point clouds....");

      CompareMaps(cloudToClassifyMap, otherCloudMap);

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("Processing time"));

      start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Writing classified point cloud file....");

      // The scan start time comes from the loaded other map rather than from a trajectory file.
      if (!WriteOutputData(classifiedPointCloudFile, cloudToClassifyDataPoints,
            cloudToClassifyHeader, otherCloudMap.ScanStartTime, out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));

      #endregion

      #region Output other cloud voxel map files

      // Only the other map can be written back out; the cloud-to-classify map was loaded from file
      // and needs no new copy.
      if (!string.IsNullOrEmpty(otherCloudVoxelBinaryMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing " + otherCloudID + " voxel binary map file....");

        if (!BinaryVoxelMap.WriteBinaryVoxelMapToPly(otherCloudVoxelBinaryMapFileOut, otherCloudMap, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      if (!string.IsNullOrEmpty(otherCloudVoxelIndexMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing " + otherCloudID + " voxel index map file....");

        if (!otherCloudMap.WriteVoxelMapToPly(otherCloudVoxelIndexMapFileOut,
              out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      #endregion

      m_ProgressUpdater?.Invoke(startTime.FormatProcessingTime("Total processing time"));

      return true;
    }

    /// <summary>
    /// Classifies a comparison cloud against a stored reference voxel map. The reference map is
    /// loaded from PLY and given its points from the reference cloud. The comparison cloud is
    /// voxelised with the reference map's cube size, threshold and voxel parameters. The comparison
    /// map, not the reference, goes first to CompareMaps and is the one written, so here the
    /// comparison cloud is the one classified. Comparison and writing happen only when a classified
    /// output path is given.
    /// </summary>
    public bool ProcessRefMapCompCloud(string referencePointCloudFile,
      string referenceVoxelMapFileIn,
      string comparisonPointCloudFile,
      string classifiedPointCloudFile,
      string comparisonVoxelBinaryMapFileOut, string comparisonVoxelIndexMapFileOut,
      out string errorMessage)
    {
      DateTime startTime = DateTime.Now;

      #region Validate parameters

      #region Validate input files

      if (!FileUtilities.ValidateFileForReading(referencePointCloudFile,
            "reference point cloud", out errorMessage))
      {
        return false;
      }

      if (!FileUtilities.ValidateFileForReading(referenceVoxelMapFileIn,
            "reference voxel map", out errorMessage))
      {
        return false;
      }

      if (!FileUtilities.ValidateFileForReading(comparisonPointCloudFile,
            "comparison point cloud", out errorMessage))
      {
        return false;
      }

      #endregion

      #region Create folders for specified output files

      if (!CreateFolderIfFileSpecified(classifiedPointCloudFile,
            "classified point cloud", out errorMessage))
      {
        return false;
      }

      if (!CreateFolderIfFileSpecified(comparisonVoxelBinaryMapFileOut,
            "comparison voxel binary map", out errorMessage))
      {
        return false;
      }

      if (!CreateFolderIfFileSpecified(comparisonVoxelIndexMapFileOut,
            "comparison voxel index map", out errorMessage))
      {
        return false;
      }

      #endregion

      #endregion

      #region Read file with reference field voxel map

      DateTime start = DateTime.Now;

      var referenceMap = new IndexedVoxelMap(referenceVoxelMapFileIn);

      start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Reading reference voxel index map file....");

      if (!referenceMap.LoadFromPly(out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

      #endregion

      #region Read reference cloud point cloud file

      start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Reading reference point cloud....");

      // The reference header is discarded with a discard variable because only the comparison
      // cloud is written out.
      if (!LASZFileReadWrite.ReadLASZFile(referencePointCloudFile,
            out List<PointCloudPoint> referenceDataPoints, out _, out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

      referenceMap.PointCloudPoints = referenceDataPoints;

      #endregion

      #region Read comparison point cloud file

      start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Reading comparison point cloud....");

      if (!LASZFileReadWrite.ReadLASZFile(comparisonPointCloudFile,
            out List<PointCloudPoint> otherCloudDataPoints, out laszip_header otherCloudHeader, out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

      // Cube size and threshold come from the loaded reference map so both maps are built on
      // matching settings; scan start time is 0 because no trajectory is taken.
      var comparisonMap = new IndexedVoxelMap(otherCloudDataPoints, referenceMap.CubeSize, referenceMap.PopulatedThreshold, 0);

      start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Processing comparison point cloud data....");

      // Must come before ProcessData so the comparison points are binned using the reference map's
      // voxel parameters.
      comparisonMap.CopyVoxelParameters(referenceMap);

      if (!comparisonMap.ProcessData(out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("Processing time"));

      #endregion

      #region Compare cloud points

      if (!string.IsNullOrEmpty(classifiedPointCloudFile))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Comparing point clouds....");

        // Comparison map first: its points are the ones classified and then passed to
        // WriteOutputData.
        CompareMaps(comparisonMap, referenceMap);

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("Processing time"));

        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing classified point cloud file....");

        // Writes the comparison points with their own header and a scan start time of 0.
        if (!WriteOutputData(classifiedPointCloudFile, otherCloudDataPoints,
              otherCloudHeader, 0, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      #endregion

      #region Output comparison voxel map files

      if (!string.IsNullOrEmpty(comparisonVoxelBinaryMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing comparison voxel binary map file....");

        if (!BinaryVoxelMap.WriteBinaryVoxelMapToPly(comparisonVoxelBinaryMapFileOut, comparisonMap, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      if (!string.IsNullOrEmpty(comparisonVoxelIndexMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing comparison voxel index map file....");

        if (!comparisonMap.WriteVoxelMapToPly(comparisonVoxelIndexMapFileOut,
              out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      #endregion

      m_ProgressUpdater?.Invoke(startTime.FormatProcessingTime("Total processing time"));

      return true;
    }

    /// <summary>
    /// Classifies a model cloud against a fresh scan. The model map is loaded from PLY and given
    /// the model points. The scan cloud is voxelised with the model's settings and, when a
    /// trajectory file is given, the scan's start time. The model map goes first to CompareMaps, so
    /// the model cloud is the one classified and written. Scan voxel maps can be written whether or
    /// not a comparison is requested.
    /// </summary>
    public bool ProcessModelMapScanCloud(string modelPointCloudFile,
      string modelVoxelMapFileIn,
      string scanPointCloudFile, string zebTrajectoryFileOfScanIn,
      string classifiedPointCloudFile,
      string scanVoxelBinaryMapFileOut, string scanVoxelIndexMapFileOut,
      out string errorMessage)
    {
      DateTime startTime = DateTime.Now;

      #region Validate parameters

      #region Validate input files

      if (!FileUtilities.ValidateFileForReading(modelPointCloudFile,
            "model point cloud", out errorMessage))
      {
        return false;
      }

      if (!FileUtilities.ValidateFileForReading(modelVoxelMapFileIn,
            "model voxel map", out errorMessage))
      {
        return false;
      }

      if (!FileUtilities.ValidateFileForReading(scanPointCloudFile,
            "scan point cloud", out errorMessage))
      {
        return false;
      }

      #endregion

      #region Create folders for specified output files

      if (!CreateFolderIfFileSpecified(classifiedPointCloudFile,
            "classified point cloud", out errorMessage))
      {
        return false;
      }

      if (!CreateFolderIfFileSpecified(scanVoxelBinaryMapFileOut,
            "scan voxel binary map", out errorMessage))
      {
        return false;
      }

      if (!CreateFolderIfFileSpecified(scanVoxelIndexMapFileOut,
            "scan voxel index map", out errorMessage))
      {
        return false;
      }

      #endregion

      #endregion

      #region Read file with model voxel map

      DateTime start = DateTime.Now;

      var modelMap = new IndexedVoxelMap(modelVoxelMapFileIn);

      m_ProgressUpdater?.Invoke("Reading model voxel index map file....");

      if (!modelMap.LoadFromPly(out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

      #endregion

      #region Read model point cloud file

      start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Reading model point cloud....");

      if (!LASZFileReadWrite.ReadLASZFile(modelPointCloudFile,
            out List<PointCloudPoint> modelDataPoints, out laszip_header modelHeader, out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

      modelMap.PointCloudPoints = modelDataPoints;

      #endregion

      #region Read scan cloud point cloud file

      start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Reading scan point cloud....");

      if (!LASZFileReadWrite.ReadLASZFile(scanPointCloudFile,
            out List<PointCloudPoint> scanDataPoints, out laszip_header scanHeader, out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File read time"));

      // Remains 0 when no trajectory path is given; the short-circuit skips reading in that case.
      double scanStartTime = 0;
      if (!string.IsNullOrEmpty(zebTrajectoryFileOfScanIn) &&
          !RevoTrajectoryPoint.GetScanStartTime(zebTrajectoryFileOfScanIn, ref scanStartTime, out errorMessage))
      {
        return false;
      }

      // Cube size and threshold come from the model map; the scan start time is stored in the scan
      // map.
      var scanMap = new IndexedVoxelMap(scanDataPoints, modelMap.CubeSize, modelMap.PopulatedThreshold, scanStartTime);

      start = DateTime.Now;

      m_ProgressUpdater?.Invoke("Processing scan point cloud data....");

      // Copies the model map's voxel parameters before processing so the scan points are binned
      // with the model's parameters.
      scanMap.CopyVoxelParameters(modelMap);

      if (!scanMap.ProcessData(out errorMessage))
      {
        return false;
      }

      m_ProgressUpdater?.Invoke(start.FormatProcessingTime("Processing time"));

      #endregion

      #region Compare cloud points

      if (!string.IsNullOrEmpty(classifiedPointCloudFile))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Comparing point clouds....");

        // The model map is passed first, matching the later write of modelDataPoints.
        CompareMaps(modelMap, scanMap);

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("Processing time"));

        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing classified point cloud file....");

        // The model points are written with the model header and the scan's start time, which is 0
        // when no trajectory was read.
        if (!WriteOutputData(classifiedPointCloudFile, modelDataPoints,
              modelHeader, scanStartTime, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      #endregion

      #region Write scan voxel map files

      if (!string.IsNullOrEmpty(scanVoxelBinaryMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing scan voxel binary map file....");

        if (!BinaryVoxelMap.WriteBinaryVoxelMapToPly(scanVoxelBinaryMapFileOut, scanMap, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      if (!string.IsNullOrEmpty(scanVoxelIndexMapFileOut))
      {
        start = DateTime.Now;

        m_ProgressUpdater?.Invoke("Writing scan voxel index map file....");

        if (!scanMap.WriteVoxelMapToPly(scanVoxelIndexMapFileOut, out errorMessage))
        {
          return false;
        }

        m_ProgressUpdater?.Invoke(start.FormatProcessingTime("File write time"));
      }

      #endregion

      m_ProgressUpdater?.Invoke(startTime.FormatProcessingTime("Total processing time"));

      return true;
    }

    #endregion

    #region Private utility

    /// <summary>
    /// Treats a null or empty path as an output that was not requested and returns true with an
    /// empty message. Otherwise it returns the result of the folder-creation call, whose message is
    /// passed back through errorMessage.
    /// </summary>
    private bool CreateFolderIfFileSpecified(string filePath, string fileId,
      out string errorMessage)
    {
      errorMessage = "";

      if (!string.IsNullOrEmpty(filePath))
      {
        if (!FolderUtilities.CreateFolderForFile(filePath, fileId, out errorMessage))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// In every call above, the first map is the one whose point list is then given to
    /// WriteOutputData; derived classes decide how its points are classified against the second.
    /// </summary>
    protected abstract void CompareMaps(IndexedVoxelMap cloudToClassifyMap, IndexedVoxelMap otherCloudMap);

    /// <summary>
    /// Receives the classified points together with the LAS header read from the same file, plus a
    /// scan start time that is 0 when none was found.
    /// </summary>
    protected abstract bool WriteOutputData(string classifiedPointCloudFile, List<PointCloudPoint> cloudDataPoints,
      laszip_header header, double scanStartTime, out string errorMessage);

    #endregion
  }
}
