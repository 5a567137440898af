using System;
using System.IO;
using GarviTor.General.ConsoleApplications;
using GarviTor.General.Logging;
using GarviTor.Maths.Statistics;
using GarviTor.Tools.Flash.Common;
using McMaster.Extensions.CommandLineUtils;

namespace GarviTor.Tools.Flash.Tool
{
    /// <summary>
    /// Holds the switches shared by the tool's commands. AddRequiredOptions and AddOptionalOptions
    /// must both be called on the parser before ParseCommandLine, because parsing reads every
    /// option field. A field left unset would throw, and that exception is reported as a command
    /// line error.
    /// </summary>
    public class CommonCommandLineOptions
    {
        /// <summary>
        /// The short switch used to set output point cloud
        /// </summary>
        private const string s_PointCloudOutShortSwitch = "-o";

        /// <summary>
        /// The long switch used to set output point cloud
        /// </summary>
        private const string s_PointCloudOutLongSwitch = "--pointCloudOut";

        /// <summary>
        /// The short switch used to set resolution
        /// </summary>
        private const string s_ResolutionShortSwitch = "-r";

        /// <summary>
        /// The long switch used to set resolution
        /// </summary>
        private const string s_ResolutionLongSwitch = "--resolution";

        /// <summary>
        /// The short switch used to set edge threshold on interpolation
        /// </summary>
        private const string s_EdgeThresholdOnInterpolationShortSwitch = "-t";

        /// <summary>
        /// The long switch used to set edge threshold on interpolation
        /// </summary>
        private const string s_EdgeThresholdOnInterpolationLongSwitch = "--interpolationEdgeThreshold";

        /// <summary>
        /// The short switch used to set edge threshold on resampling
        /// </summary>
        private const string s_EdgeThresholdOnResamplingShortSwitch = "-m";

        /// <summary>
        /// The long switch used to set edge threshold on resampling
        /// </summary>
        private const string s_EdgeThresholdOnResamplingLongSwitch = "--resamplingEdgeThreshold";

        /// <summary>
        /// The short switch used to set the resampling window size
        /// </summary>
        private const string s_ResamplingWindowSizeShortSwitch = "-w";

        /// <summary>
        /// The long switch used to set the resampling window size
        /// </summary>
        private const string s_ResamplingWindowSizeLongSwitch = "--resamplingWindowSize";

        /// <summary>
        /// The long switch used to set disable gap filling
        /// </summary>
        private const string s_DisableGapFillingLongSwitch = "--disableInterpolation";

        /// <summary>
        /// The short switch used to disable planar interpolation
        /// </summary>
        private const string s_DisableBestFitPlanarForInterpolationShortSwitch = "-k";

        /// <summary>
        /// The long switch used to disable planar interpolation
        /// </summary>
        private const string s_DisableBestFitPlanarForInterpolationLongSwitch = "--disablePlanarInterpolation";

        /// <summary>
        /// The short switch used to set the Planar Rms tolerance
        /// </summary>
        private const string s_PlanarRMSToleranceForInterpolationShortSwitch = "-l";

        /// <summary>
        /// The long switch used to set the Planar Rms tolerance
        /// </summary>
        private const string s_PlanarRMSToleranceForInterpolationLongSwitch = "--planarInterpolationTolerance";

        /// <summary>
        /// The short switch used to set output point clouds of debug data
        /// </summary>
        private const string s_OutputPointCloudsShortSwitch = "-dp";

        /// <summary>
        /// The long switch used to set output point clouds of debug data
        /// </summary>
        private const string s_OutputPointCloudsLongSwitch = "--outputDebugPointClouds";

        /// <summary>
        /// The short switch used to set output rasters of debug data
        /// </summary>
        private const string s_OutputRastersShortSwitch = "-dr";

        /// <summary>
        /// The long switch used to set output rasters of debug data
        /// </summary>
        private const string s_OutputRastersLongSwitch = "--outputDebugRasters";

