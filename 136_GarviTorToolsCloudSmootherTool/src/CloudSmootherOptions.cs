/*
 * Turns the smoother's command-line arguments into a CloudSmootherSettings object. It declares an
 * input and an output .las/.laz path option with validators, runs the parser, and copies the
 * parsed values into the settings only when parsing succeeded.
 */
using System;
using System.Reflection;
using GarviTor.General.ConsoleApplications;
using GarviTor.General.Logging;
using GarviTor.Tools.CloudSmoother.Common;
using McMaster.Extensions.CommandLineUtils;

namespace GarviTor.Tools.CloudSmoother.Tool {
	public static class CloudSmootherOptions {
		// Switches
		private const string s_LaszFileInPathShortSwitch = "-li";
		private const string s_LaszFileInPathLongSwitch = "--laszFileInPath";
		private const string s_LaszFileOutPathShortSwitch = "-lo";
		private const string s_LaszFileOutPathLongSwitch = "--laszFileOutPath";

        /// <summary>
        /// Parses & checks the command line arguments and compiles them into the output cloudSmootherSettings object.
        /// </summary>
        /// <param name="args">The command-line arguments</param>
        /// <param name="logger">Logger</param>
        /// <param name="cloudSmootherSettings">A 'CloudSmootherSettings' object into which will be written command-line arguements.</param>
        /// <returns><c>True</c> if the parsing if successful, otherwise <c>False</c>.</returns>
		public static bool ParseCommandLine(string[] args, Logger logger, out CloudSmootherSettings cloudSmootherSettings) {
			// The out parameter is always assigned first, so callers get a settings object even
			// when parsing fails; its paths are only filled in on success.
			cloudSmootherSettings = new CloudSmootherSettings();

            var commandLineApplication = new CommandLineApplication { };
			commandLineApplication.HelpOption();
			commandLineApplication.Name = Assembly.GetExecutingAssembly().GetName().Name;
            commandLineApplication.Description = $"Cloud Smoother Version: {ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly())}";

			// IsRequired with false disallows empty strings, and the option must be supplied. Each
			// Accepts adds a validator: the value must match the .las/.laz extension pattern and
			// name a file that already exists.
			var laszFileInPath = commandLineApplication
				.Option($"{s_LaszFileInPathShortSwitch}|{s_LaszFileInPathLongSwitch} <LaszFileInPath>",
					"The input .las/.laz file which contains the point cloud to be smoothed.",
					CommandOptionType.SingleValue)
				.IsRequired(false, "You must provide the file path of the input .las/.laz file which contains the point cloud to be smoothed.")
					.Accepts(x => {
						x.RegularExpression(ConsoleUtilites.LasLazFileExtensionRegex, "Invalid file extension, must be .las or .laz.");
					})
					.Accepts(x => {
						x.ExistingFile();
					});

			var laszFileOutPath = commandLineApplication
				.Option($"{s_LaszFileOutPathShortSwitch}|{s_LaszFileOutPathLongSwitch} <LaszFileOutPath>",
					"The output .las/.laz file which containins the smoothed point cloud.",
					CommandOptionType.SingleValue)
					.IsRequired(false, "You must provide a file path for the output .las/.laz file which containins the smoothed point cloud.")
					.Accepts(x => {
						x.RegularExpression(ConsoleUtilites.LasLazFileExtensionRegex, "Invalid file extension, must be .las or .laz.");
					})
					.Accepts(x => {
						// The output path only has to be syntactically legal, not existing, since
						// the smoother creates it.
						x.LegalFilePath();
					});

			// The flag is set only by the OnExecute handler, which the parser runs after all
			// validators pass. Requesting help prints usage without running the handler, so it
			// returns false.
			var gotValues = false;
			commandLineApplication.OnExecute(() => {
				gotValues = true;
				return 0;
			});
			try {
				// A validation failure makes Execute return a nonzero code; exceptions raised
				// while parsing, such as an unknown switch, are caught below and logged.
				var result = commandLineApplication.Execute(args);
				if (result != 0 || !gotValues) {
					return false;
				}

				// Populate the output settings object
				cloudSmootherSettings.LaszFileInPath = laszFileInPath.Value();
				cloudSmootherSettings.LaszFileOutPath = laszFileOutPath.Value();
				return true;
			} catch (Exception e) {
				logger.Error("Command Line argument error: " + e.Message);
				return false;
			}
		}
	}
}
