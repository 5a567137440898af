/*
 * Loads a beta camera-system data set and works out, for each dual-channel video or JPG image, the
 * time offset between scanner and camera clocks. FindAllProcessingFiles locates the inputs.
 * LoadAllData then reads per-file clock shifts from the sync events, POI times from diagnostics,
 * the scanner IMU data and camera gyro and frame timestamps, and moves every camera time onto the
 * scanner clock. FindScannerCameraTimeOffsets estimates and reconciles the offsets, and
 * CategoriseImagePathsAndTimes tags the frames nearest each POI. All per-camera dictionaries share
 * the same integer file index as key.
 */
using GarviTor.Connect.Viewer;
using GarviTor.DataFiles;
using GarviTor.DataFiles.Files;
using GarviTor.General.FileHandling;
using GarviTor.ImageProcessing;
using GarviTor.ImageProcessing.ImageDistanceFilter;
using GarviTor.Insta.CSWrapper;
using GarviTor.Maths.DataProcessing;
using GarviTor.PoseFileProcessing;
using static GarviTor.Spatial.DataStructures.UserEvent;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using InstaProcessor.Common.FileHandling;
using MathNet.Numerics.Statistics;

namespace InstaProcessor.Common.SystemHandling;

public class InstaBetaProcessor : InstaSystemProcessor
{
  public InstaBetaProcessor(
    string cameraDataFolderPathIn,
    string dotGarvitorFileIn,
    ImagePoseFileCreatorSettings imagePoseFileCreatorSettings,
    ImageDistanceFilteringSettings imageFilteringSettings,
    InstaProcessorSettings instaProcessorSettings,
    double additionalTimeOffset,
    string imageTimesFileOut,
    string? imageTimesFileIn,
    Action<string>? progressUpdater,
    Action<string>? warningReporter ) : base(
    cameraDataFolderPathIn,
    dotGarvitorFileIn,
    imagePoseFileCreatorSettings,
    imageFilteringSettings,
    instaProcessorSettings,
    additionalTimeOffset,
    imageTimesFileOut,
    imageTimesFileIn,
    progressUpdater,
    warningReporter )
  {
    // Only the sync events text file is needed here, so a single text file meets the minimum.
    m_MinimumNumberOfExpectedTextFiles = 1;

    m_ProgressUpdater?.Invoke( "Beta system data set detected." );
  }

  /// <summary>
  /// Seconds above which an offset counts as large in CheckSingleOffset; UseBestOffsetFromPair also
  /// compares the gap between two confidences against it.
  /// </summary>
  private const double s_TimeOffsetThreshold         = 10.0;
  /// <summary>
  /// Confidence points within which an offset must sit, relative to the highest confidence, to be
  /// kept as high confidence.
  /// </summary>
  private const double s_MaxConfidenceDifference     = 10.0;
  /// <summary>
  /// Confidence percentage below which CheckSingleOffset warns, even for a small offset.
  /// </summary>
  private const double s_VideoConfidenceThreshold    = 85.0;
  /// <summary>
  /// Seconds an offset may differ from the median before it is replaced by the median.
  /// </summary>
  private const double s_MaxOffsetDeviation          = 0.02;

  /// <summary>
  /// Created and read in FindAllProcessingFiles; ReadPOIImageTimes dereferences it with !, so that
  /// method must run first.
  /// </summary>
  private DiagnosticsFile?                       m_DiagnosticsFileReader;
  private string                                 m_SyncEventsFilePathIn = string.Empty;
  /// <summary>
  /// POI times from the diagnostics file; CategoriseImagePathsAndTimes searches them in order, so
  /// their order decides the order of the tagged frames.
  /// </summary>
  private List<double>                           m_TimesOfPOIs         = new();
  /// <summary>
  /// Keyed by file index, the value is datalogger minus camera timestamp in seconds; e.g.
  /// datalogger 1000.5 and camera 12.5 give 988.0, so a camera time of 20.0 becomes 1008.0.
  /// </summary>
  private Dictionary<int, double>                m_CameraToScannerTimestampShifts = new();

  public static bool ContainsBetaSystemFile( IEnumerable<string> textFiles )
  {
    // Uses the same sync events first-line test as FindAllProcessingFiles, discarding the found
    // path and the message.
    return CheckForSingleFileType(
      textFiles,
      x => SyncEvents.HasValidFirstLine( x ),
      "sync events",
      out _,
      out _ );
  }