        /// <summary>
        /// The short switch used to set use Edge Filtering
        /// </summary>
        private const string s_UseEdgeFilteringShortSwitch = "-c";

        /// <summary>
        /// The long switch used to use edge filtering
        /// </summary>
        private const string s_UseEdgeFilteringLongSwitch = "--useEdgeFiltering";

        /// <summary>
        /// The short switch used to set max interpolation window size
        /// </summary>
        private const string s_MaxInterpolationWindowSizeShortSwitch = "-iw";

        /// <summary>
        /// The long switch used to set use max interpolation window size
        /// </summary>
        private const string s_MaxInterpolationWindowSizeLongSwitch = "--maxInterpolationWindowSize";

        /// <summary>
        /// The short switch used to set the point distance minimum
        /// </summary>
        private const string s_PointDistanceMinimumShortSwitch = "-pdmin";

        /// <summary>
        /// The long switch used to set the point distance minimum
        /// </summary>
        private const string s_PointDistanceMinimumLongSwitch = "--pointDistanceMinimum";

        /// <summary>
        /// The short switch used to set the point distance maximum
        /// </summary>
        private const string s_PointDistanceMaximumShortSwitch = "-pdmax";

        /// <summary>
        /// The long switch used to set the point distance maximum
        /// </summary>
        private const string s_PointDistanceMaximumLongSwitch = "--pointDistanceMaximum";

        /// <summary>
        /// The long switch used to disable writing of laz files
        /// </summary>
        private const string s_NoLazWritesLongSwitch = "--noLazWrites";

        /// <summary>
        /// The short switch use to specify sensor vendor
        /// </summary>
        private const string s_SensorVendorShortSwitch = "-sv";

        /// <summary>
        /// The long switch use to specify sensor vendor
        /// </summary>
        private const string s_SensorVendorLongSwitch = "--sensorVendor";

        /// <summary>
        /// The short switch use to specify sensor model
        /// </summary>
        private const string s_SensorModelShortSwitch = "-sm";

        /// <summary>
        /// The long switch use to specify sensor model
        /// </summary>
        private const string s_SensorModelLongSwitch = "--sensorModel";

        /// <summary>
        /// The short switch use to specify sensor serial number
        /// </summary>
        private const string s_SensorSerialNumberShortSwitch = "-ssn";

        /// <summary>
        /// The long switch use to specify sensor serial number
        /// </summary>
        private const string s_SensorSerialNumberLongSwitch = "--sensorSerialNumber";

        /// <summary>
        /// The short switch use to specify writing of structured e57 file
        /// </summary>
        private const string s_WriteStructuredE57ShortSwitch = "-e57";

        /// <summary>
        /// The long switch use to specify writing of structured e57 file
        /// </summary>
        private const string s_WriteStructuredE57LongSwitch = "--writeStructuredE57";

        /// <summary>
        /// The short switch used t specify additional point cloud to be included in the e57
        /// </summary>
        private const string s_E57AdditionalPointCloudFileInShortSwitch = "-pe";

        /// <summary>
        /// The long switch used t specify additional point cloud to be included in the e57
        /// </summary>
        private const string s_E57AdditionalPointCloudFileInLongSwitch = "--e57AdditionalPointCloudIn";

        /// <summary>
        /// The short switch used to specify should attach images to additional point cloud
        /// </summary>
        private const string s_E57AttachImagesToAdditionalCloudShortSwitch = "-ie";

        /// <summary>
        /// The long switch used to specify should attach images to additional point cloud
        /// </summary>
        private const string s_E57AttachImagesToAdditionalCloudLongSwitch = "--e57AttachImagesToAdditionalPointCloud";

        /// <summary>
        /// The long switch to output one e57 per flash point cloud
        /// </summary>
        private const string s_SplitE57LongSwitch = "--splitE57";

