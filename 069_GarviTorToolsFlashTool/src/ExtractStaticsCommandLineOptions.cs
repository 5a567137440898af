/*
 * Registers an "ExtractStatics" subcommand on a McMaster CommandLineUtils application and later
 * copies its parsed switches into the settings objects for static extraction, Flash processing and
 * colourisation. The constructor declares each option with its extension, file-existence and range
 * validators, and hooks an execute handler whose only job is to set GotValues. ParseCommandLine
 * then reads the stored option objects. Required paths are copied directly, numeric options
 * replace defaults only when supplied, and every flag is written as true or false according to
 * whether its switch is present. Options shared with other commands are registered and parsed
 * through one CommonCommandLineOptions instance, and its parse result decides the overall outcome.
 */
namespace GarviTor.Tools.Flash.Tool
{
	using System;
	using System.Linq;
	using GarviTor.General.Logging;
	using GarviTor.General;
	using GarviTor.Tools.Flash.Common;
	using McMaster.Extensions.CommandLineUtils;
	using GarviTor.General.ConsoleApplications;

	/// <summary>
	/// A class that processes the command line options for extracting statics and storing them, and optionally flash 
	/// and then colourise them. 
	/// </summary>
	public class ExtractStaticsCommandLineOptions
	{
		#region Command line options.

		// Point cloud in.
		private const string s_PointCloudInShortSwitch = "-p";
		/// <summary>
		/// Each short and long pair is joined with "|" into the option template passed to
		/// commandLineParser.Option, so either spelling selects the same option.
		/// </summary>
		private const string s_PointCloudInLongSwitch = "--pointCloudIn";

		// The scanner trajectory file.
		private const string s_TrajectoryFileShortSwitch = "-j";
		private const string s_TrajectoryFileLongSwitch = "--trajIn";

		// The diagnostics file.
		private const string s_DiagnosticsFileShortSwitch = "-u";
		private const string s_DiagnosticsFileLongSwitch = "--diagnosticsIn";

		// -v|--velocityThreshold <threshold>
		private const string s_VelocityThresholdShortSwitch = "-v";
		private const string s_VelocityThresholdLongSwitch = "--velocityThreshold";

		// -d|--minimumStaticDuration <duration>
		private const string s_MinimumStaticDurationShortSwitch = "-d";
		private const string s_MinimumStaticDurationLongSwitch = "--minimumStaticDuration";

		// -s|--includeStaticBeforeStart
		private const string s_IncludeStaticAtStartShortSwitch = "-s";
		private const string s_IncludeStaticAtStartLongSwitch = "--includeStaticBeforeStart";

		// -e|--includeStaticAfterEnd
		private const string s_IncludeStaticAtEndShortSwitch = "-e";
		private const string s_IncludeStaticAtEndLongSwitch = "--includeStaticAfterEnd";

		// -x|--windowExtentBeforeUserEvent <extent>
		private const string s_WindowExtentBeforeUserEventShortSwitch = "-x";
		private const string s_WindowExtentBeforeUserEventLongSwitch = "--windowExtentBeforeUserEvent";

		// -y|--windowExtentAfterUserEvent <extent>
		private const string s_WindowExtentAfterUserEventShortSwitch = "-y";
		private const string s_WindowExtentAfterUserEventLongSwitch = "--windowExtentAfterUserEvent";

		// -f|--requireStationaryScanner
		private const string s_RequireStationaryScannerShortSwitch = "-f";
		private const string s_RequireStationaryScannerLongSwitch = "--requireStationaryScanner";

		// -g|--noFlash
		private const string s_DoNotRunFlashShortSwitch = "-g";
		private const string s_DoNotRunFlashLongSwitch = "--noFlash";

		// -b|--noColourisation
		private const string s_NoColourisationShortSwitch = "-b";
		private const string s_NoColourisationLongSwitch = "--noColourisation";

		// -i|--visionFile
		private const string s_VisionFileShortSwitch = "-i";
		private const string s_VisionFileLongSwitch = "--visionFile";

		// -a|--cameraCalibrationFile
		private const string s_CameraCalibrationFilePathShortSwitch = "-a";
		private const string s_CameraCalibrationFilePathLongSwitch = "--cameraCalibrationFile";

		// -q|--maskName
		private const string s_MaskNameShortSwitch = "-q";
		private const string s_MaskNameLongSwitch = "--maskName";

		// -z|--removeUncolouredPoints
		private const string s_RemoveUncolouredPointsShortSwitch = "-z";
		private const string s_RemoveUncolouredPointsLongSwitch = "--removeUncolouredPoints";

