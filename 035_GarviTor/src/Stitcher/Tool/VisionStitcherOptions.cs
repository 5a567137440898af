/*
 * Turns the stitcher tool's command-line arguments into three settings objects (stitching, image
 * pose file creation and distance filtering), plus verbosity and pose-file flags. ParseCommandLine
 * first fills every out value with defaults. It then registers each switch with its validators on
 * a McMaster CommandLineApplication, lets the filtering settings add their own switches, and
 * executes the parser. Only after a successful execute does it check the mode rules, copy values
 * into the settings and let the filtering settings read their own switches. Shared inputs such as
 * the trajectory file, scanner type and trajectory offset are written to both the pose and
 * filtering settings so the two stay in step.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using McMaster.Extensions.CommandLineUtils;

using GarviTor.Connect.Viewer;

using GarviTor.General.Logging;
using GarviTor.General.FileHandling;
using GarviTor.General.ConsoleApplications;
using GarviTor.General.Enumerations;

using GarviTor.Types;
using GarviTor.Zeb.FileHandling;
using GarviTor.Vision;

using GarviTor.Vision.Calibration;

using GarviTor.ImageProcessing.Stitching;
using GarviTor.ImageProcessing.ImageDistanceFilter;

using GarviTor.PoseFileProcessing;
using LanveTec.LensCal.CSWrapper;

using Stitcher.Common;

namespace Stitcher.Tool
{
  /// <summary>
  /// Holds only constant switch names and one static parsing method, so it keeps no state between
  /// calls.
  /// </summary>
  public static class VisionStitcherOptions
  {
    /// <summary>
    /// Each switch comes in a short and a long form. The two are joined with a pipe in the template
    /// string passed to Option, which is how McMaster registers both aliases.
    /// </summary>
    private const string s_VerbosityShortSwitch = "-vb";
    private const string s_VerbosityLongSwitch = "--verbose";
    private const string s_CameraCalibrationFileShortSwitch = "-c";
    private const string s_CameraCalibrationFileLongSwitch = "--cameraCalibrationFileIn";
    private const string s_VideoTimeFileShortSwitch = "-v";
    private const string s_VideoTimeFileLongSwitch = "--videoTimeFileIn";
    private const string s_ImagesInFolderShortSwitch = "-i";
    private const string s_ImagesInFolderLongSwitch = "--imagesInFolder";
    private const string s_StitchedImagesOutFolderShortSwitch = "-s";
    private const string s_StitchedImagesOutFolderLongSwitch = "--stitchedImagesOutFolder";
    private const string s_ImageTimeFileShortSwitch = "-t";
    private const string s_ImageTimeFileLongSwitch = "--imageTimeFileOut";
    private const string s_ProjectedForwardImagesOutFolderShortSwitch = "-f";
    private const string s_ProjectedForwardImagesOutFolderLongSwitch = "--forwardImageFolder ";
    private const string s_ProjectedRearwardImagesOutFolderShortSwitch = "-r";
    private const string s_ProjectedRearwardImagesOutFolderLongSwitch = "--rearwardImageFolder ";
    private const string s_CorrectionLensShortSwitch = "-l";
    private const string s_CorrectionLensLongSwitch = "--correctionLens";
    private const string s_ForwardLensExposureShortSwitch = "-a";
    private const string s_ForwardLensExposureLongSwitch = "--forwardExposure";
    private const string s_RearwardLensExposureShortSwitch = "-b";
    private const string s_RearwardLensExposureLongSwitch = "--rearwardExposure";
    private const string s_ImageSamplingShortSwitch = "-d";
    private const string s_ImageSamplingLongSwitch = "--imageSampling";
    private const string s_OutputImageExposureShortSwitch = "-e";
    private const string s_OutputImageExposureLongSwitch = "--outputImageExposure";
    private const string s_MaxParallelProcessesShortSwitch = "-p";
    private const string s_MaxParallelProcessesLongSwitch = "--parallel";
    private const string s_OutputImageWidthShortSwitch = "-x";
    private const string s_OutputImageWidthLongSwitch = "--outputImageWidth";
    private const string s_OutputImageHeightShortSwitch = "-y";
    private const string s_OutputImageHeightLongSwitch = "--outputImageHeight";

    /// <summary>
    /// These switches have only a long form, so their templates contain no pipe.
    /// </summary>
    private const string s_SystemCalibrationFileInSwitch = "--systemCalibrationFileIn";
    private const string s_ZebTrajectoryFileInSwitch = "--zebTrajIn";
    private const string s_DiagnosticsFileInSwitch = "--diagnosticsFileIn";
    private const string s_GSVisionFileOutSwitch = "--gsVisionFileOut";
    private const string s_OrbitFileOutSwitch = "--orbitFileOut";
    private const string s_TerraFileOutSwitch = "--terraFileOut";
    private const string s_DatasetNameSwitch = "--datasetName";
    private const string s_ScannerTypeSwitch = "--scannerType";
    private const string s_TrajectoryIndexOffsetSwitch = "--trajectoryOffset";
    private const string s_TrustedStorageShortSwitch = "-n";
    private const string s_TrustedStorageLongSwitch = "--trustedStorage";

    /// <summary>
    /// Matches any path ending in a dot followed by all-lower or all-upper csv. For example,
    /// "run.csv" and "RUN.CSV" pass, but "run.Csv" is rejected by the Orbit and TerraPhoto output
    /// validators.
    /// </summary>
    private const string s_CSVFileExtensionRegex = ".*\\.(csv|CSV)$";

    /// <summary>
    /// Returns true only when the parser ran its execute handler and the pose-file or
    /// image-time-file rule held. On false, errorMessage is set only for those rule failures;
    /// parser failures and exceptions leave it empty, and exceptions are also logged through
    /// logger.
    /// </summary>
    public static bool ParseCommandLine(
      string[] args, Logger logger, out ImageStitchingSettings imageStitchingSettings, 
        out ImagePoseFileCreatorSettings imagePoseFileCreatorSettings, 
        out ImageDistanceFilteringSettings imageFilteringSettings, out bool shouldCreateImagePoseFile,
        out bool verbose, out string errorMessage)
    {
      // Every out value is assigned here before any return, so all exit paths leave defined
      // values. These default objects also feed the "Default is" text in the help strings built
      // below.
      imageStitchingSettings = new ImageStitchingSettings();
      // Viston is the default for both scanner fields. Only ScannerType can later be replaced by
      // the scanner-type switch, so ScannerTypeForMetadata stays Viston.
      imagePoseFileCreatorSettings = new ImagePoseFileCreatorSettings()
      {
        ScannerType = ScannerType.Viston, 
        ScannerTypeForMetadata = PoseFileScannerType.Viston
      };
      imageFilteringSettings = new ImageDistanceFilteringSettings();
      shouldCreateImagePoseFile = false;
      verbose = false;
      errorMessage = string.Empty;

      CommandLineApplication commandLineApplication = new CommandLineApplication();
      // Adds the standard help switch. When it is used the execute handler is not run, and the
      // gotValues check below turns that into a false result.
      commandLineApplication.HelpOption();

      // The program name and version shown in help come from the running assembly.
      commandLineApplication.Name = Assembly.GetExecutingAssembly().GetName().Name;
      commandLineApplication.Description = $"Vision Stitcher Version: {ConsoleUtilites.FormatVersion(Assembly.GetExecutingAssembly().GetName().Version)}";

      // A camera calibration file may have either of two extensions, whereas the system
      // calibration file below accepts only the first of them.
      var validCameraCalibrationFileExtensions = new List<string>();
      validCameraCalibrationFileExtensions.Add(CameraCalibrationFile.CameraCalFileExtension);
      validCameraCalibrationFileExtensions.Add(LanveTecConstants.CalibrationFileExtension);
      var cameraCalFileRegex = FileTypeUtilities.RegexFromExtensions(validCameraCalibrationFileExtensions);
      
      var systemCalFileRegex = FileTypeUtilities.RegexFromExtensions(new List<string>() { CameraCalibrationFile.CameraCalFileExtension });

      // NoValue means the switch takes no argument; its presence alone later sets verbose.
      var verbosity = commandLineApplication.Option<bool>($"{s_VerbosityShortSwitch}|{s_VerbosityLongSwitch} <VerboseMessages>", "[Optional] Use this switch for more verbose message reporting.", CommandOptionType.NoValue);
            // The camera calibration, video time, images folder and stitched output folder
            // switches are required by the parser, with empty values not allowed. Input files must
            // match their extension pattern and already exist.
            var cameraCalibrationFile = commandLineApplication.Option($"{s_CameraCalibrationFileShortSwitch}|{s_CameraCalibrationFileLongSwitch} <CameraCalibrationFileIn>",
                                                                      $"The path of the camera calibration file.", CommandOptionType.SingleValue).IsRequired(false, "You must provide a camera calibration file path.").Accepts(x => x.RegularExpression(cameraCalFileRegex)).Accepts(x => x.ExistingFile());
            var videoTimeFile = commandLineApplication.Option($"{s_VideoTimeFileShortSwitch}|{s_VideoTimeFileLongSwitch} <VideoTimeFileIn>",
                                                              $"The path of the video time file (horizon_video.yaml).", CommandOptionType.SingleValue).IsRequired(false, "You must provide a video time file path.").Accepts(x => x.RegularExpression(FileTypeUtilities.RegexFromExtension(HorizonVideoYamlHandler.HorizonVideoFileExtension))).Accepts(x => x.ExistingFile());
            var imagesFolder = commandLineApplication.Option($"{s_ImagesInFolderShortSwitch}|{s_ImagesInFolderLongSwitch} <ImagesFolderIn>",
                                                             "The path of the folder containing the images to stitch.", CommandOptionType.SingleValue).IsRequired(false, "You must provide the path of the folder containing the images to stitch.").Accepts(x => x.ExistingDirectory());

            // Output locations are only checked for being legal paths, not for existing.
            var stitchedImagesFolder = commandLineApplication.Option($"{s_StitchedImagesOutFolderShortSwitch}|{s_StitchedImagesOutFolderLongSwitch} <StitchedImagesFolderOut>",
                                                                     "The path of the folder to write the stitched images to.", CommandOptionType.SingleValue).IsRequired(false, "You must provide the path of the folder to write the stitched images to.").Accepts(x => x.LegalFilePath());

            // Not required by the parser; whether this file must be given depends on the gs-vision
            // check after execute.
            var imageTimeFile = commandLineApplication.Option($"{s_ImageTimeFileShortSwitch}|{s_ImageTimeFileLongSwitch} <ImageTimeFileOut>",
                                                              $"The path of the image time file.", CommandOptionType.SingleValue).Accepts(x => x.RegularExpression(FileTypeUtilities.RegexFromExtension(ImagePathAndTime.PathAndTimeFileExtension))).Accepts(x => x.LegalFilePath());

            var projectedForwardImagesFolder = commandLineApplication.Option($"{s_ProjectedForwardImagesOutFolderShortSwitch}|{s_ProjectedForwardImagesOutFolderLongSwitch} <ForwardImageFolder>",
                                                                              $"[Optional] The path of the folder to write the projected forward lens images to. Default is to not create projected images.", CommandOptionType.SingleValue).Accepts(x => x.LegalFilePath());

            var projectedRearwardImagesFolder = commandLineApplication.Option($"{s_ProjectedRearwardImagesOutFolderShortSwitch}|{s_ProjectedRearwardImagesOutFolderLongSwitch} <RearwardImageFolder>",
                                                                               $"[Optional] The path of the folder to write the projected rearward lens images to. Default is to not create projected images.", CommandOptionType.SingleValue).Accepts(x => x.LegalFilePath());

            // Builds the label that marks help entries whose settings apply only to calibration
            // files of the first camera extension.
            var photoCorrectOnlyText = $"{CameraCalibrationFile.CameraCalFileExtension.ToUpper()} Cal File Only";
      // The regex limits the value to names of CorrectionType, so the Enum.Parse call after
      // execute is given one of those names.
      var correctionLens = commandLineApplication.Option($"{s_CorrectionLensShortSwitch}|{s_CorrectionLensLongSwitch} <CorrectionLens>",
                                                          $"[Optional][{photoCorrectOnlyText}] The lens to use for photometric correction ({EnumerationUtilities.NameOptionsText<StitchingParameters.CorrectionType>()}). Default is {imageStitchingSettings.StitchingParameters.CorrectionReferenceImage}.",
                                                          CommandOptionType.SingleValue).Accepts(x => x.RegularExpression(EnumerationUtilities.NameRegex<StitchingParameters.CorrectionType>()));

      // Exposure for both lenses and for the output image is limited to -10 through 10 EV. An
      // out-of-range value fails validation before any setting changes.
      var forwardLensExposure = commandLineApplication.Option<double>($"{s_ForwardLensExposureShortSwitch}|{s_ForwardLensExposureLongSwitch} <ForwardLensExposure>",
                                                                      $"[Optional][{photoCorrectOnlyText}] The exposure (in Ev) for the forward lens image. Default is 0.",
                                                                      CommandOptionType.SingleValue).Accepts(x => x.Range(-10.0, 10.0));

      var rearwardLensExposure = commandLineApplication.Option<double>($"{s_RearwardLensExposureShortSwitch}|{s_RearwardLensExposureLongSwitch} <RearwardLensExposure>",
                                                                      $"[Optional][{photoCorrectOnlyText}] The exposure (in Ev) for the rearward lens image. Default is 0.", 
                                                                      CommandOptionType.SingleValue).Accepts(x => x.Range(-10.0, 10.0));

      // A sampling of N keeps every Nth image. The range starts at 1, so zero or negative sampling
      // cannot reach the settings.
      var imageSampling = commandLineApplication.Option<int>($"{s_ImageSamplingShortSwitch}|{s_ImageSamplingLongSwitch} <ImageSampling>",
                                                              $"[Optional] Define N to stitch every Nth image. Default is 1 (to stitch every image).", 
                                                              CommandOptionType.SingleValue).Accepts(x => x.Range(1, 10000));

      var outputImageExposure = commandLineApplication.Option<double>($"{s_OutputImageExposureShortSwitch}|{s_OutputImageExposureLongSwitch} <OutputImageExposure>",
                                                              $"[Optional][{photoCorrectOnlyText}] The exposure (in EV) of the output image. Default is {imageStitchingSettings.StitchingParameters.Exposure}",
                                                              CommandOptionType.SingleValue).Accepts(x => x.Range(-10.0, 10.0));

      // Zero is allowed and, per the help text, asks for the host's thread count rather than a
      // fixed limit.
      var maxParallelProcesses = commandLineApplication.Option<int>($"{s_MaxParallelProcessesShortSwitch}|{s_MaxParallelProcessesLongSwitch} <MaxParallelProcesses>",
                                                              $"[Optional] The maximum number of images to process in parallel. The default value (0) is the number of threads the host machine is capable of supporting.", 
                                                              CommandOptionType.SingleValue).Accepts(x => x.Range(0, 100));

      // Width and height are each 1 to 100000 pixels and override the StitchingParameters defaults
      // only when given.
      var outputImageWidth = commandLineApplication.Option<int>($"{s_OutputImageWidthShortSwitch}|{s_OutputImageWidthLongSwitch} <OutputImageWidth>",
                                                              $"[Optional][{photoCorrectOnlyText}] The width (in pixels) of the output image. Default is {imageStitchingSettings.StitchingParameters.OutputWidth}",
                                                              CommandOptionType.SingleValue).Accepts(x => x.Range(1, 100000));

      var outputImageHeight = commandLineApplication.Option<int>($"{s_OutputImageHeightShortSwitch}|{s_OutputImageHeightLongSwitch} <OutputImageHeight>",
                                                        $"[Optional][{photoCorrectOnlyText}] The height (in pixels) of the output image. Default is {imageStitchingSettings.StitchingParameters.OutputHeight}",
                                                      CommandOptionType.SingleValue).Accepts(x => x.Range(1, 100000));

      // The pose-file inputs are optional to the parser. Their joint requirement is enforced by
      // hand after execute, and only when a gs-vision output is requested.
      var systemCalibrationFile = commandLineApplication.Option($"{s_SystemCalibrationFileInSwitch} <SystemCalibrationFileIn>",
                                                                $"[Optional][Required for Image Pose File] The path of the system calibration file.", CommandOptionType.SingleValue).Accepts(x => x.RegularExpression(systemCalFileRegex)).Accepts(x => x.ExistingFile());
      
      var zebTrajFile = commandLineApplication.Option($"{s_ZebTrajectoryFileInSwitch} <ZEBTrajFileIn>",
                                                      $"[Optional][Required for Image Pose File] The path of the ZEB trajectory file. (.{FileTypeUtilities.GsTrajFileExtension} or  .{FileTypeUtilities.TextFileExtension})",
                                                      CommandOptionType.SingleValue).Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex)).Accepts(x => x.ExistingFile());
      
      var diagnosticsFile = commandLineApplication.Option($"{s_DiagnosticsFileInSwitch} <DiagnosticsFileIn>",
                                                    $"[Optional][Required for Image Pose File] The path of the diagnostics file (potentially) containing user events.",
                                                    CommandOptionType.SingleValue).Accepts(x => x.RegularExpression(ConsoleUtilites.TextFileExtensionRegex)).Accepts(x => x.ExistingFile());

      var gsVisionFile = commandLineApplication.Option($"{s_GSVisionFileOutSwitch} <GSVisionFileOut>",
                                                                $"[Optional][Required for Image Pose File] The path of the output .gs-vision file.", 
                                                                CommandOptionType.SingleValue).Accepts(x => x.RegularExpression(ConsoleUtilites.GSVisionFileExtensionRegex)).Accepts(x => x.LegalFilePath());
      // Orbit and TerraPhoto outputs use this class's own csv pattern. When a switch is absent,
      // its Value is null.
      var orbitFile = commandLineApplication.Option($"{s_OrbitFileOutSwitch} <OrbitFileOut>",
                                                                $"[Optional] The path of the Orbit output file. Default is for no Orbit output file. (.{FileTypeUtilities.CSVFileExtension})",
                                                                CommandOptionType.SingleValue).Accepts(x => x.RegularExpression(s_CSVFileExtensionRegex)).Accepts(x => x.LegalFilePath());

      var terraFile = commandLineApplication.Option($"{s_TerraFileOutSwitch} <TerraFileOut>",
                                                                $"[Optional] The path of the TerraPhoto output file. Default is for no TerraPhoto output file. (.{FileTypeUtilities.CSVFileExtension})", 
                                                                CommandOptionType.SingleValue).Accepts(x => x.RegularExpression(s_CSVFileExtensionRegex)).Accepts(x => x.LegalFilePath());

      var datasetName = commandLineApplication.Option($"{s_DatasetNameSwitch} <DatasetName>",
                                                                $"[Optional] An identifying name for the data set.",
                                                                CommandOptionType.SingleValue);

            // The default shown in help is the Viston value assigned above. When given, the parsed
            // value also replaces the filtering settings' scanner type.
            var scannerType = commandLineApplication.Option($"{s_ScannerTypeSwitch} <ScannerType>",
                                                                $"[Optional] The scanner type ({EnumerationUtilities.NameOptionsText<ScannerType>(ScannerTypeUtilities.GetBaseOptions())}). Default {imagePoseFileCreatorSettings.ScannerType}.",
                                                                CommandOptionType.SingleValue).Accepts(x => x.RegularExpression(EnumerationUtilities.NameRegex<ScannerType>()));

      // Offset in trajectory samples, allowed from -10000 to 10000. When given, it is copied to
      // both the pose and filtering settings.
      var trajectoryIndexOffset = commandLineApplication.Option<int>($"{s_TrajectoryIndexOffsetSwitch} <TrajectoryIndexOffset>",
                                                     $"[Optional] The number of samples to offset the trajectory index by. Default {imagePoseFileCreatorSettings.TrajectoryIndexOffset}.",
                                                     CommandOptionType.SingleValue).Accepts(x => x.Range(-10000, 10000));

      // The filtering settings register their own switches on the same parser here. This must
      // happen before Execute, and their values are read back by ParseCommandLineOptions only
      // after it.
      imageFilteringSettings.ConfigureCommandLineOptions(commandLineApplication);

      // Must name an existing directory when given.
      commandLineApplication.Option(
                                   $"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>",
                                   $"The location of the licensing trusted storage.", 
                                   CommandOptionType.SingleValue).Accepts(x => x.ExistingDirectory());

      // Set only by the execute handler, which McMaster runs after parsing and validation succeed.
      bool gotValues = false;
      // The handler returns 0 so that Execute reports success; the real work happens after Execute
      // returns.
      commandLineApplication.OnExecute(() => { gotValues = true; return 0; });
      try
      {
        // A nonzero result means validation failed. An unset flag means parsing stopped early, as
        // with the help switch. In neither case are the settings filled.
        if (commandLineApplication.Execute(args) != 0 || !gotValues)
        {
          return false;
        }
        // A gs-vision output selects image pose file mode, which needs system calibration,
        // trajectory and diagnostics inputs. Without it, an image time file output is mandatory
        // instead.
        if(gsVisionFile.HasValue())
        {
          // We need pose file specific parameters
          shouldCreateImagePoseFile = true;
          // The checks run in this order, so only the first missing input is reported.
          // shouldCreateImagePoseFile is already true on these failures.
          if (!systemCalibrationFile.HasValue())
          {
            errorMessage = "Image pose file creation was selected, but no system calibration file was provided.";
            return false;
          }
          if (!zebTrajFile.HasValue())
          {
            errorMessage = "Image pose file creation was selected, but no trajectory file was provided.";
            return false;
          }
          if(!diagnosticsFile.HasValue())
          {
            errorMessage = "Image pose file creation was selected, but no diagnostics file was provided.";
            return false;
          }
        }
        else if (!imageTimeFile.HasValue())
        {
          // We need an image time file for input
          errorMessage = "You must either provide a image time file path if no image pose file is required, or the appropriate flag and parameters if an image pose file is required.";
          return false;
        }

        // Value returns null when a switch was not given, so optional paths copied below arrive as
        // null rather than as empty strings.
        imageStitchingSettings.CameraCalibrationFileIn = cameraCalibrationFile.Value();

        // Some settings are common between stitch and pose file creation.
        imagePoseFileCreatorSettings.TrajectoryFileIn = zebTrajFile.Value();
        // Filtering uses the same trajectory file as pose creation, including null when none was
        // given.
        imageFilteringSettings.TrajectoryFileIn = imagePoseFileCreatorSettings.TrajectoryFileIn;

        if (scannerType.HasValue())
        {
          // Any parse failure throws an exception, which the catch below logs before returning
          // false.
          imagePoseFileCreatorSettings.ScannerType = (ScannerType)Enum.Parse(typeof(ScannerType), scannerType.Value());
          imageFilteringSettings.ScannerType = imagePoseFileCreatorSettings.ScannerType;
        }

        // The HasValue guards keep the defaults in place when a switch is absent. ParsedValue
        // holds the value already converted to int.
        if (trajectoryIndexOffset.HasValue())
        {
          imagePoseFileCreatorSettings.TrajectoryIndexOffset = trajectoryIndexOffset.ParsedValue;
          imageFilteringSettings.TrajectoryIndexOffset = imagePoseFileCreatorSettings.TrajectoryIndexOffset;
        }

        // Glue up the settings
        imageStitchingSettings.CameraCalibrationFileIn = cameraCalibrationFile.Value();
        imageStitchingSettings.VideoTimeFileIn = videoTimeFile.Value();
        imageStitchingSettings.ImagesFolderIn = imagesFolder.Value();

        // In this copy step, only the filtering settings receive the diagnostics file.
        imageFilteringSettings.DiagnosticsFileIn = diagnosticsFile.Value();

        imageStitchingSettings.StitchedImagesFolderOut = stitchedImagesFolder.Value();
        // May be null in pose file mode, since only the path without gs-vision output demands it.
        imageStitchingSettings.ImageTimeFileOut = imageTimeFile.Value();

        // Each optional stitching override below is applied only when its switch is present.
        // Otherwise the value set by new ImageStitchingSettings stays.
        if (correctionLens.HasValue())
        {
          imageStitchingSettings.StitchingParameters.CorrectionReferenceImage = (StitchingParameters.CorrectionType)Enum.Parse(typeof(StitchingParameters.CorrectionType), correctionLens.Value());
        }
        if(forwardLensExposure.HasValue())
        {
          imageStitchingSettings.ForwardLensExposure = forwardLensExposure.ParsedValue;
        }
        if (rearwardLensExposure.HasValue())
        {
          imageStitchingSettings.RearwardLensExposure = rearwardLensExposure.ParsedValue;
        }
        if (imageSampling.HasValue())
        {
          imageStitchingSettings.ImageSampling = imageSampling.ParsedValue;
        }
        if (outputImageExposure.HasValue())
        {
          imageStitchingSettings.StitchingParameters.Exposure = outputImageExposure.ParsedValue;
        }
        if (outputImageWidth.HasValue())
        {
          imageStitchingSettings.StitchingParameters.OutputWidth = outputImageWidth.ParsedValue;
        }
        if (outputImageHeight.HasValue())
        {
          imageStitchingSettings.StitchingParameters.OutputHeight = outputImageHeight.ParsedValue;
        }
        if (maxParallelProcesses.HasValue())
        {
          imageStitchingSettings.MaxParallelProcesses = maxParallelProcesses.ParsedValue;
        }

        // Reads the filtering switches registered earlier, which relies on Execute having already
        // parsed args.
        imageFilteringSettings.ParseCommandLineOptions();

        // The pose creator's calibration input is the system calibration file, not the camera
        // calibration file given to stitching.
        imagePoseFileCreatorSettings.CameraCalibrationFileIn = systemCalibrationFile.Value();
        imagePoseFileCreatorSettings.GSVisionFileOut = gsVisionFile.Value();
        // Null values here mean no Orbit or TerraPhoto file was requested.
        imagePoseFileCreatorSettings.OrbitFileOut = orbitFile.Value();
        imagePoseFileCreatorSettings.TerraFileOut = terraFile.Value();
        imagePoseFileCreatorSettings.DatasetName = datasetName.Value();

        // Set last, so any earlier false return leaves verbose false even if the switch was given.
        verbose = verbosity.HasValue();

        return true;
      }
      catch (Exception ex)
      {
        // Catches exceptions thrown during parsing, validation or Enum.Parse. errorMessage stays
        // empty on this path.
        logger.Error($"Command Line argument error: {ex.Message}");
        return false;
      }
    }
  }
}
