/*
 * Reads a launch file meant for this tool through the shared UI helper launcher file reader. Once
 * every check passes, it keeps only the file's options, output path and name. The three
 * IsAValidFile overloads all go through Read, which is the only place the properties are set. A
 * failed check yields null, with errorMessage explaining why.
 */
using GarviTor.Connect.UIHelpers;
using GarviTor.Revo.DataProcessing;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.Tools.AdjustToControl.Common.FileHandling
{
    public class A2CLauncherFile
    {
        private const string s_TargetHelperID = "a2c";
        private const string s_AcceptedOutputExtension = "json";

        public A2CLauncherOptions Options { get; private set; }

        public string OutputFilePath { get; private set; }

        public string Name { get; private set; }

        public static bool IsAValidFile(string filePath)
        {
            string _ = null;
            return Read(filePath, out _) != null;
        }

        public static bool IsAValidFile(string filePath, out A2CLauncherFile launchDetails)
        {
            string _ = null;
            return IsAValidFile(filePath, out launchDetails, out _);
        }

        public static bool IsAValidFile(string filePath, out A2CLauncherFile launchDetails, out string errorMessage)
        {
            launchDetails = Read(filePath, out errorMessage);
            return launchDetails != null;
        }

        /// <summary>
        /// Checks run in order: the generic read, then the target helper ID must equal a2c, the
        /// accepted output extensions must include json, the output path must be valid, and finally
        /// the options must validate. Validating the options also fills in their derived scanner
        /// and mount fields, so the returned Options are already resolved.
        /// </summary>
        private static A2CLauncherFile Read(string fileToRead, out string errorMessage)
        {
            A2CLauncherFile launcherFileToReadFrom = new A2CLauncherFile();
            UIHelperLauncherFile<A2CLauncherOptions> uiHelperLauncherFile = UIHelperLauncherFile<A2CLauncherOptions>.Read(fileToRead, out errorMessage);
            if (uiHelperLauncherFile == null)
            {
                return null;
            }

            if (uiHelperLauncherFile.Metadata.TargetHelper != s_TargetHelperID)
            {
                errorMessage = $"UI Helper launch file target ID is '{uiHelperLauncherFile.Metadata.TargetHelper}' and not '{s_TargetHelperID}'.";
                return null;
            }

            if (uiHelperLauncherFile.Metadata.AcceptedOutputExtensions == null || !uiHelperLauncherFile.Metadata.AcceptedOutputExtensions.Contains(s_AcceptedOutputExtension))
            {
                errorMessage = "Accepted output extension should be json.";
                return null;
            }

            if (!FileUtilities.ValidateFilePath(uiHelperLauncherFile.OutputFilePath, "launcher output", ref errorMessage))
            {
                return null;
            }

            if (!A2CLauncherOptions.Validate(uiHelperLauncherFile.Options, out errorMessage))
            {
                return null;
            }

            // Fields are copied only after every check has passed, so no partly filled object is
            // returned.
            launcherFileToReadFrom.Options = uiHelperLauncherFile.Options;
            launcherFileToReadFrom.OutputFilePath = uiHelperLauncherFile.OutputFilePath;
            launcherFileToReadFrom.Name = uiHelperLauncherFile.Metadata.Name;
            return launcherFileToReadFrom;
        }
    }
}