        /// <summary>
        /// The option containing the point cloud file output path
        /// </summary>
        private CommandOption m_PointCloudFileOutPathOption;

        /// <summary>
        /// The option containing the resolution value
        /// </summary>
        private CommandOption<int> m_ResolutionOption;

        /// <summary>
        /// The option containing the resampling edge threshold
        /// </summary>
        private CommandOption<double> m_ResamplingEdgeThresholdOption;

        /// <summary>
        /// The option containing the disable gap filling flag
        /// </summary>
        private CommandOption<bool> m_DisableGapFillingOption;

        /// <summary>
        /// The option containing the disable planar interpolation flag
        /// </summary>
        private CommandOption<bool> m_DisablePlanarInterpolationOption;

        /// <summary>
        /// The option containing the planar interpolation Rms tolerance
        /// </summary>
        private CommandOption<double> m_PlanarForInterpolationRMSThresholdOption;

        /// <summary>
        /// The option containing the max interpolation window size
        /// </summary>
        private CommandOption<int> m_MaxInterpolationWindowSizeOption;

        /// <summary>
        /// The option containing the interpolation edge threshold value
        /// </summary>
        private CommandOption<double> m_InterpolationEdgeThresholdOption;

        /// <summary>
        /// The option containing the resampling window size
        /// </summary>
        private CommandOption<int> m_ResamplingWindowSizeOption;

        /// <summary>
        /// The option containing the the flag for output point clouds containing debug data
        /// </summary>
        private CommandOption<bool> m_OutputDebugPointCloudsOption;

        /// <summary>
        /// The option containing the the flag for output rasters containing debug data
        /// </summary>
        private CommandOption<bool> m_OutputDebugRastersOption;

        /// <summary>
        /// The option containing the the UseEdgeFiltering flag
        /// </summary>
        private CommandOption<bool> m_UseEdgeFilteringOption;

        /// <summary>
        /// The option containing the the WriteStructuredE57 flag
        /// </summary>
        private CommandOption<bool> m_WriteStructuredE57Option;

        /// <summary>
        /// The option containing the the SensorVendor value
        /// </summary>
        private CommandOption<string> m_SensorVendorOption;

        /// <summary>
        /// The option containing the the SensorModel value
        /// </summary>
        private CommandOption<string> m_SensorModelOption;

        /// <summary>
        /// The option containing the the SensorSerialNumber value
        /// </summary>
        private CommandOption<string> m_SensorSerialNumberOption;

        /// <summary>
        /// The option containing the point distance minimum
        /// </summary>
        private CommandOption<double> m_PointDistanceMinimumOption;

        /// <summary>
        /// The option containing the point distance maximum
        /// </summary>
        private CommandOption<double> m_PointDistanceMaximumOption;

        /// <summary>
        /// The option containing the E57AdditionalPointCloudFileIn filepath
        /// </summary>
        private CommandOption<string> m_E57AdditionalPointCloudFileInOption;

        /// <summary>
        /// The option containing the E57AttachImagesToAdditionalPointCloud flag
        /// </summary>
        private CommandOption<bool> m_E57AttachImagesToAdditionalCloudOption;

        /// <summary>
        /// The option containing the split e57 flag
        /// </summary>
        private CommandOption<bool> m_SplitE57Option;

        /// <summary>
        /// The option containing the no laz writes flag
        /// </summary>
        private CommandOption<bool> m_NoLazWritesOption;

        /// <summary>
        /// Adds required command line options
        /// </summary>
        /// <param name="commandLineParser">The command line parser to use</param>
        public void AddRequiredOptions(CommandLineApplication commandLineParser) {
            // The value is given as required through IsRequired, with the message shown when it is
            // missing. It must match the .las/.laz extension pattern and be a legal file path. The
            // extension check and the path check are separate validators, so each failure gives
            // its own message.
            m_PointCloudFileOutPathOption = commandLineParser.Option($"{s_PointCloudOutShortSwitch}|{s_PointCloudOutLongSwitch} <PointCloudFileOut>",
                          "The path of the point cloud output file.",
                          CommandOptionType.SingleValue).IsRequired(false, "You must provide a path with filename for the FLASH output point cloud file.")
                                                       .Accepts(x => x.RegularExpression(ConsoleUtilites.LasLazFileExtensionRegex, "Invalid file extension, must be .las or .laz."))
                                                       .Accepts(x => x.LegalFilePath());
        }