  protected override bool FindAllProcessingFiles(
    IEnumerable<string> textFiles,
    out string errorMessage )
  {
    // Video and image discovery runs first, so a data set with no media fails with that message
    // before any text file is checked.
    if ( !GetVideoAndImageFiles( out errorMessage ) )
    {
      return false;
    }

    if ( !CheckForSingleFileType(
          textFiles,
          x => SyncEvents.HasValidFirstLine( x ),
          "sync events",
          out m_SyncEventsFilePathIn,
          out errorMessage ) )
    {
      return false;
    }

    // The diagnostics path comes from the filtering settings, not from textFiles, and the file is
    // read now so POI times are ready for LoadAllData.
    m_DiagnosticsFileReader = new DiagnosticsFile( m_ImageFilteringSettings.DiagnosticsFileIn );
    if ( !m_DiagnosticsFileReader.Read( out errorMessage ) )
    {
      return false;
    }

    // The scanner IMU path is fixed, so it is wrapped in a one-element array to reuse the same
    // single-file check.
    m_ScannerImuDataFileReader = new ExtractedScannerIMUDataFile();
    return CheckForSingleFileType(
      new[] { m_ExtractedScannerIMUFilePath },
      x => m_ScannerImuDataFileReader.HasValidFirstLine( x ),
      "scanner IMU",
      out m_ScannerIMUFilePathIn,
      out errorMessage );
  }

  private bool GetVideoAndImageFiles( out string errorMessage )
  {
    //Get the files indexed with a path out.
    var dualChannelVideoFilePaths = m_VideoFilesInCalibrationDataFolder.Where( x => Path.GetFileNameWithoutExtension( x ).Contains( InstaConstants.DualChannelVideoFileID ) ).Where( x => FileUtilities.ValidateFileForReading( x, "video", out _ ) );
    if ( dualChannelVideoFilePaths.Any() )
    {
      m_DualChannelVideoFilePaths = IndexedDictionaryFromFileList( dualChannelVideoFilePaths );
    }

    //Get the files indexed with a path out.
    var highResFilePaths = m_FilesInCalibrationDataFolder.Where( x => x.HasFileExtension( FileTypeUtilities.JPGFileExtension ) ).Where( x => FileUtilities.ValidateFileForReading( x, "image", out _ ) ).Where( x => Path.GetFileNameWithoutExtension( x ).Contains( InstaConstants.DualChannelVideoFileID ) );
    if ( highResFilePaths.Any() )
    {
      m_HighResImageFilePaths = IndexedDictionaryFromFileList( highResFilePaths );
    }

    // Either kind alone is enough; the call fails only when both collections are null or empty.
    if ( m_DualChannelVideoFilePaths.IsNullOrEmpty() && m_HighResImageFilePaths.IsNullOrEmpty() )
    {
      errorMessage = "There must be at least one video or image file to process the data - none found.";
      return false;
    }

    errorMessage = string.Empty;
    return true;
  }

  protected override bool LoadAllData( out string errorMessage )
  {
    // Sync events are read first because ConvertCameraTimesToScannerTimes needs a shift for every
    // file index read later.
    if ( !ReadSyncEvents( out errorMessage ) )
    {
      return false;
    }

    if ( !ReadPOIImageTimes( out errorMessage ) )
    {
      return false;
    }

    //Do this early to warn the user about a badly configured Scanner IMU CSV extraction (as distinct from the other CSVs).
    if ( !ReadScannerIMUFile( out errorMessage ) )
    {
      return false;
    }

    if ( !GetCameraHeadingAndFrameTimestampData( out errorMessage ) )
    {
      return false;
    }

    // Conversion has to follow the metadata read, since it rewrites the timestamp dictionaries
    // filled there.
    ConvertCameraTimesToScannerTimes();

    return true;
  }

