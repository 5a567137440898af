/*
 * Reads a calibration project path from the command line, checks licensing, then starts a GUI
 * executable found beside the running program, passing it that path. Main runs these steps in a
 * fixed order, and any failing step writes an error and exits early. Parsing stores the path in
 * m_ProjectFile, which the launch step later reads, so the launch must not run before a successful
 * parse. Licensing is checked only after the arguments are accepted.
 */
using System;
using System.IO;
using System.Reflection;
using GarviTor.Licensing.Utilities;
using McMaster.Extensions.CommandLineUtils;
using Vision.CameraCalibrator.Common;
using Vision.CameraCalibrator.Common.Project;
using GarviTor.General.ConsoleApplications;
using GarviTor.General.ProcessHandling;
using GarviTor.General.FileHandling;
using GarviTor.Licensing;
using McMaster.Extensions.CommandLineUtils.Validation;

namespace GarviTor.Tools.VisionCameraCalibrator.Tool
{
	public class VisionCameraCalibratorTool : LicensedConsole
	{
		#region Construction

		public VisionCameraCalibratorTool() : base(new VisionCalibratorToolInfo())
		{
		}

		#endregion Construction

		/// <summary>
		/// Relative name joined to the folder of the calling executable, so the GUI must sit in the
		/// same folder as this tool.
		/// </summary>
		private const string s_GUIExeFilePath = "Vision.CameraCalibrator.exe";
		private const string s_ProjectFileShortSwitch = "-j";
		private const string s_ProjectFileLongSwitch = "--projectFile";

		#region Main

		[STAThread]
		private static void Main(string[] args)
		{
			VisionCameraCalibratorTool program = new();

			if (!program.ParseCommandLine(args))
			{
				// ParseCommandLine reports its own reasons where it can, so no further message is
				// passed here.
				program.ExitWithError("");
				return;
			}

			string errorMessage = "";

			if (!program.CheckLicensing(out errorMessage))
			{
				program.WriteToStdErr("Cannot process due to licensing issue: " + errorMessage);
				program.ExitWithError("");
				return;
			}

			// Do the work.
			program.WriteToStdOut("Starting calibration tool...");

			if (!program.LaunchCalibrationTool(out errorMessage))
			{
				program.ExitWithError(errorMessage);
				return;
			}

			program.Exit("Calibration operation complete.");
		}

		#endregion Main

		private bool ParseCommandLine(string[] args)
		{
			if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
			{
				ProgressUpdater(string.Format("Binary version: {0}", AppLicensingProperties.ReleaseDate));
			}

			ProgressUpdater(string.Format("Binary licensing fingerprint: {0}",
				GeneralLicensing.GetLicensingFingerprint()));

			CommandLineApplication commandLineApplication = new();
			CommandLineApplicationExtensions.HelpOption(commandLineApplication);

			commandLineApplication.Name = Assembly.GetExecutingAssembly().GetName().Name;
			commandLineApplication.Description = $"Vision Camera Calibrator Version: {ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly())}";

			// The option must be given, must match the project extension regex and must name an
			// existing file; if any rule fails, Execute returns nonzero or throws, and the method
			// returns false.
			CommandOption projectFileOption = ValidationExtensions.Accepts(
				ValidationExtensions.Accepts(
					ValidationExtensions.IsRequired(
						commandLineApplication.Option($"{s_ProjectFileShortSwitch}|{s_ProjectFileLongSwitch} <ProjectFilePath>", "The file containing the calibration project details.",
							CommandOptionType.SingleValue),
						errorMessage: "You must provide a calibration project file path."),
					x => ValidationExtensions.RegularExpression(x, CalibrationProject.ProjectFileExtensionRegex, "The project file must have a '." + CalibrationProject.ProjectFileExtension + "' extension.")),
				x => ValidationExtensions.ExistingFile(x, "The project file cannot be found."));

			// Execute can return zero without calling this handler, for example when only help is
			// shown; the flag catches that case, so no project path is read.
			bool gotValues = false;
			commandLineApplication.OnExecute(() =>
			{
				// Do not need to do anything here, but a value is request.
				gotValues = true;
				return 0;
			});

			// execute the application.
			try
			{
				if (commandLineApplication.Execute(args) != 0 || !gotValues)
				{
					return false;
				}

				m_ProjectFile = projectFileOption.Value();

				// A second check after the parser's rules: a file that exists and has the right
				// extension can still be rejected here.
				if (!ProjectUtilities.IsInputFileValid(m_ProjectFile))
				{
					Console.Error.WriteLine("Project file not valid.");
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("Command Line argument error: " + ex.Message);
				return false;
			}
		}

		private bool CheckLicensing(out string errorMessage)
		{
			return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
		}

		private bool LaunchCalibrationTool(out string errorMessage)
		{
			int exitCode;
			// The path is wrapped in double quotes so that a path containing spaces reaches the
			// GUI as one argument.
			bool success = RunProcess.CreateAndRunProcess(Path.Combine(PathUtilities.GetFolderOfCallingExecutable(), s_GUIExeFilePath),
				"\"" + m_ProjectFile + "\"", out exitCode);

			if (!success)
			{
				errorMessage = $"Calibration tool failed with code {exitCode}";
				return false;
			}

			errorMessage = "";
			return true;
		}

		/// <summary>
		/// Set only by ParseCommandLine and null until a successful parse.
		/// </summary>
		private string m_ProjectFile;
	}
}