        /// <summary>
        /// Add option command line options
        /// </summary>
        /// <param name="commandLineParser">The command line parser to use</param>
        /// <param name="settings">The flash settings used to obtain default values</param>
        public void AddOptionalOptions(CommandLineApplication commandLineParser, FlashProcessorSettings settings) {
            // The divisor appears in both the help text and the validator, so changing it here
            // keeps the two in step. For example, 8192 is accepted and 8190 is rejected.
            int resolutionDivisor = 4;
            m_ResolutionOption = commandLineParser.Option<int>($"{s_ResolutionShortSwitch}|{s_ResolutionLongSwitch} <Resolution>",
                                           $"[Optional <Flash>]: The width resolution of an equirectangular image. Must be divisible by {resolutionDivisor}. Default: {settings.WidthResolution}",
                                           CommandOptionType.SingleValue)
                                      .Accepts(x => x.Range(1, int.MaxValue, "The resolution must be above 0"))
                                      .Accepts(x => x.Satisfies<IsDivisibleByAttribute>($"The resolution must be divisible by {resolutionDivisor}", resolutionDivisor));

            // resampling edge threshold
            m_ResamplingEdgeThresholdOption = commandLineParser.Option<double>($"{s_EdgeThresholdOnResamplingShortSwitch}|{s_EdgeThresholdOnResamplingLongSwitch} <Threshold>",
                                                                               $"[Optional <Flash>]: The depth range between points which indicates an edge (m). Default: {settings.ResamplingEdgeThreshold}",
                                                                               CommandOptionType.SingleValue)
                                                       .Accepts(x => x.Range(0, double.MaxValue, "The edge threshold cannot be negative"));

            // resampling window size
            int windowWidth = (settings.ResamplingWindowSize * 2) + 1;
            // The size is a half-width, and the pixel window is twice the size plus one. For
            // example, 1 gives a 3x3 window and 3 gives 7x7. Zero is rejected, so the window is
            // never a single pixel.
            m_ResamplingWindowSizeOption = commandLineParser.Option<int>($"{s_ResamplingWindowSizeShortSwitch}|{s_ResamplingWindowSizeLongSwitch} <ResamplingWindowSize>",
                                                                         $"[Optional <Flash>]: The depth of the window size to use in resampling. A depth of 1 represents a 3x3 pixel window, a depth of 2 represents a 5x5 pixel window. Default: {settings.ResamplingWindowSize} a {windowWidth}x{windowWidth} pixel window",
                                                                         CommandOptionType.SingleValue)
                                                    .Accepts(x => x.Range(1, int.MaxValue, "The window size must be above 0"));

            // interpolation edge threshold
            m_InterpolationEdgeThresholdOption = commandLineParser.Option<double>($"{s_EdgeThresholdOnInterpolationShortSwitch}|{s_EdgeThresholdOnInterpolationLongSwitch} <Threshold>",
                                                                                  $"[Optional <Flash>]: The depth range between cells surrounding the cell to be interpolated which indicates an edge (m). Default: {settings.InterpolationEdgeThreshold}",
                                                                                  CommandOptionType.SingleValue)
                                                          .Accepts(x => x.Range(0, double.MaxValue, "The range threshold cannot be negative"));

            // This switch has only a long form and takes no value. The flag being present is the
            // whole signal.
            m_DisableGapFillingOption = commandLineParser.Option<bool>(s_DisableGapFillingLongSwitch,
                                                                       "[Optional <Flash>]: Disable gap filling.",
                                                                       CommandOptionType.NoValue);

            m_DisablePlanarInterpolationOption = commandLineParser.Option<bool>($"{s_DisableBestFitPlanarForInterpolationShortSwitch}|{s_DisableBestFitPlanarForInterpolationLongSwitch}",
                                                                                "[Optional <Flash>]: Disable the planar interpolation method for gap filling and use an averaging method instead.",
                                                                                CommandOptionType.NoValue);

            // The lower bound is double.Epsilon rather than 0, so exactly zero is refused while
            // any positive tolerance passes.
            m_PlanarForInterpolationRMSThresholdOption = commandLineParser.Option<double>($"{s_PlanarRMSToleranceForInterpolationShortSwitch}|{s_PlanarRMSToleranceForInterpolationLongSwitch} <RMSTolerance>",
                                                                                          $"[Optional <Flash>]: The threshold below which RMS value of point distances from the best fit plane must fall for the planar interpolation method to be used in the final interpolation (m). Default: {settings.PlanarRMSToleranceForInterpolation}.",
                                                                                          CommandOptionType.SingleValue)
                                                                  .Accepts(x => x.Range(double.Epsilon, double.MaxValue, "The RMS threshold must be greater than 0"));

            // The upper bound of 5 limits the window to 11x11 pixels. Its help text describes
            // depth in the same half-width terms as the resampling window.
            m_MaxInterpolationWindowSizeOption = commandLineParser.Option<int>($"{s_MaxInterpolationWindowSizeShortSwitch}|{s_MaxInterpolationWindowSizeLongSwitch} <MaxInterpolationWindowSize>",
                                                                               $"[Optional <Flash>]: The max depth of the window size to attempt to use in interpolation. A depth of 2 represents a 5x5 pixel window. Default: {settings.MaxInterpolationWindowSize}",
                                                                               CommandOptionType.SingleValue)
                                                                  .Accepts(x => x.Range(1, 5, "The max interpolation window size must be non-negative and integral, and also relatively small, to achieve reasonable processing time."));

            // Edge filtering is off unless this flag is given, unlike gap filling and planar
            // interpolation, which are on by default.
            m_UseEdgeFilteringOption = commandLineParser.Option<bool>($"{s_UseEdgeFilteringShortSwitch}|{s_UseEdgeFilteringLongSwitch}",
                                                                      "[Optional <Flash>]: Turn edge filtering on.",
                                                                      CommandOptionType.NoValue);

            // The minimum and maximum are only checked one at a time here. Their order is checked
            // later, in ValidateCommonValues.
            m_PointDistanceMinimumOption = commandLineParser.Option<double>($"{s_PointDistanceMinimumShortSwitch}|{s_PointDistanceMinimumLongSwitch}",
                                                                            $"[Optional <Flash>]: Minimum distance of point from scanner required to include it in final point cloud. Default: {settings.DefaultPointDistanceExtents.Minimum}",
                                                                            CommandOptionType.SingleValue)
                                                    .Accepts(x => x.Range(0, double.MaxValue, "The point distance minimum must be non-negative."));

            m_PointDistanceMaximumOption = commandLineParser.Option<double>($"{s_PointDistanceMaximumShortSwitch}|{s_PointDistanceMaximumLongSwitch}",
                                                                            $"[Optional <Flash>]: Maximum distance of point from scanner allowed to include it in final point cloud. Default: {settings.DefaultPointDistanceExtents.Maximum}",
                                                                            CommandOptionType.SingleValue)
                                                    .Accepts(x => x.Range(0, double.MaxValue, "The point distance maximum must be non-negative."));

            // debug options follow:
            m_OutputDebugPointCloudsOption = commandLineParser.Option<bool>($"{s_OutputPointCloudsShortSwitch}|{s_OutputPointCloudsLongSwitch}",
                                                                            "[Optional <Debug>]: Output debug point clouds.",
                                                                            CommandOptionType.NoValue);

            // Debug raster and point cloud flags are independent, and each is set only by its own
            // switch.
            m_OutputDebugRastersOption = commandLineParser.Option<bool>($"{s_OutputRastersShortSwitch}|{s_OutputRastersLongSwitch}",
                                                                        "[Optional <Debug>]: Output debug rasters.",
                                                                        CommandOptionType.NoValue);

            // This switch has only a long form. It is checked against the E57 flag in
            // ValidateCommonValues.
            m_NoLazWritesOption = commandLineParser.Option<bool>($"{s_NoLazWritesLongSwitch}",
                                                                 "[Optional <E57>]: No laz file writes for static/Flashed scans.",
                                                                 CommandOptionType.NoValue);

            m_WriteStructuredE57Option = commandLineParser.Option<bool>($"{s_WriteStructuredE57ShortSwitch}|{s_WriteStructuredE57LongSwitch}",
                                                                        "[Optional <E57>]: Write a structured e57 file containing all flashed scans and images used for colourisation.",
                                                                        CommandOptionType.NoValue);

            // The vendor, model and serial number are free text with no validators. A value is
            // copied only when given, so settings defaults stay otherwise.
            m_SensorVendorOption = commandLineParser.Option<string>($"{s_SensorVendorShortSwitch}|{s_SensorVendorLongSwitch}",
                                                                    "[Optional <E57>]: Sensor vendor to include in e57 file metadata.",
                                                                    CommandOptionType.SingleValue);

            m_SensorModelOption = commandLineParser.Option<string>($"{s_SensorModelShortSwitch}|{s_SensorModelLongSwitch}",
                                                                   "[Optional <E57>]: Sensor model to include in e57 file metadata.",
                                                                   CommandOptionType.SingleValue);

            m_SensorSerialNumberOption = commandLineParser.Option<string>($"{s_SensorSerialNumberShortSwitch}|{s_SensorSerialNumberLongSwitch}",
                                                                          "[Optional <E57>]: Sensor serial number to include in e57 file metadata.",
                                                                          CommandOptionType.SingleValue);

            // ExistingFileOrEmpty lets an empty value through, so the extension pattern is what
            // rejects values that are not .las or .laz.
            m_E57AdditionalPointCloudFileInOption = commandLineParser.Option<string>($"{s_E57AdditionalPointCloudFileInShortSwitch}|{s_E57AdditionalPointCloudFileInLongSwitch} <PointCloudFileIn>",
                                                                                     "[Optional <E57>]: A single additional .laz/.las file containing a pointcloud to be be included in the output .e57 file.",
                                                                                     CommandOptionType.SingleValue)
                                                                .Accepts(x => x.RegularExpression(ConsoleUtilites.LasLazFileExtensionRegex, "Invalid file extension, must be .las or .laz."))
                                                                .Accepts(x => x.Satisfies<ExistingFileOrEmptyAttribute>("The point cloud input file does not exist"));

            // Attaching images is only a flag here. It is stored whether or not an additional
            // cloud path is supplied.
            m_E57AttachImagesToAdditionalCloudOption = commandLineParser.Option<bool>($"{s_E57AttachImagesToAdditionalCloudShortSwitch}|{s_E57AttachImagesToAdditionalCloudLongSwitch}",
                                                                                      "[Optional <E57>]: Attach images from the gs-vision file to the additional pointcloud in the output .e57 file.",
                                                                                      CommandOptionType.NoValue);

            // This switch has only a long form and is only copied into the settings here.
            m_SplitE57Option = commandLineParser.Option<bool>($"{s_SplitE57LongSwitch}",
                                                              "[Optional <E57>]: Output one e57 per Flash point cloud.",
                                                              CommandOptionType.NoValue);

        }