		// --useHiResForColourisation
		private const string s_UseHiResForColourisationLongSwitch = "--useHiResForColourisation";

		#endregion

		#region Private members.

		// Common options.
		private CommonCommandLineOptions m_CommonCommandLineOptions;

		// Point cloud in.
		private CommandOption m_PointCloudFileInPathOption;

        // -j|--trajIn <TrajFileIn>
        private CommandOption m_TrajFileOption;

		// -u|--diagnosticsIn <DiagnosticsFileIn>
		private CommandOption m_DiagnosticsFileOption;

		// -v|--velocityThreshold
		private CommandOption<double> m_VelocityThresholdOption;

		// -d|--minimumStaticDuration
		private CommandOption<int> m_StaticDurationOption;

		// -s|--includeStaticBeforeStart
		private CommandOption m_IncludeAtStartOption;

		// -e|--includeStaticAfterEnd
		private CommandOption m_IncludeAtEndOption;

		// 	-x|--windowExtentBeforeUserEvent
		private CommandOption<double> m_WindowExtentBeforeUserEventOption;

		// 	-y|--windowExtentAfterUserEvent
		private CommandOption<double> m_WindowExtentAfterUserEventOption;

		// -f|--requireStationaryScanner
		private CommandOption m_RequireStationaryScannerOption;

		// -g|--noFlash
		private CommandOption<bool> m_NoFlashOption;

		// -b|--noColourisation
		private CommandOption<bool> m_NoColourisationOption;

		// -i|--visionFile
		private CommandOption m_VisionFileOption;

		// -a|--cameraCalibrationFile
		private CommandOption m_CameraCalibrationFileOption;

		// -q|--maskName
		private CommandOption m_MaskNameOption;

		// -z|--removeUncolouredPoints
		private CommandOption<bool> m_RemoveUncolouredPointsOption;

		// --useHiResForColourisation
		private CommandOption<bool> m_UseHiResForColourisationOption;
		#endregion

		/// <summary>
		/// Set to true only inside the subcommand's execute handler, so it stays false unless the
		/// ExtractStatics command was selected and the library ran the handler after its validators
		/// passed.
		/// </summary>
		public bool GotValues { get; private set; }

