/*
 * Holds the inputs and thresholds for trajectory-based image filtering, and can bind the three
 * thresholds to command line switches. ConfigureCommandLineOptions must run before
 * ParseCommandLineOptions, since parsing reads the option objects it creates. Parsing overwrites a
 * threshold only when its switch was given, so otherwise the defaults or earlier assignments
 * stand. DoFiltering combines UseAllImages with the distance threshold to decide whether
 * ImageDistanceFiltering selects images at all.
 */
using GarviTor.Types;
using McMaster.Extensions.CommandLineUtils;

namespace GarviTor.ImageProcessing.ImageDistanceFilter
{
    public class ImageDistanceFilteringSettings
    {
        public string DiagnosticsFileIn { get; set; }

        public string TrajectoryFileIn { get; set; }

        /// <summary>
        /// Passed to GetMatchedRevoData when images are matched to trajectory points.
        /// </summary>
        public int TrajectoryIndexOffset { get; set; }

        public bool UseAllImages { get; set; }

        /// <summary>
        /// Speeds are compared against values derived as trajectory distance, or radians turned,
        /// per unit of image time. A step is stationary only when both speeds are below their
        /// thresholds.
        /// </summary>
        public double ImageLinearSpeedLowerThreshold { get; set; } = 0.02;
        public double ImageAngularSpeedLowerThreshold { get; set; } = 0.03;
        /// <summary>
        /// The accumulated distance beyond which another image is kept. The image nearer to this
        /// value is chosen.
        /// </summary>
        public double DistanceBetweenImagesUpperThreshold { get; set; } = 2;

        public ScannerType ScannerType { get; set; } = ScannerType.Zeb_Horizon;

        /// <summary>
        /// A threshold of zero, which the switch range allows, turns filtering off just as
        /// UseAllImages does.
        /// </summary>
        public bool DoFiltering => !UseAllImages && DistanceBetweenImagesUpperThreshold > 0;

        #region Command line configuration

        /// <summary>
        /// The help text embeds the current property values, so values set before this call show up
        /// as the defaults. Accepts restricts each switch to the given range when the command line
        /// is validated.
        /// </summary>
        public void ConfigureCommandLineOptions(CommandLineApplication commandLineParser)
        {
            m_ImageLinearSpeedLowerThresholdOption = commandLineParser
                .Option<double>(
                    $"{s_ImageLinearSpeedLowerThresholdSwitch} <ImageLinearSpeedLowerThreshold>",
                    $"[Optional] Linear speed below which to consider the scanner stationary for the purpose of selecting the best image in a stationary period. Default is {ImageLinearSpeedLowerThreshold}"
                    , CommandOptionType.SingleValue)
                .Accepts(x =>
                {
                    x.Range(0.001, 0.1);
                });

            m_ImageAngularSpeedLowerThresholdOption = commandLineParser
                .Option<double>(
                    $"{s_ImageAngularSpeedLowerThresholdSwitch} <ImageAngularSpeedLowerThreshold>",
                    $"[Optional] Angular speed below which to consider the scanner stationary for the purpose of selecting the best image in a stationary period. Default is {ImageAngularSpeedLowerThreshold}"
                    , CommandOptionType.SingleValue)
                .Accepts(x =>
                {
                    x.Range(0.001, 0.1);
                });
            m_DistanceBetweenImagesUpperThresholdOption = commandLineParser
                .Option<double>(
                    $"{s_DistanceBetweenImagesUpperThresholdSwitch} <DistanceBetweenImagesUpperThreshold>",
                    $"[Optional] The (approximate) distance from previous retained image to travel along the trajectory before taking another image. Default is {DistanceBetweenImagesUpperThreshold}"
                    , CommandOptionType.SingleValue)
                .Accepts(x =>
                {
                    x.Range(0.0, 5.0);
                });
        }

        /// <summary>
        /// Throws if ConfigureCommandLineOptions has not run, because the option fields are still
        /// null.
        /// </summary>
        public void ParseCommandLineOptions()
        {
            if (m_ImageLinearSpeedLowerThresholdOption.HasValue())
            {
                ImageLinearSpeedLowerThreshold = m_ImageLinearSpeedLowerThresholdOption.ParsedValue;
            }

            if (m_ImageAngularSpeedLowerThresholdOption.HasValue())
            {
                ImageAngularSpeedLowerThreshold = m_ImageAngularSpeedLowerThresholdOption.ParsedValue;
            }

            if (m_DistanceBetweenImagesUpperThresholdOption.HasValue())
            {
                DistanceBetweenImagesUpperThreshold = m_DistanceBetweenImagesUpperThresholdOption.ParsedValue;
            }
        }

        const string s_ImageLinearSpeedLowerThresholdSwitch = "--imageLinearSpeedLowerThreshold";
        const string s_ImageAngularSpeedLowerThresholdSwitch = "--imageAngularSpeedLowerThreshold";
        const string s_DistanceBetweenImagesUpperThresholdSwitch = "--distanceBetweenImagesUpperThreshold";

        CommandOption<double> m_ImageLinearSpeedLowerThresholdOption;
        CommandOption<double> m_ImageAngularSpeedLowerThresholdOption;
        CommandOption<double> m_DistanceBetweenImagesUpperThresholdOption;

		#endregion
    }
}