        /// <summary>
        /// Parses the command line and assigns values as appropriate
        /// </summary>
        /// <param name="settings">The optional settings to modify</param>
        /// <param name="logger">The logger to use</param>
        /// <param name="errorMessage">The error message to output</param>
        /// <returns>True if successful and validated</returns>
        public bool ParseCommandLine(ref FlashProcessorSettings settings, Logger logger, out string errorMessage) {

            // Settings are changed in place as the options are read. Options holding values are
            // copied only when given, so defaults from the caller survive. Flags are always
            // assigned, so an absent flag sets its setting back to the flag's off state.
            try {
                settings.PointCloudFileOutPath = m_PointCloudFileOutPathOption.Value();
                // The debug cloud path is derived from the output path by placing the same file
                // name in a Debug-Clouds folder beside it. For example, C:\out\scan.laz gives
                // C:\out\Debug-Clouds\scan.laz. The separator is written as a literal backslash,
                // not Path.Combine, so the result has Windows form on every platform.
                // GetDirectoryName returns an empty string for a bare file name, which makes the
                // path start with a backslash.
                settings.DebugPointCloudFileOutPath = $"{Path.GetDirectoryName(settings.PointCloudFileOutPath)}\\Debug-Clouds\\{Path.GetFileName(settings.PointCloudFileOutPath)}";

                // The parsed value was already checked by the range and divisibility validators
                // during parsing.
                if (m_ResolutionOption.HasValue()) {
                    settings.WidthResolution = m_ResolutionOption.ParsedValue;
                }

                settings.OutputDebugRasters = m_OutputDebugRastersOption.HasValue();
                settings.OutputDebugPointClouds = m_OutputDebugPointCloudsOption.HasValue();

                // interpolation edge threshold
                if (m_InterpolationEdgeThresholdOption.HasValue()) {
                    settings.InterpolationEdgeThreshold = m_InterpolationEdgeThresholdOption.ParsedValue;
                }

                if (m_ResamplingEdgeThresholdOption.HasValue()) {
                    settings.ResamplingEdgeThreshold = m_ResamplingEdgeThresholdOption.ParsedValue;
                }

                if (m_ResamplingWindowSizeOption.HasValue()) {
                    settings.ResamplingWindowSize = m_ResamplingWindowSizeOption.ParsedValue;
                }

                // The option disables gap filling, so the setting is the inverse of the flag.
                settings.UseGapFilling = !m_DisableGapFillingOption.HasValue();
                settings.UseEdgeFiltering = m_UseEdgeFilteringOption.HasValue();

                // Turning planar interpolation off does not stop a given tolerance from being
                // stored.
                settings.UsePlanarInterpolation = !m_DisablePlanarInterpolationOption.HasValue();
                if (m_PlanarForInterpolationRMSThresholdOption.HasValue()) {
                    settings.PlanarRMSToleranceForInterpolation = m_PlanarForInterpolationRMSThresholdOption.ParsedValue;
                }

                if (m_MaxInterpolationWindowSizeOption.HasValue()) {
                    settings.MaxInterpolationWindowSize = m_MaxInterpolationWindowSizeOption.ParsedValue;
                }

                // Laz writing is on unless --noLazWrites is present. Whether any output remains is
                // checked in ValidateCommonValues.
                settings.WriteLaz = !m_NoLazWritesOption.HasValue();
                settings.WriteStructuredE57 = m_WriteStructuredE57Option.HasValue();

                if (m_SensorVendorOption.HasValue()) {
                    settings.SensorVendor = m_SensorVendorOption.ParsedValue;
                }

                if (m_SensorModelOption.HasValue()) {
                    settings.SensorModel = m_SensorModelOption.ParsedValue;
                }

                if (m_SensorSerialNumberOption.HasValue()) {
                    settings.SensorSerialNumber = m_SensorSerialNumberOption.ParsedValue;
                }

                // A path is stored even when structured E57 writing is off. Nothing here ties
                // these E57 inputs to that flag.
                if (m_E57AdditionalPointCloudFileInOption.HasValue()) {
                    settings.E57AdditionalPointCloudFileIn = m_E57AdditionalPointCloudFileInOption.ParsedValue;
                }

                // This flag is applied on its own, even when no additional cloud is given.
                settings.E57AttachImagesToAdditionalCloud = m_E57AttachImagesToAdditionalCloudOption.HasValue();

                // point distance extents
                double pointDistanceMinimum = settings.DefaultPointDistanceExtents.Minimum;
                // Both ends start from the defaults, so an omitted switch keeps the default for
                // that end.
                double pointDistanceMaximum = settings.DefaultPointDistanceExtents.Maximum;
                if (m_PointDistanceMinimumOption.HasValue()) {
                    pointDistanceMinimum = m_PointDistanceMinimumOption.ParsedValue;
                }

                if (m_PointDistanceMaximumOption.HasValue()) {
                    pointDistanceMaximum = m_PointDistanceMaximumOption.ParsedValue;
                }

                // The extents are always rebuilt here, even when neither switch is given. In that
                // case they equal the defaults. A single switch keeps the other end at its
                // default, so -pdmax alone below the default minimum is caught by the range check
                // in ValidateCommonValues.
                settings.PointDistanceExtents = new OneDRange { Minimum = pointDistanceMinimum,
                                                                Maximum = pointDistanceMaximum
                                                              };

                // This is the last assignment in the try block, and it runs only when everything
                // before it succeeded.
                settings.SplitE57File = m_SplitE57Option.HasValue();
            } catch (Exception e) {
                // Exceptions from any assignment above end up here. Settings assigned before the
                // throw stay changed in the caller's object, and ValidateCommonValues is skipped.
                errorMessage = "Command Line argument error: " + e.Message;
                return false;
            }

            // additional error checking
            return ValidateCommonValues(logger, ref settings, out errorMessage);
        }