		/// <summary>
		/// Initialise the extract statics parser.
		/// </summary>
		public ExtractStaticsCommandLineOptions(
			CommandLineApplication app,
			FlashProcessorSettings settings, StaticExtractionSettings staticExtractionSettings)
		{
			// One instance both registers the shared options in the callback below and parses them
			// at the end of ParseCommandLine, so the same object must serve both calls.
			m_CommonCommandLineOptions = new CommonCommandLineOptions();

			// The version string is used only in the subcommand description that appears in help
			// output.
			string version = ConsoleUtilites.GetInformationalVersion(System.Reflection.Assembly.GetExecutingAssembly());
			// If there is no informational version then format the assembly version.
			if (string.IsNullOrEmpty(version))
			{
				// Fallback for when the informational version is null or empty, so the description
				// still shows a version.
				version = ConsoleUtilites.FormatVersion(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
			}


			// The configuration callback assigns every m_...Option field. ParseCommandLine
			// dereferences those fields, so it depends on this registration having run first.
			app.Command("ExtractStatics", commandLineParser =>
			{
				commandLineParser.Description = "Flash Processor Version: " + version + Environment.NewLine
                    + "Extract statics from a mobile point cloud then perform a resampling and interpolation on them.";

				// The point cloud file, Ls700.las or processed.las
				m_PointCloudFileInPathOption = commandLineParser.Option(
					$"{s_PointCloudInShortSwitch}|{s_PointCloudInLongSwitch} <PointCloudFileIn>",
						$"The path of the point cloud file to extract statics from to FLASH.",
						CommandOptionType.SingleValue)
						.IsRequired(errorMessage: "You must provide a path for the point cloud file.")
						.Accepts(
						x =>
						{
							// .las or .laz.
							x.RegularExpression(ConsoleUtilites.LasLazFileExtensionRegex, "Invalid file extension, must be .las or .laz.");
						})
						.Accepts(x => x.ExistingFile("The point cloud input file does not exist"));

                // Required task specific switches.
				m_CommonCommandLineOptions.AddRequiredOptions(commandLineParser);

				// The trajectory file, traj.ssv
				m_TrajFileOption = commandLineParser.Option(
					$"{s_TrajectoryFileShortSwitch}|{s_TrajectoryFileLongSwitch} <TrajFileIn>",
						$"The scanner trajectory file.",
						CommandOptionType.SingleValue)
						.IsRequired(errorMessage: $"You must provide a scanner trajectory file path.")
						.Accepts(
						x =>
						{
							// The trajectory and diagnostics validators use the library's default
							// error messages, while the point cloud option supplies its own text.
							x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex);
						})
						.Accepts(x => x.ExistingFile());

				// Required like the point cloud and trajectory paths. IsRequired rejects the
				// command before execution when the switch is missing, and the other two checks
				// reject wrong extensions and missing files.
				m_DiagnosticsFileOption = commandLineParser.Option(
					$"{s_DiagnosticsFileShortSwitch}|{s_DiagnosticsFileLongSwitch} <DiagnosticsFileIn>",
						$"The diagnostics file containing user events which mark static scan locations.",
						CommandOptionType.SingleValue)
						.IsRequired(errorMessage: $"You must provide a diagnostics file.")
						.Accepts(
						x =>
						{
							x.RegularExpression(ConsoleUtilites.TextFileExtensionRegex);
						})
						.Accepts(x => x.ExistingFile());

				// Parsed as a double and rejected outside the minimum to maximum range. The help
				// shows the default held by the incoming staticExtractionSettings and prints the
				// maximum with one decimal place, so a maximum of 5 appears as "5.0".
				m_VelocityThresholdOption = commandLineParser.Option<double>(
					$"{s_VelocityThresholdShortSwitch}|{s_VelocityThresholdLongSwitch} <VelocityThreshold>",
						$"[Optional <Extract>]: The threshold below which the velocity must fall for a static. "
						+ $"Default {staticExtractionSettings.VelocityThreshold}. "
						+ $"Range {StaticExtractionSettings.MinimumVelocityThreshold}-{StaticExtractionSettings.MaximumVelocityThreshold:0.0}.",
						CommandOptionType.SingleValue)
						.Accepts(x => x.Range(StaticExtractionSettings.MinimumVelocityThreshold, StaticExtractionSettings.MaximumVelocityThreshold));

				// Parsed as an int and range-checked here. ParseCommandLine later casts the
				// checked value to uint for MinimumStaticDurationS.
				m_StaticDurationOption = commandLineParser.Option<int>(
					$"{s_MinimumStaticDurationShortSwitch}|{s_MinimumStaticDurationLongSwitch} <StaticDuration>",
						$"[Optional <Extract>]: The minimum duration of a static location (seconds). "
						+ $"Default {staticExtractionSettings.MinimumStaticDurationS}. "
						+ $"Range {StaticExtractionSettings.MinimumStaticDuration}-{StaticExtractionSettings.MaximumStaticDuration}.",
						CommandOptionType.SingleValue)
						.Accepts(x => x.Range(StaticExtractionSettings.MinimumStaticDuration, StaticExtractionSettings.MaximumStaticDuration));

				// NoValue options take no argument, so only their presence is recorded. The help
				// quotes the incoming setting as the default, but ParseCommandLine assigns false
				// whenever this switch is absent.
				m_IncludeAtStartOption = commandLineParser.Option(
					$"{s_IncludeStaticAtStartLongSwitch}|{s_IncludeStaticAtStartShortSwitch} <IncludeStaticsAtStart>",
						$"[Optional <Extract>]: Define this (no parameters) to keep statics at the start of a scan (before any movement). "
						+ $"(Default is {staticExtractionSettings.IncludeAtStart}.)",
						CommandOptionType.NoValue);

				m_IncludeAtEndOption = commandLineParser.Option(
					$"{s_IncludeStaticAtEndLongSwitch}|{s_IncludeStaticAtEndShortSwitch} <IncludeStaticsAtEnd>",
						$"[Optional <Extract>]: Define this (no parameters) to keep statics at the end of a scan (no movement afterwards). "
						+ $"(Default is {staticExtractionSettings.IncludeAtEnd}.)",
						CommandOptionType.NoValue);

				// Both window extents are doubles in seconds, each checked against its own minimum
				// and maximum from StaticExtractionSettings.
				m_WindowExtentBeforeUserEventOption = commandLineParser.Option<double>(
					$"{s_WindowExtentBeforeUserEventShortSwitch}|{s_WindowExtentBeforeUserEventLongSwitch} <WindowExtentBeforeUserEvent>",
						$"[Optional <Extract>]: The maximum time span (in seconds) before the user event, to expand to when trying to find a valid image. "
						+ $"Default {staticExtractionSettings.WindowExtentBeforeUserEvent}. "
						+ $"Range {StaticExtractionSettings.MinimumWindowExtentBeforeUserEvent}-{StaticExtractionSettings.MaximumWindowExtentBeforeUserEvent}.",
						CommandOptionType.SingleValue)
						.Accepts(x => x.Range(StaticExtractionSettings.MinimumWindowExtentBeforeUserEvent, StaticExtractionSettings.MaximumWindowExtentBeforeUserEvent));

				m_WindowExtentAfterUserEventOption = commandLineParser.Option<double>(
					$"{s_WindowExtentAfterUserEventShortSwitch}|{s_WindowExtentAfterUserEventLongSwitch} <WindowExtentAfterUserEvent>",
						$"[Optional <Extract>]: The maximum time span (in seconds) after the user event, to expand to when trying to find a valid image. "
						+ $"Default {staticExtractionSettings.WindowExtentAfterUserEvent}. "
						+ $"Range {StaticExtractionSettings.MinimumWindowExtentAfterUserEvent}-{StaticExtractionSettings.MaximumWindowExtentAfterUserEvent}.",
						CommandOptionType.SingleValue)
						.Accepts(x => x.Range(StaticExtractionSettings.MinimumWindowExtentAfterUserEvent, StaticExtractionSettings.MaximumWindowExtentAfterUserEvent));

				// Presence alone sets RequireStationaryScanner; absence sets it to false in
				// ParseCommandLine.
				m_RequireStationaryScannerOption = commandLineParser.Option(
					$"{s_RequireStationaryScannerShortSwitch}|{s_RequireStationaryScannerLongSwitch} <RequireStationaryScanner>",
						$"[Optional <Extract>]: Only include the data in the specified window around user events "
						+ $"that was captured while the scanner was stationary. "
						+ $"(Default is {staticExtractionSettings.RequireStationaryScanner}.)",
						CommandOptionType.NoValue);

				// Declared as bool but with NoValue, so only HasValue matters. Presence turns
				// PerformFlash off in ParseCommandLine.
				m_NoFlashOption = commandLineParser.Option<bool>(
					s_DoNotRunFlashShortSwitch + "|" + s_DoNotRunFlashLongSwitch,
						$"[Optional <Flash>]: Output raw statics only (no Flash).",
						CommandOptionType.NoValue);

				// The shared optional options are registered between the Flash and colour
				// switches, so they appear in that position when help lists options in
				// registration order.
				m_CommonCommandLineOptions.AddOptionalOptions(commandLineParser, settings);

				// Like the Flash switch, this is inverted: presence disables colourisation.
				m_NoColourisationOption = commandLineParser.Option<bool>(
					$"{s_NoColourisationShortSwitch}|{s_NoColourisationLongSwitch}",
						$"[Optional <Colour>]: Do not attempt to colourise the Flashed scans.",
						CommandOptionType.NoValue);

				// Optional, but when supplied the path must match the vision file extension
				// pattern and must exist.
				m_VisionFileOption = commandLineParser.Option(
					$"{s_VisionFileShortSwitch}|{s_VisionFileLongSwitch} <VisionFileIn>",
						$"[Optional <Colour>]: The path of the gs-vision file.",
						CommandOptionType.SingleValue)
						.Accepts(x => x.RegularExpression(ConsoleUtilites.GSVisionFileExtensionRegex))
						.Accepts(x => x.ExistingFile("The gs-vision file does not exist"));

				// Optional, but when supplied the path must have a JSON extension and must exist.
				m_CameraCalibrationFileOption = commandLineParser.Option(
					$"{s_CameraCalibrationFilePathShortSwitch}|{s_CameraCalibrationFilePathLongSwitch} <CameraCalibrationFile>",
						$"[Optional <Colour>]: The path of the camera calibration file, used only to retrieve mask specifications.",
						CommandOptionType.SingleValue)
						.Accepts(x => x.RegularExpression(ConsoleUtilites.JsonFileExtensionRegex))
						.Accepts(x => x.ExistingFile("The camera calibration file does not exist"));

				// No validator is attached, so any text is accepted and passed through unchanged.
				m_MaskNameOption = commandLineParser.Option(
					$"{s_MaskNameShortSwitch}|{s_MaskNameLongSwitch} <MaskName>",
						$"[Optional <Colour>]: The name of the mask to be used from the camera calibration file.",
						CommandOptionType.SingleValue);

				// Presence sets RemoveUncolouredPoints; the help text limits its effect to
				// non-flashed statics.
				m_RemoveUncolouredPointsOption = commandLineParser.Option<bool>(
					$"{s_RemoveUncolouredPointsShortSwitch}|{s_RemoveUncolouredPointsLongSwitch}",
						$"[Optional <Colour>]: Will remove uncoloured points. Applicable only for non-flashed statics, flashed statics always remove uncoloured points.",
						CommandOptionType.NoValue);

				// This switch has only a long form, so the template holds no "|".
				m_UseHiResForColourisationOption = commandLineParser.Option<bool>(
					$"{s_UseHiResForColourisationLongSwitch}",
						$"[Optional <Colour>]: Use a high resolution image for colourisation. Default is to use a low resolution image.",
						CommandOptionType.NoValue);

				// The execute handler does no work beyond recording that this command ran. Its
				// return value of 0 is the command's exit code.
				commandLineParser.OnExecute(
					() =>
				{
					GotValues = true;
					return 0;
				});
			});
		}