  private bool ReadSyncEvents( out string errorMessage )
  {
    m_ProgressUpdater?.Invoke( "Reading sync events..." );

    if ( !SyncEvents.ParseSyncEventsFile( m_SyncEventsFilePathIn, out var syncEvents, out errorMessage ) )
    {
      return false;
    }

    if ( syncEvents.IsNullOrEmpty() )
    {
      errorMessage = "No valid sync events found in the file - cannot continue.";
      return false;
    }

    // The plural "s" is added only when more than one event was read.
    m_ProgressUpdater?.Invoke( $"{syncEvents.Count} sync event{( syncEvents.Count > 1 ? "s" : "" )} read." );

    // ToDictionary throws on a duplicate FileIndex, so each file may have only one sync event; the
    // OrderBy does not change lookups.
    m_CameraToScannerTimestampShifts = syncEvents.OrderBy( x => x.FileIndex ).ToDictionary( x => x.FileIndex, x => x.DataloggerTimestampS - x.CameraTimestampS );

    return true;
  }

  private bool ReadPOIImageTimes( out string errorMessage )
  {
    errorMessage = string.Empty;
    // The out argument replaces m_TimesOfPOIs, which may then be null, as the check below allows.
    if ( !m_DiagnosticsFileReader!.GetUserEventTimestamps( UserEventType.PointOfInterest, out m_TimesOfPOIs, out errorMessage ) )
    {
      return false;
    }

    // Having no POIs is not an error; CategoriseImagePathsAndTimes later returns early in that
    // case.
    if ( m_TimesOfPOIs == null || !m_TimesOfPOIs.Any() )
    {
      m_ProgressUpdater?.Invoke( "No POI images found in this scan." );
    }
    else
    {
      m_ProgressUpdater?.Invoke( $"{m_TimesOfPOIs.Count} POI image{( m_TimesOfPOIs.Count > 1 ? "s" : "" )} found in this scan." );
    }

    return true;
  }

  private bool GetCameraHeadingAndFrameTimestampData( out string errorMessage )
  {
    m_ProgressUpdater?.Invoke( "Reading camera gyro data and frame timestamps from metadata..." );

    //Initialise the dictionaries before using.
    m_CameraGyroHeadingVelocityTimestampsS = new();
    m_CameraGyroHeadingVelocities = new();
    m_FrameTimestamps = new();

    foreach ( var indexedFilePath in m_DualChannelVideoFilePaths )
    {
      if ( !GetCameraHeadingAndFrameTimestampData( indexedFilePath, out errorMessage ) )
      {
        return false;
      }
    }

    foreach ( var indexedFilePath in m_HighResImageFilePaths )
    {
      if ( !GetSingleImageHeadingAndFrameTimestampData( indexedFilePath, out errorMessage ) )
      {
        return false;
      }
    }

    errorMessage = string.Empty;
    m_ProgressUpdater?.Invoke( "Camera gyro data and frame timestamps successfully read from metadata." );
    return true;
  }

  private bool GetCameraHeadingAndFrameTimestampData(
    KeyValuePair<int, string> indexedFilePath,
    out string errorMessage )
  {
    // One metadata call gives gyro heading-velocity timestamps, the velocities and every frame
    // timestamp, all still in camera time.
    if ( !InstaCSWrapper.GetCameraMetadata(
          indexedFilePath.Value,
          out var heateadingVelocityTimestampsS,
          out var headingVelocities,
          out var frameTimestamps,
          out errorMessage ) )
    {
      return false;
    }

    m_CameraGyroHeadingVelocityTimestampsS!.Add( indexedFilePath.Key, heateadingVelocityTimestampsS );
    m_CameraGyroHeadingVelocities!.Add( indexedFilePath.Key, headingVelocities );
    m_FrameTimestamps!.Add( indexedFilePath.Key, frameTimestamps );

    return true;
  }

  private bool GetSingleImageHeadingAndFrameTimestampData(
    KeyValuePair<int, string> indexedFilePath,
    out string errorMessage )
  {
    if ( !InstaCSWrapper.GetCameraHeadingVelocities(
          indexedFilePath.Value,
          out var heateadingVelocityTimestampsS,
          out var headingVelocities,
          out errorMessage ) )
    {
      return false;
    }

    // A still image has a single frame time, read separately from its metadata.
    var frameTime = 0.0;
    if ( !InstaCSWrapper.GetImageFrameTimeFromMetadata( indexedFilePath.Value, out frameTime, out errorMessage ) )
    {
      return false;
    }

    m_CameraGyroHeadingVelocityTimestampsS!.Add( indexedFilePath.Key, heateadingVelocityTimestampsS );
    m_CameraGyroHeadingVelocities!.Add( indexedFilePath.Key, headingVelocities );
    // Storing the one frame time as a one-element array gives images the same shape as videos for
    // later steps.
    m_FrameTimestamps!.Add( indexedFilePath.Key, new[] { frameTime } );

    return true;
  }