        /// <summary>
        /// Validates the common values
        /// </summary>
        /// <param name="logger">The logger to use</param>
        /// <param name="flashProcessorSettings">The settings to validate</param>
        /// <param name="errorMessage">The error message to use</param>
        /// <returns>True if successful</returns>
        public bool ValidateCommonValues(Logger logger, ref FlashProcessorSettings flashProcessorSettings, out string errorMessage) {
            // Runs after parsing, so a minimum that is not below the maximum is not rejected. Both
            // ends go back to the defaults together rather than only the bad end. For example,
            // -pdmin 50 -pdmax 10 ends up with the default range, not with 50 to the default
            // maximum. An equal pair such as 5 and 5 is treated the same way, because an empty
            // range would keep no points.
            if (flashProcessorSettings.PointDistanceExtents.Maximum <= flashProcessorSettings.PointDistanceExtents.Minimum) {
                logger.Warning($"Point distance minimum ({flashProcessorSettings.PointDistanceExtents.Minimum}) was set to be more than or equal to point distance maximum ({flashProcessorSettings.PointDistanceExtents.Maximum}) - using defaults instead ({flashProcessorSettings.DefaultPointDistanceExtents.Minimum} - {flashProcessorSettings.DefaultPointDistanceExtents.Maximum})");
                // The fallback is logged as a warning, and the method does not return false for
                // it.
                flashProcessorSettings.PointDistanceExtents = flashProcessorSettings.DefaultPointDistanceExtents;
            }

            // This is the only check here that fails the run. With --noLazWrites set and
            // --writeStructuredE57 not set, nothing would be written. The message names both long
            // switches, so it must change if either switch constant is renamed.
            if (!flashProcessorSettings.WriteStructuredE57 && !flashProcessorSettings.WriteLaz) {
                errorMessage = "No file outputs have been specified, please remove \"--noLazWrites\" and/or use \"--writeStructuredE57\" ";
                return false;
            }

            // An empty message goes with a true result, so callers should check the return value
            // and not the message.
            errorMessage = string.Empty;
            return true;
        }
    }
}
