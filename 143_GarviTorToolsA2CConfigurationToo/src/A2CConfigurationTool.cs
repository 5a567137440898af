/*
 * Parses an optional launcher file argument, checks licensing, then starts a separate GUI
 * executable that sits in the same folder as the running program. Main runs these steps in order
 * and exits with an error at the first one that fails. ParseCommandLine stores the validated
 * launcher path in an instance field, and LaunchConfigurationTool later reads that field, so
 * parsing must come before launching.
 */
using McMaster.Extensions.CommandLineUtils;
using System;
using System.Reflection;
using System.IO;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.General.ConsoleApplications;
using GarviTor.General.FileHandling;

namespace GarviTor.Tools.A2CConfiguration.Tool
{
    public class A2CConfigurationTool : LicensedConsole
    {
        /// <summary>
        /// This is a bare file name, which is joined to the folder of the calling executable at
        /// launch time.
        /// </summary>
        private const string s_GUIExeFilePath = "GarviTor.A2CViewer.App.exe";
        /// <summary>
        /// Stays null when the launcher switch is absent, and in that case the GUI is started with
        /// an empty argument string.
        /// </summary>
        private string m_LauncherFile = null;
        private const string s_LauncherFileShortSwitch = "-j";
        private const string s_LauncherFileLongSwitch = "--launcherFile";

        public A2CConfigurationTool() : base(new GarviTor.Tools.AdjustToControl.Common.AdjustToControlToolInfo())
        {
        }


        static void Main(string[] args)
        {
            var configTool = new A2CConfigurationTool();
            if (!configTool.ParseCommandLine(args))
            {
                // The exit message is empty because parse failures have already written their own
                // error text.
                configTool.ExitWithError("");
                return;
            }

            string err = "";

            if (!configTool.CheckLicensing(out err))
            {
                configTool.WriteToStdErr("Cannot process due to licensing issue: " + err);
                configTool.ExitWithError("");
                return;
            }

            configTool.WriteToStdOut("Starting Adjust to Control configuration tool..."); 

            if (!configTool.LaunchConfigurationTool(out err))
            {
                configTool.ExitWithError(err);
                return;
            }

            configTool.Exit("Adjust to Control configuration complete.");
        }

        private bool ParseCommandLine(String[] args)
        {
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            {
                ProgressUpdater(string.Format("Binary version: {0}", AppLicensingProperties.ReleaseDate));
            }
            ProgressUpdater(string.Format("Binary licensing fingerprint: {0}", GeneralLicensing.GetLicensingFingerprint()));

            var app = new CommandLineApplication();
            app.HelpOption();
            app.Name = Assembly.GetExecutingAssembly().GetName().Name;
            app.Description = "Adjust To Control Configuration Tool" + " Version: " + ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());

            // The library applies two checks in turn: the value must match the JSON extension
            // pattern and must name an existing file.
            var launcherFileOption = app.Option($"{s_LauncherFileShortSwitch}|{s_LauncherFileLongSwitch} <LauncherFilePath>", "[Optional]: The file containing the input and output file information.", CommandOptionType.SingleValue)
            .Accepts(x => x.RegularExpression(ConsoleUtilites.JsonFileExtensionRegex, "The project file must have a '." + ConsoleUtilites.JsonFileExtension + "' extension."));
            launcherFileOption.Accepts(x => x.ExistingFile("The Launcher file cannot be found."));

            // Only the OnExecute callback sets this flag, so if Execute returns without running it
            // (for example after printing help), parsing counts as failed.
            bool gotValues = false;
            app.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });

            try
            {
                if (app.Execute(args) != 0 || !gotValues)
                {
                    return false;
                }

                if (launcherFileOption.HasValue())
                {
                    m_LauncherFile = launcherFileOption.Value();

                    string err;
                    GarviTor.Tools.AdjustToControl.Common.FileHandling.A2CLauncherFile File;

                    // Checking the file's content here rejects a malformed launcher file before
                    // licensing is checked or the GUI is started.
                    if (!GarviTor.Tools.AdjustToControl.Common.FileHandling.A2CLauncherFile.IsAValidFile(m_LauncherFile, out File, out err))
                    {
                        Console.Error.WriteLine("Launcher file not valid: " + err);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                WriteToStdErr("Command Line argument error: " + ex.Message);
                return false;
            }
        }


        private  bool CheckLicensing(out string errorMessage)
        {
            // Passes the build's release date to the base licensing check, and any failure text
            // comes back through errorMessage.
            return base.CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        private bool LaunchConfigurationTool(out string errorMessage)
        {
            int exitCode;
            // The path is wrapped in quotes so that one containing spaces, such as My
            // Files\a.json, reaches the GUI as a single argument. The exit code is used only in
            // the failure message.
            if (!GarviTor.General.ProcessHandling.RunProcess.CreateAndRunProcess(
                Path.Combine(PathUtilities.GetFolderOfCallingExecutable(), s_GUIExeFilePath), m_LauncherFile == null ? "" : "\"" + m_LauncherFile + "\"", out exitCode))
            {
                errorMessage = $"Calibration tool failed with code {exitCode}";
                return false;
            }

            errorMessage = "";
            return true;
        }
    }
}