  /// <summary>
  /// Each camera time in both dictionaries gets the shift for its file index added; a file index
  /// with no sync event makes the indexer throw.
  /// </summary>
  private void ConvertCameraTimesToScannerTimes()
  {
    // New dictionaries are built and then swapped in, rather than editing the arrays held in the
    // old ones.
    var newFrameTimestamps = new Dictionary<int, double[]>();
    foreach ( var frameTimeStamp in m_FrameTimestamps! )
    {
      newFrameTimestamps.Add( frameTimeStamp.Key, frameTimeStamp.Value.Select( x => x + m_CameraToScannerTimestampShifts[ frameTimeStamp.Key ] ).ToArray() );
    }

    m_FrameTimestamps = newFrameTimestamps;

    var newHeadingVelocityTimestamps = new Dictionary<int, double[]>();
    foreach ( var velocityTimeStamp in m_CameraGyroHeadingVelocityTimestampsS! )
    {
      newHeadingVelocityTimestamps.Add( velocityTimeStamp.Key, velocityTimeStamp.Value.Select( x => x + m_CameraToScannerTimestampShifts[ velocityTimeStamp.Key ] ).ToArray() );
    }

    m_CameraGyroHeadingVelocityTimestampsS = newHeadingVelocityTimestamps;
  }

  protected override bool FindScannerCameraTimeOffsets( out string errorMessage )
  {
    //Calculate for all cameras.
    foreach ( var indexedCameraFrameTimestamps in m_CameraGyroHeadingVelocityTimestampsS! )
    {
      // D3 pads the index to three digits, so video 7 gives "video_007".
      var idPrefix = $"{( IsVideoID( indexedCameraFrameTimestamps.Key ) ? "video" : "image" )}_{indexedCameraFrameTimestamps.Key:D3}";
      if ( !FindScannerCameraTimeOffset(
            idPrefix,
            indexedCameraFrameTimestamps.Value,
            m_CameraGyroHeadingVelocities![ indexedCameraFrameTimestamps.Key ],
            out var timeOffset,
            out var confidence,
            out errorMessage ) )
      {
        return false;
      }

      // Missing offsets are stored as well, so VerifyScannerCameraTimeOffsetsFromImages can fill
      // them with a median later.
      m_ScannerCameraTimeOffsets.Add( indexedCameraFrameTimestamps.Key, (timeOffset, confidence) );

      if ( IsMissingScannerCameraTimeOffset( timeOffset ) )
      {
        m_ProgressUpdater?.Invoke( $"Insufficient points in the camera data to calculate the scanner <-> camera time offset for {idPrefix}." );
      }
    }

    // All is true on an empty dictionary, so having no cameras also fails here.
    if ( m_ScannerCameraTimeOffsets.All( x => IsMissingScannerCameraTimeOffset( x.Value.timeOffset ) ) )
    {
      errorMessage = $"No camera video streams contained sufficient data to calculate the scanner <-> camera time offset.";
      return false;
    }

    //Do some more checks and populate any missing video scanner <-> camera time offsets.
    VerifyScannerCameraTimeOffsetsFromImages();

    errorMessage = string.Empty;
    return true;
  }