		/// <summary>
		/// Copies the parsed values into the three settings objects. It returns true only when
		/// every assignment and the common parse succeed; on false, errorMessage holds the reason.
		/// </summary>
		public bool ParseCommandLine(
			ref FlashProcessorSettings settings, ref StaticExtractionSettings staticExtractionSettings,
			ref ColouriserProcessorSettings colouriserProcessorSettings, Logger logger, out string errorMessage)
		{
			try
			{
                // Marks the run as static extraction whatever other switches are given.
                settings.ExtractStatics = true;

				// Ls700.las or processed.las
				settings.PointCloudFileInPath = m_PointCloudFileInPathOption.Value();

				// traj.ssv
				staticExtractionSettings.TrajectoryFileIn = m_TrajFileOption.Value();

				// Required options are enforced by IsRequired before execution, so their values
				// are read here without a HasValue check.
				staticExtractionSettings.DiagnosticsFileIn = m_DiagnosticsFileOption.Value();

				// When the switch is absent, the value already in staticExtractionSettings is
				// kept, which is the same default quoted in the help text.
				if (m_VelocityThresholdOption.HasValue())
				{
					staticExtractionSettings.VelocityThreshold = m_VelocityThresholdOption.ParsedValue;
				}

				if (m_StaticDurationOption.HasValue())
				{
					// The range validator has already bounded the int. For example, "-d 30" parses
					// to 30 and is stored as 30u.
					staticExtractionSettings.MinimumStaticDurationS = (uint)m_StaticDurationOption.ParsedValue;
				}

				// Unlike the numeric options, flags always overwrite. A missing switch gives false
				// even if the incoming default was true.
				staticExtractionSettings.IncludeAtStart = m_IncludeAtStartOption.HasValue();
				staticExtractionSettings.IncludeAtEnd = m_IncludeAtEndOption.HasValue();

				if (m_WindowExtentBeforeUserEventOption.HasValue())
				{
					staticExtractionSettings.WindowExtentBeforeUserEvent = m_WindowExtentBeforeUserEventOption.ParsedValue;
				}

				if (m_WindowExtentAfterUserEventOption.HasValue())
				{
					staticExtractionSettings.WindowExtentAfterUserEvent = m_WindowExtentAfterUserEventOption.ParsedValue;
				}

				// Like the two flags above, absence of "-f" stores false.
				staticExtractionSettings.RequireStationaryScanner = m_RequireStationaryScannerOption.HasValue();
				// Inverted: without "-g", PerformFlash is true.
				settings.PerformFlash = !m_NoFlashOption.HasValue();

				// Inverted: without "-b", PerformColourise is true, whether or not a vision file
				// was given.
				colouriserProcessorSettings.PerformColourise = !m_NoColourisationOption.HasValue();
				// Optional colour paths and the mask name are copied as-is from the options;
				// nothing here checks whether they fit together.
				colouriserProcessorSettings.VisionFileInPath = m_VisionFileOption.Value();
				colouriserProcessorSettings.CameraCalibrationFilePath = m_CameraCalibrationFileOption.Value();
				colouriserProcessorSettings.MaskName = m_MaskNameOption.Value();
				// Both colour flags are stored directly from switch presence.
				colouriserProcessorSettings.RemoveUncolouredPoints = m_RemoveUncolouredPointsOption.HasValue();
				colouriserProcessorSettings.ColouriserWithHiRes = m_UseHiResForColourisationOption.HasValue();

				// Parse common options.
				if (!m_CommonCommandLineOptions.ParseCommandLine(ref settings, logger, out errorMessage))
				{
					// The common parse assigns errorMessage through its out parameter, and this
					// method passes it straight to the caller.
					return false;
				}
			}
			catch (Exception x)
			{
				// Any exception raised while copying values or during the common parse becomes a
				// false result with a prefixed message instead of propagating.
				errorMessage = "Command Line argument error: " + x.Message;
				return false;
			}

			// Reached only after the common parse succeeded, so errorMessage holds whatever that
			// call assigned.
			return true;
		}
	}
}
