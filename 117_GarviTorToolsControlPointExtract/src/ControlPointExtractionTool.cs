using System;
using System.IO;
using GarviTor.Tools.Registration.ToolCommon;
using McMaster.Extensions.CommandLineUtils;
using GarviTor.Tools.RefControlReg.Common.Registration;

namespace GarviTor.Tools.ControlPointExtraction.Tool
{
    /// <summary>
    /// Class for extracting control points from diagnostics
    /// </summary>
    public class ControlPointExtractionTool : ControlPointBaseTool
    {
        /// <summary>
        /// Combined with the long switch as "-c|--controlPointsOut" when the option is registered.
        /// </summary>
        private const string s_ControlPointFileOutShortSwitch = @"-c"; // short switch
        private const string s_ControlPointFileOutLongSwitch = @"--controlPointsOut"; // long switch

        /// <summary>
        /// Combined with the long switch as "-m|--names"; the option takes no value.
        /// </summary>
        private const string s_AddNameColumnShortSwitch = @"-m"; // short switch
        private const string s_AddNameColumnLongSwitch = @"--names"; // long switch

        /// <summary>
        /// Path to the control point data, if one exists.
        /// </summary>
        private CommandOption m_ControlPointFileOutOption;
        private CommandOption m_AddNameColumnOption;

        /// <summary>
        /// Set only by a successful parse; null until then.
        /// </summary>
        private string m_ControlPointFileOut;
        /// <summary>
        /// Stays false unless the name switch is present on the command line.
        /// </summary>
        private bool m_AddNameColumn = false;

        /// <summary>
        /// Entry point: runs the control point extraction from the command line.
        /// </summary>
        /// <param name="args"></param>
        private static void Main(string[] args)
        {
            // RunCommandLine drives parsing and processing through the overridden hooks in this
            // class.
            var controlPointExtractionTool = new ControlPointExtractionTool();
            controlPointExtractionTool.RunCommandLine(args);
        }

        /// <summary>
        /// Creates the command line parser for control point extraction (ONLY a subset of Reference Control Registration) toll.
        /// </summary>
        /// <param name="systemDescription">What system this parameter parser is for.</param>
        /// <param name="parameterPrefix">The string to prefix requision parameters with in the help dialog.</param>
        /// <param name="longSwitchPrefix">The string to prefix long switches with in the help dialog.</param>
        /// <param name="shortSwitchPrefix">The string to prefix short switches with in the help dialog.</param>
        protected override void ConfigureRequiredCommonCommandLineParser(string systemDescription = "",
                                                                         string parameterPrefix = "",
                                                                         string longSwitchPrefix = "",
                                                                         string shortSwitchPrefix = "")
        {
            // The base registers the common required switches first; the control point output
            // switch is then added to the same parser.
            base.ConfigureRequiredCommonCommandLineParser(systemDescription,
                                                          parameterPrefix,
                                                          longSwitchPrefix,
                                                          shortSwitchPrefix);

            // Now create the subclass's command line switches.
            m_ControlPointFileOutOption
                = m_CommandLineParser.Option($@"{s_ControlPointFileOutShortSwitch}|{s_ControlPointFileOutLongSwitch} <ControlPointFileOut>",
                                             "The control point file.",
                                             CommandOptionType.SingleValue)
                                     .IsRequired(errorMessage: "You must provide a path for the control point file output.")
                                     .Accepts(x => x.LegalFilePath());
        }

        /// <summary>
        /// Creates the command line parser for control point extraction (ONLY a subset of Reference Control Registration) toll.
        /// </summary>
        /// <param name="systemDescription">What system this parameter parser is for.</param>
        /// <param name="parameterPrefix">The string to prefix requision parameters with in the help dialog.</param>
        /// <param name="longSwitchPrefix">The string to prefix long switches with in the help dialog.</param>
        /// <param name="shortSwitchPrefix">The string to prefix short switches with in the help dialog.</param>
        protected override void ConfigureOptionalCommonCommandLineParser(string systemDescription = "",
                                                                         string parameterPrefix = "",
                                                                         string longSwitchPrefix = "",
                                                                         string shortSwitchPrefix = "")
        {
            // Registered before calling the base so that this switch is added ahead of the common
            // optional switches, unlike the required switch, which is added after the base ones.
            m_AddNameColumnOption
                = m_CommandLineParser.Option($@"{s_AddNameColumnShortSwitch}|{s_AddNameColumnLongSwitch} <AddNameColumn>",
                                             "[Optional]: Include switch (no parameters) to add a name column to the control point file.",
                                             CommandOptionType.NoValue);

            base.ConfigureOptionalCommonCommandLineParser(systemDescription,
                                                          parameterPrefix,
                                                          longSwitchPrefix,
                                                          shortSwitchPrefix);
        }

        /// <summary>
        /// Parses command line for the Reference Control Registration Framework.
        /// </summary>
        /// <param name="args">command line args from the app, these still include the exe as the first element!</param>
        /// <returns>true iff successful</returns>
        protected override bool ParseCommandLine(string[] args)
        {
            // Any exception raised while parsing or reading option values is reported on stderr
            // and turned into a false return, so the caller sees a failed parse rather than an
            // unhandled exception.
            try
            {
                // Now parse the options the parent knows about before executing this class's code
                if (!base.ParseCommandLine(args))
                {
                    // When the common options fail to parse, this class's fields are left unset
                    // and processing must not continue.
                    return false;
                }

                // Value() is read only after the base parse succeeded; the option is marked
                // required, so a missing path is rejected by the parser before this point.
                m_ControlPointFileOut = m_ControlPointFileOutOption.Value();
                // NoValue option: presence alone turns the name column on, so any occurrence of -m
                // or --names sets this to true.
                m_AddNameColumn = m_AddNameColumnOption.HasValue();
            }
            catch (Exception exception)
            {
                WriteToStdErr($"Command Line argument error: {exception.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// This processes the data for the control point extraction tool.
        /// It returns true iff the control points were extracted.
        /// </summary>
        /// <param name="errorMessage">The error message if something failed.</param>
        /// <returns>true iff successful</returns>
        protected override bool ProcessData(out string errorMessage)
        {
            // The trajectory, diagnostics, project file and mount details are fields filled by the
            // base parse; the output path and name flag come from this class's parse, so
            // ParseCommandLine must have returned true first.
            var controlPointExtractor = new ControlPointExtractor(m_ZebTrajectoryFile,
                                                                  m_DiagnosticsFilePath,
                                                                  m_DotGarvitorFileIn,
                                                                  m_ControlPointFileOut,
                                                                  m_AddNameColumn,
                                                                  m_MountDetails,
                                                                  WriteToStdOut);

            // The extractor's result is returned unchanged; errorMessage holds its text when
            // extraction fails.
            return controlPointExtractor.ExtractControlPoints(out errorMessage);
        }
    }
}