  private void VerifyScannerCameraTimeOffsetsFromImages()
  {
    // With one camera, the check above guarantees its offset is present, so it is only checked for
    // warnings.
    if ( m_ScannerCameraTimeOffsets.Count == 1 )
    {
      CheckSingleOffset(m_ScannerCameraTimeOffsets.First(),"single");
      return;
    }

    //Get rid of null values.
    var orderedVideoOffsets = m_ScannerCameraTimeOffsets
      .Where( x => m_HighResImageFilePaths.ContainsKey( x.Key ) is false )
      .Where( x => IsMissingScannerCameraTimeOffset( x.Value.timeOffset ) is false )
      .OrderBy( x => x.Value.timeOffset );
    
    var medianOffset = ( timeOffset: 0.0, confidence: 0.0 );

    // With no usable video offsets, the valid image offsets are used instead so the branches below
    // have data to work with.
    var noVideoOffsets = !orderedVideoOffsets.Any();
    if ( noVideoOffsets )
    {
      orderedVideoOffsets = m_ScannerCameraTimeOffsets
        .Where( x => IsMissingScannerCameraTimeOffset( x.Value.timeOffset ) is false )
        .OrderBy( x => x.Value.timeOffset );
    }

    // A single usable offset becomes the median after the warning check.
    if ( orderedVideoOffsets.Count() == 1 )
    {
      CheckSingleOffset(orderedVideoOffsets.First(),"one good video");
      medianOffset = orderedVideoOffsets.First().Value;
    }
    else if ( orderedVideoOffsets.Count() == 2 )
    {
      // With two offsets the pair rule picks or averages one value, and may also overwrite one
      // entry in m_ScannerCameraTimeOffsets.
      medianOffset = UseBestOffsetFromPair( orderedVideoOffsets );
    }
    else
    {
      //With 3 or more offsets take account of confidence for anything greater than the threshold.
      var maxConfidence = orderedVideoOffsets.Max( x => x.Value.confidence );
      // E.g. confidences 95, 90 and 80 give a maximum of 95; gaps 0, 5 and 15 keep only 95 and 90.
      var highConfidenceVideoOffsets = orderedVideoOffsets.Where( x => maxConfidence - x.Value.confidence < s_MaxConfidenceDifference );

      //If only two with high confidence, use the best of the pair.
      if ( highConfidenceVideoOffsets.Count() == 2 )
      {
        medianOffset = UseBestOffsetFromPair( highConfidenceVideoOffsets );
      }

      //Now take the median of the high confidence ones.
      var medianIndex = ( highConfidenceVideoOffsets.Count() - 1 ) / 2;
      var medianItem = highConfidenceVideoOffsets.Skip( medianIndex ).First();
      CheckSingleOffset( medianItem, "median" );
      medianOffset = medianItem.Value;

      //Loop through all items and substitute suspect values for the median.
      foreach ( var offsetAndConfidence in orderedVideoOffsets )
      {
        // E.g. median 1.500 and offset 1.530 differ by 0.030, above 0.02, so the offset and its
        // confidence become the median's.
        if ( Math.Abs( offsetAndConfidence.Value.timeOffset - medianOffset.timeOffset ) > s_MaxOffsetDeviation )
        {
          m_ProgressUpdater?.Invoke( $"Resetting suspect scanner <-> camera time offset for video {offsetAndConfidence.Key:D3} from {offsetAndConfidence.Value.timeOffset:F3} to median of {medianOffset.timeOffset:F3}." );
          m_ScannerCameraTimeOffsets[ offsetAndConfidence.Key ] = medianOffset;
        }
      }
    }

    //Now populate any missing ones with the median.
    if ( m_ScannerCameraTimeOffsets.Any( x => IsMissingScannerCameraTimeOffset( x.Value.timeOffset ) ) )
    {
      m_ProgressUpdater?.Invoke( $"Setting missing scanner <-> camera time offset(s) to median of {medianOffset.timeOffset:F3}." );
      // Missing entries, images included, get the median offset and confidence; the dictionary is
      // rebuilt from the projection.
      m_ScannerCameraTimeOffsets = m_ScannerCameraTimeOffsets.Select( x => IsMissingScannerCameraTimeOffset( x.Value.timeOffset ) ? new KeyValuePair<int, (double timeOffset, double confidence)>( x.Key, ( medianOffset.timeOffset, medianOffset.confidence ) ) : x ).ToDictionary( x => x.Key, x => x.Value );
    }

    //We've dealt with all the videos so now handle the single images.
    var videoOffsets = m_ScannerCameraTimeOffsets.Where( x => !m_HighResImageFilePaths.ContainsKey( x.Key ) );
    // With offsets from the images alone there is no video range to check the images against.
    if ( noVideoOffsets )
    {
      return;
    }
    // This is computed after the video fixes, so it includes any substituted medians.
    var medianTimeOffset = videoOffsets.Select( x => x.Value.timeOffset ).Median();
    // Video offsets set the allowed range for images; e.g. videos at 1.48, 1.50 and 1.52 make an
    // image at 1.60 fall outside.
    var minTimeOffset = videoOffsets.Select( x => x.Value.timeOffset ).Min();
    var maxTimeOffset = videoOffsets.Select( x => x.Value.timeOffset ).Max();
    var imageCameraIDsToBeFixed = new List<int>();
    foreach ( var imageCameraOffset in m_ScannerCameraTimeOffsets )
    {
      if ( !m_HighResImageFilePaths.ContainsKey( imageCameraOffset.Key ) )
      {
        continue;
      }

      if ( imageCameraOffset.Value.timeOffset > maxTimeOffset || imageCameraOffset.Value.timeOffset < minTimeOffset )
      {
        imageCameraIDsToBeFixed.Add( imageCameraOffset.Key );
      }
    }

    // Image IDs are gathered first and changed afterwards, so the dictionary is not written while
    // it is being enumerated.
    foreach ( var fixId in imageCameraIDsToBeFixed )
    {
      m_ScannerCameraTimeOffsets[ fixId ] = ( medianTimeOffset, videoOffsets.First().Value.confidence );
      m_ProgressUpdater?.Invoke( $"Scanner <-> camera time offset for image {fixId:D3} reset to {medianTimeOffset:F3}" );
    }
  }

