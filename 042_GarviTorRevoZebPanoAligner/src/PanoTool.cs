/*
 * Runs a console tool that aligns panoramic images. Main parses the command line into the private
 * properties, checks the licence, then builds a ZebPanoImageAligner from those properties and
 * exits with its result. The command line has three positional arguments (trajectory file, image
 * folder and floor file), followed by one to three switches, and the trusted-storage switch is
 * required. ParseCommandLine must succeed before PerformProcessing, because the aligner is built
 * only from the values it stores. Each failing step ends the run through the base class's
 * ExitWithError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;

namespace GarviTor.Revo.ZebPanoAligner
{
    // ReSharper disable once InconsistentNaming
    public class PanoTool : LicensedConsole
    {
        /// <summary>
        /// Three positional arguments plus at least one switch; since the trusted-storage switch is
        /// mandatory, four is the smallest valid count.
        /// </summary>
        private const int s_MinimumNumberOfCommandLineArguments = 4;
        /// <summary>
        /// Three positional arguments plus at most three switches: /t and /s exclude each other and
        /// duplicates are rejected, so /t or /s, /o: and /n: is the largest valid set.
        /// </summary>
        private const int s_MaximumNumberOfCommandLineArguments = 6;
        /// <summary>
        /// Switches are validated and checked for duplicates on this many leading characters, so
        /// "/o:C:\out" is reduced to "/o".
        /// </summary>
        private const int s_MinimumSwitchWidth = 2;

        private string TrajectoryFile { get; set; }
        private string ImageFolder { get; set; }
        private string FloorFilePath { get; set; }
        /// <summary>
        /// Keeps the enum's default value when neither /t nor /s is given.
        /// </summary>
        private ZebPanoInfo.CameraType SelectedCameraType { get; set; }
        /// <summary>
        /// Stays null when /o: is absent and is passed to the aligner as is.
        /// </summary>
        private string OutputFolder { get; set; }
        private string TrustedStorageFolder { get; set; }

        /// <summary>
        /// Maps each switch to its literal prefix; for prefixes ending in a colon, the rest of the
        /// argument is the parameter.
        /// </summary>
        private static readonly Dictionary<CommandLineArguments, string> s_CommandLineSwitches =
            new Dictionary<CommandLineArguments, string>
            {
                { CommandLineArguments.ThermalCamera, "/t" },
                { CommandLineArguments.TimeSynchedCamera, "/s" },
                { CommandLineArguments.OutputFolder, "/o:" },
                { CommandLineArguments.TrustedStorageFolder, "/n:" }
            };

        /// <summary>
        /// The integer values of the first three members are used as indices into args, so their
        /// order must match the positional argument order.
        /// </summary>
        private enum CommandLineArguments
        {
            TrajectoryFile,
            ImageFolder,
            FloorFilePath,
            ThermalCamera,
            TimeSynchedCamera,
            OutputFolder,
            TrustedStorageFolder
        }

        // ReSharper disable once IdentifierTypo
        static void Main(string[] args)
        {
            PanoTool instance = new PanoTool();

            // Report the binary version and the licensing fingerprint.
            if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
                instance.ProgressUpdater($"Binary version: {AppLicensingProperties.ReleaseDate}");
            instance.ProgressUpdater(
                $"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");

            // Arguments are checked before licensing, so a malformed command line exits without a
            // licence check.
            if (!instance.ParseCommandLine(args))
            {
                // The message is empty because ParseCommandLine has already written the reason to
                // stderr.
                instance.ExitWithError("");
                return;
            }

            if (!instance.CheckLicensing(out string errorMessage))
            {
                instance.ExitWithError($"Cannot process due to licensing issue: {errorMessage}");
                return;
            }

            // Reached only once both parsing and licensing have succeeded.
            if (!instance.PerformProcessing(out errorMessage))
            {
                instance.ExitWithError($"Alignment failure: {errorMessage}");
                return;
            }

            instance.Exit("Image alignment complete.");
        }


        // ReSharper disable once InconsistentNaming
        public PanoTool() : base(new PanoLicensingInfo())
        {
        }

        private bool ParseCommandLine(string[] args)
        {
            // Ensure that no processing is performed unless the command line 
            // contained valid input & output names. 
            if (args == null)
            {
                WriteToStdErr("No parameters specified.");
                return false;
            }

            int numberOfCommandLineArguments = args.Length;

            if (numberOfCommandLineArguments < s_MinimumNumberOfCommandLineArguments
                || numberOfCommandLineArguments > s_MaximumNumberOfCommandLineArguments)
            {
                WriteToStdErr(
                    $"Wrong number of parameters in command line (expected {s_MinimumNumberOfCommandLineArguments}-{s_MaximumNumberOfCommandLineArguments}, got {numberOfCommandLineArguments}).");
                return false;
            }

            // Obtain the trajectory, the image folder and the floor-control file path
            // from the command-line - they are mandatory.
            TrajectoryFile = args[(int)CommandLineArguments.TrajectoryFile];
            ImageFolder = args[(int)CommandLineArguments.ImageFolder];
            FloorFilePath = args[(int)CommandLineArguments.FloorFilePath];

            // Skips the positional arguments; the minimum count minus one equals their number,
            // three.
            IEnumerable<string> optionalCommandLineArguments =
                args.Skip(s_MinimumNumberOfCommandLineArguments - 1);

            // This is a deferred query, so each later ToList, Distinct, Count and Contains call
            // runs it again.
            IEnumerable<string> switches = optionalCommandLineArguments.Select(a => a.Substring(0, s_MinimumSwitchWidth));

            bool errorDetected = false;
            string badSwitchMessage = "";

            // ReSharper disable once AccessToModifiedClosure
            // ReSharper disable once CanBeReplacedWithTryCastAndCheckForNull
            switches.ToList().ForEach(a =>
            {
                // Accepts an argument whose first two characters match any switch's first two
                // characters; the full prefix is checked in the extraction loop below.
                if (s_CommandLineSwitches.Select(s => s.Value.Substring(0, s_MinimumSwitchWidth)).Contains(a)) return;
                badSwitchMessage = $"Unexpected switch ({a}) in command line arguments.";
                errorDetected = true;
            });

            // If an unexpected switch was found, return immediately.
            if (errorDetected)
            {
                WriteToStdErr(badSwitchMessage);
                return false;
            }

            // Duplicates are compared by two-character prefix, so "/o:a" together with "/o:b" is
            // rejected.
            if (switches.Distinct().Count() != switches.Count())
            {
                WriteToStdErr("Duplicate switches in the command line arguments.");
                return false;
            }

            // Selecting a thermal camera OR a time-synched camera are the same thing - 
            // so we can only have one or the other in the command line.
            if (switches.Contains(s_CommandLineSwitches[CommandLineArguments.ThermalCamera])
                && switches.Contains(s_CommandLineSwitches[CommandLineArguments.TimeSynchedCamera]))
            {
                WriteToStdErr("Thermal and time-synched cameras selected.");
                return false;
            }

            // At this point, the switches have been checked for duplicates and general
            // validity; so we can extract them.
            foreach (string arg in optionalCommandLineArguments)
            {
                // Matching here uses the full switch text, so "/ox" passes the two-character check
                // above but matches no entry and is rejected.
                IEnumerable<KeyValuePair<CommandLineArguments, string>> switch_entries =
                    s_CommandLineSwitches.Where(s => arg.StartsWith(s.Value));

                if (switch_entries == null || switch_entries.Count() != 1)
                {
                    WriteToStdErr($"Invalid command line argument {arg}.");
                    return false;
                }

                KeyValuePair<CommandLineArguments, string> currentArgument = switch_entries.Single();

                // For "/n:D:\store" the parameter is "D:\store"; for "/t" it is empty, and for
                // "/tfoo" it is "foo", which the camera cases ignore.
                string parameter = arg.Substring(currentArgument.Value.Length);

                switch (currentArgument.Key)
                {
                    case CommandLineArguments.ThermalCamera:
                        SelectedCameraType = ZebPanoInfo.CameraType.FlirThermal;
                        break;
                    case CommandLineArguments.TimeSynchedCamera:
                        SelectedCameraType = ZebPanoInfo.CameraType.TimeSynched;
                        break;
                    case CommandLineArguments.OutputFolder:
                        OutputFolder = parameter;
                        break;
                    case CommandLineArguments.TrustedStorageFolder:
                        TrustedStorageFolder = parameter;
                        break;
                    default:
                        WriteToStdErr($"Invalid option in command line: {arg}.");
                        return false;
                }
            }

            // The trusted-storage switch must carry a non-empty path; "/n:" on its own stores an
            // empty string and fails here.
            if (string.IsNullOrEmpty(TrustedStorageFolder))
            {
                WriteToStdErr("No trusted storage location specified.");
                return false;
            }
            return true;
        }


        // ReSharper disable once InconsistentNaming
        private bool CheckLicensing(out string errorMessage)
        {
            // Delegates to the base class overload with the release date and returns its result
            // and message unchanged.
            return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
        }

        private bool PerformProcessing(out string errorMessage)
        {
            // Returns Align's result and error message directly, so alignment failures reach Main
            // without further handling.
            return new ZebPanoImageAligner(TrajectoryFile, ImageFolder,
                    FloorFilePath, SelectedCameraType, OutputFolder).Align(out errorMessage);
        }
    }
}
