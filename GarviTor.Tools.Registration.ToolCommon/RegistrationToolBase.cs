/*
 * Adds to the scan command line the options that the registration tools share: an optional match
 * threshold and the output paths for the registered point cloud and trajectory. Its override of
 * ConfigureOptionalCommonCommandLineParser registers the base options first and then these. Its
 * ParseCommandLine lets the base class run the parser before reading them, so the values here are
 * read only when the arguments validated and help was not requested.
 */
using System;
using GarviTor.General.ConsoleApplications;
using McMaster.Extensions.CommandLineUtils;

namespace GarviTor.Tools.Registration.ToolCommon
{
    /// <summary>
    /// Command line of the registration tools: the scan's options of ControlPointBaseTool, the
    /// threshold for matching its control points, and where the registered point cloud and
    /// trajectory go.
    /// </summary>
    public abstract class RegistrationToolBase : ControlPointBaseTool
    {
        /// <summary>
        /// Fixed switches with dashes and no prefix, so these options are registered under the same
        /// names whatever scan prefixes are used.
        /// </summary>
        private const string s_MatchThresholdShortSwitch = "-u";
        private const string s_MatchThresholdLongSwitch = "--matchThreshold";
        private const string s_RegisteredPointcloudFileShortSwitch = "-o";
        private const string s_RegisteredPointcloudFileLongSwitch = "--registeredPointcloudOut";
        private const string s_RegisteredTrajectoryFileShortSwitch = "-to";
        private const string s_RegisteredTrajectoryFileLongSwitch = "--registeredTrajectoryOut";

        private CommandOption<double> m_MatchThresholdOption;
        private CommandOption m_RegisteredPointcloudFileOption;
        private CommandOption m_RegisteredTrajectoryFileOption;

        protected string m_RegisteredPointcloudFilePath;
        protected string m_RegisteredTrajectoryFilePath;

        /// <summary>
        /// Null when not given: the control points are then matched without a threshold.
        /// </summary>
        protected double? m_MatchThreshold;

        protected override void ConfigureOptionalCommonCommandLineParser(string systemDescription = "", string parameterPrefix = "", string longSwitchPrefix = "", string shortSwitchPrefix = "")
        {
            // The base options are registered first, so they come before these in the parser's
            // option list.
            base.ConfigureOptionalCommonCommandLineParser(systemDescription, parameterPrefix, longSwitchPrefix, shortSwitchPrefix);

            // A typed option: values outside 0.01 to 10 are refused by the parser, which makes
            // Execute fail during the base parse.
            m_MatchThresholdOption = m_CommandLineParser.Option<double>($"{s_MatchThresholdShortSwitch}|{s_MatchThresholdLongSwitch} <MatchThreshold>",
                    "[Optional]: Point separation (m) differences must be below this for matching. Recommended 0.5.", CommandOptionType.SingleValue)
                .Accepts(x => x.Range(0.01, 10.0));

            // Output paths only need to be legal and match the LAS/LAZ extension pattern; the file
            // does not have to exist.
            m_RegisteredPointcloudFileOption = m_CommandLineParser.Option($"{s_RegisteredPointcloudFileShortSwitch}|{s_RegisteredPointcloudFileLongSwitch} <RegisteredPointcloudOut>",
                    "[Optional]: The registered point cloud file to write.", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.LasLazFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());

            m_RegisteredTrajectoryFileOption = m_CommandLineParser.Option($"{s_RegisteredTrajectoryFileShortSwitch}|{s_RegisteredTrajectoryFileLongSwitch} <RegisteredTrajectoryOut>",
                    "[Optional]: The registered trajectory file to write (default: beside the registered point cloud).", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex))
                .Accepts(x => x.LegalFilePath());
        }

        protected override bool ParseCommandLine(string[] args)
        {
            // The base call runs the parser; when it fails or help was shown, these options are
            // not read.
            if (!base.ParseCommandLine(args))
            {
                return false;
            }

            try
            {
                // Checked first so that an absent threshold leaves m_MatchThreshold null instead
                // of taking the option's default value.
                if (m_MatchThresholdOption.HasValue())
                {
                    m_MatchThreshold = m_MatchThresholdOption.ParsedValue;
                }
                // Both paths stay null when their options are not given.
                m_RegisteredPointcloudFilePath = m_RegisteredPointcloudFileOption.Value();
                m_RegisteredTrajectoryFilePath = m_RegisteredTrajectoryFileOption.Value();
            }
            catch (Exception ex)
            {
                // Reports the same way as the base parse: the message goes to standard error and
                // the method returns false.
                WriteToStdErr($"Command Line argument error: {ex.Message}");
                return false;
            }

            return true;
        }
    }
}