  private (double timeOffset, double confidence) UseBestOffsetFromPair( IEnumerable<KeyValuePair<int, (double timeOffset, double confidence)>> orderedVideoOffsets )
  {
    // Callers pass entries sorted by offset, so First is the lower offset and Last the higher,
    // whatever their keys.
    if ( orderedVideoOffsets == null )
    {
      throw new ArgumentNullException( nameof( orderedVideoOffsets ) );
    }

    // Exactly two entries are required; any other count throws.
    if ( orderedVideoOffsets.Count() != 2 )
    {
      throw new ArgumentOutOfRangeException( nameof( orderedVideoOffsets ), "video offsets being processed should cotain 2 values" );
    }

    var lessKeyVideoOffset = orderedVideoOffsets.First();
    var lessKey = lessKeyVideoOffset.Key;
    var lessKeyOffset = lessKeyVideoOffset.Value;
    var lessKeyOffsetValue = lessKeyVideoOffset.Value.timeOffset;

    var moreKeyVideoOffset = orderedVideoOffsets.Last();
    var moreKey = moreKeyVideoOffset.Key;
    var moreKeyOffset = moreKeyVideoOffset.Value;
    var moreKeyOffsetValue = moreKeyVideoOffset.Value.timeOffset;
    (double timeOffset, double confidence)? reject = null;
    (double timeOffset, double confidence)? accept = null;

    //If the confidence of the two channels differs by a lot, accept the one with the greater confidence - probably indicates one is unreliable.
    if ( orderedVideoOffsets.Any( x => System.Math.Abs( x.Value.timeOffset ) > 2.0 ) )
    {
      var lessKeyConfidence = lessKeyVideoOffset.Value.confidence;
      var moreKeyConfidence = moreKeyVideoOffset.Value.confidence;
      // A gap in confidence above 10 picks the higher-confidence entry, and a tie goes to the
      // higher-offset one.
      if ( Math.Abs( lessKeyConfidence - moreKeyConfidence ) > s_TimeOffsetThreshold )
      {
        if ( lessKeyConfidence <= moreKeyConfidence )
        {
          _ = orderedVideoOffsets.Last().Value;
        }
        else
        {
          _ = orderedVideoOffsets.First().Value;
        }

        //Set the one with the higher confidence to be the one that is used.
        if ( lessKeyConfidence > moreKeyConfidence )
        {
          accept = lessKeyOffset;
        }
        else
        {
          reject = moreKeyOffset;
        }
      }
      else
      {
        //2 good ones better than two dodgy ones - take the one with a reading closest to zero.
        if ( Math.Abs( lessKeyOffsetValue ) * 2 < Math.Abs( moreKeyOffsetValue ) )
        {
          accept = lessKeyOffset;
        }
        else if ( Math.Abs( moreKeyOffsetValue ) * 2 < Math.Abs( lessKeyOffsetValue ) )
        {
          reject = moreKeyOffset;
        }
      }
    }

    // Here the higher-offset entry wins: its offset and confidence are copied onto the
    // lower-offset key.
    if ( reject != null )
    {
      m_ProgressUpdater?.Invoke( $"Resetting scanner <-> camera time offset for video {lessKey:D3} from {lessKeyOffsetValue:F3} to {moreKeyOffsetValue:F3}." );
      m_ScannerCameraTimeOffsets[ lessKey ] = reject.Value;
      return reject.Value;
    }

    // Here the lower-offset entry wins: its offset and confidence are copied onto the
    // higher-offset key.
    if ( accept != null )
    {
      m_ProgressUpdater?.Invoke( $"Resetting scanner <-> camera time offset for video {moreKey:D3} from {moreKeyOffsetValue:F3} to {lessKeyOffsetValue:F3}." );
      m_ScannerCameraTimeOffsets[ moreKey ] = accept.Value;
      return accept.Value;
    }

    //If we get to here it must be both equal in absolute magnitude or are both near zero.
    orderedVideoOffsets.Average( x => x.Value.timeOffset );
    // E.g. offsets 1.0 and 1.4 with confidences 80 and 90 give (1.2, 85); the dictionary is left
    // as it was.
    return (orderedVideoOffsets.Average( x => x.Value.timeOffset ), orderedVideoOffsets.Average( x => x.Value.confidence ));
  }

  private void CheckSingleOffset( KeyValuePair<int, (double timeOffset, double confidence)> singleOffset,string offsetDescription )
  {
    // Only warns and never changes an offset; an offset of 10 s or less with confidence of at
    // least 85 gives no message.
    var offset = singleOffset.Value.timeOffset;
    var confidence = singleOffset.Value.confidence;
    // E.g. 12.3 s with 90% confidence gives the large-but-confident warning, and with 70% the
    // low-confidence one.
    if ( Math.Abs( offset ) > s_TimeOffsetThreshold )
    {
      if ( confidence < s_VideoConfidenceThreshold )
      {
        m_WarningReporter?.Invoke( $"The {offsetDescription} scanner <-> camera time offset value of {offset:F3}s is quite large with a relatively low confidence of {confidence:F1}% - image alignment may be poor." );
      }
      else
      {
        m_WarningReporter?.Invoke( $"The {offsetDescription} scanner <-> camera time offset value of {offset:F3}s is quite large but with a reasonable confidence level of {confidence:F1}% - image alignment may be poor." );
      }
    }
    else if ( confidence < s_VideoConfidenceThreshold )
    {
      m_WarningReporter?.Invoke( $"The {offsetDescription} scanner <-> camera time offset value of {offset:F3}s has a relatively low confidence of {confidence:F1}% - image alignment may be poor." );
    }
  }

  protected override bool CategoriseImagePathsAndTimes( out string errorMessage )
  {
    errorMessage = string.Empty;
    // A null or empty POI list leaves every image type unchanged and still succeeds.
    if ( m_TimesOfPOIs.IsNullOrEmpty() )
    {
      //No saved POI images were detected.
      return true;
    }

    _ = m_ImagePathsAndTimes[ 0 ];

    //Now check for the POI images.
    var videoTimesAndIndices = m_ImagePathsAndTimes.Select( ( x, i ) => new { Item = x, Index = i } ).Where( x => x.Item.ImageType == default( ConnectImagePoseFile.ImageType ) ).Select( x => ( x.Index, x.Item.Time ) ).ToList();
    var videoTimes = videoTimesAndIndices.Select( x => x.Time ).ToList();

    // Both indices are passed by ref and never reset, so each search starts from the state the
    // previous one left behind.
    var imageIndex = 0;
    var newImageIndex = 0;
    var changeIndices = new List<int>();
    for ( var i = 0; i < m_TimesOfPOIs.Count; i++ )
    {
      // The video times must be sorted, as the search method's name requires.
      if ( !CollectionSearches.FindClosestPointInSortedArray( videoTimes, m_TimesOfPOIs[ i ], ref newImageIndex, ref imageIndex ) )
      {
        errorMessage = $"Error trying to locate POI image with timestamp {m_TimesOfPOIs[ i ]}.";
        return false;
      }

      // The position in the filtered list is mapped back to m_ImagePathsAndTimes; e.g. candidates
      // at 0, 2 and 5 and a nearest position of 2 tag entry 5.
      changeIndices.Add( videoTimesAndIndices[ newImageIndex ].Index );
    }

    //Now, assuming m_TimesOfPOIs was correctly ordered, changeIndices will be too.
    changeIndices.ForEach( x => m_ImagePathsAndTimes[ x ].ImageType = ConnectImagePoseFile.ImageType.ArUco );

    return true;
  }
}
