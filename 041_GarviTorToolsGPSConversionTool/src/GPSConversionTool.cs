/*
 * Converts a GPS trajectory file from one format to another as a licensed console tool. Main
 * creates the tool and passes the arguments to RunCommandLine. RunCommandLine prints the version
 * and licensing fingerprint, then parses the switches into the instance fields. It then configures
 * and checks licensing, and finally hands those fields to a Common.GpsConverter. Each failing step
 * ends the run through ExitWithError and returns, so a later step runs only when every earlier one
 * has succeeded. ParseCommandLine must therefore fill the fields before ProcessData reads them.
 */
using GarviTor.General.ConsoleApplications;
using GarviTor.GPS;
using GarviTor.Licensing.AuthenticatorLicensing;
using McMaster.Extensions.CommandLineUtils;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GarviTor.Tools.GPSConversion.Tool
{
    public class GPSConversionTool : GarviTor.Licensing.Utilities.LicensedConsole
    {
        #region Command Line Parameters

        #region Option switches

        /// <summary>
        /// Each short and long pair is joined with "|" in ParseCommandLine to build one option
        /// template, so either form selects the same option.
        /// </summary>
        public static string s_GpsTrajectoryFileInShortSwitch = "-g";
        public static string s_GpsTrajectoryFileInLongSwitch = "--gpsTrajIn";

        public static string s_GpsTrajectoryFileOutShortSwitch = "-o";
        public static string s_GpsTrajectoryFileOutLongSwitch = "--gpsTrajOut";

        public static string s_GpsDataTypeShortSwitch = "-f";
        public static string s_GpsDataTypeLongSwitch = "--gpsFormat";

        public static string s_EllipsoidalHeightShortSwitch = "-e";
        public static string s_EllipsoidalHeightLongSwitch = "--ellipsoidalHeight";

        public static string s_TrustedStorageShortSwitch = "-n";
        public static string s_TrustedStorageLongSwitch = "--trustedStorage";
        #endregion

        /// <summary>
        /// These are set only by a successful ParseCommandLine and are read afterwards when the
        /// converter is built.
        /// </summary>
        private string m_GpsTrajectoryFileIn;
        private string m_GpsTrajectoryFileOut;
        private GpsDataType m_GpsDataType;
        private bool m_UseEllipsoidalHeight;
        private string m_TrustedStorageFolder;

        #endregion

        public GPSConversionTool() : base(new Common.GPSConversionToolInfo())
        {
        }

        #region Main

        /// <summary>
        /// The main function of the console application
        /// </summary>
        /// <param name="args">Arguments passed to the console application</param>
        static void Main(string[] args)
        {
            GPSConversionTool ConversionTool = new GPSConversionTool();
            ConversionTool.RunCommandLine(args);
        }

        /// <summary>
        /// Parses the command line, checks licensing and processes the data.
        /// </summary>
        /// <param name="args">the args</param>
        private void RunCommandLine(string[] args)
        {
            // Write out the version of the application that is being run.
            if (!string.IsNullOrEmpty(Licensing.AppLicensingProperties.ReleaseDate))
            {
                // The version line is printed only when a release date exists, and it gains "
                // (LicServ3)" when the newer licensing is active. The fingerprint line below is
                // always printed.
                ProgressUpdater($"{Licensing.AppLicensingProperties.AppName} version: {Licensing.AppLicensingProperties.ReleaseDate}" +
                    $"{(Licensing.AppLicensingProperties.LicSrv3Active ? " (LicServ3)" : string.Empty)}");
            }
            ProgressUpdater($"{Licensing.AppLicensingProperties.AppName} licensing fingerprint: {Licensing.Utilities.GeneralLicensing.GetLicensingFingerprint()}");

            //parse command line switches
            if (!this.ParseCommandLine(args, out string errorMessage))
            {
                //can't parse switches
                ExitWithError(errorMessage);
                // Parsing happens before any licensing setup, so a bad command line exits without
                // touching licensing.
                return;
            }

            //configure licensing
            if (Licensing.AppLicensingProperties.LicSrv3Active)
            {
                // These static settings are applied only for the newer licensing, and they must be
                // in place before CheckLicensing runs below.
                AuthenticatorLicensing.ReleaseDate = Licensing.AppLicensingProperties.ReleaseDate;
                AuthenticatorLicensing.PipMode = false;
                AuthenticatorLicensing.ApplicationPackageName = Licensing.AppLicensingProperties.AppName;
                AuthenticatorLicensing.ConfigureNewLicensing(Licensing.AppLicensingProperties.PreOrPost2023AppReleaseDate, Licensing.AppLicensingProperties.AppName);
            }

            //check licensing
            if (this.CheckLicensing(Licensing.AppLicensingProperties.ReleaseDate,
                ref errorMessage, useClassicLicensing: !Licensing.AppLicensingProperties.LicSrv3Active,
                invalidLicenseErrorCode: Licensing.AppLicensingProperties.LicSrv3Active ? LICENSE_STATUS.LicenseOK : LICENSE_STATUS.PLInvalidLicenceKey) == false)
            {
                // The licensing mode follows LicSrv3Active. When it is off, classic licensing is
                // used and PLInvalidLicenceKey is passed as the invalid-license code. When it is
                // on, LicenseOK is passed instead.
                ExitWithError("Cannot process due to licensing issue: " + errorMessage);
                return;
            }

            //try to process the data
            if (!this.ProcessData(out errorMessage))
            {
                //there was a failure, so write out the error messages
                ExitWithError(errorMessage);
                return;
            }

            // This is reached only when parsing, licensing and conversion all succeeded.
            Exit("GPS conversion operation complete.");
        }

        /// <summary>
        /// Parses the command line parameters.
        /// </summary>
        /// <param name="args">An array containing the command line parameters.</param>
        /// <param name="errorMessage"></param>
        /// <returns>True if the command line parameters were parsed successfully.</returns>
        private bool ParseCommandLine(string[] args, out string errorMessage)
        {
            errorMessage = "";
            // A new parser is built on each call, so options from an earlier run cannot carry
            // over.
            CommandLineApplication app = new CommandLineApplication();
            app.HelpOption();

            app.Name = Assembly.GetExecutingAssembly().GetName().Name;
            app.Description = " GPS Conversion Version: " + Assembly.GetExecutingAssembly().TryGetInformationalVersion();

            // IsRequired makes the switch mandatory and its false argument rejects an empty value.
            // The ExistingFile validator rejects a path that does not point to a file.
            var GpsTrajectoryFileInOption = app.Option($"{s_GpsTrajectoryFileInShortSwitch}|{s_GpsTrajectoryFileInLongSwitch} <GPSTrajFileIn>",
                "The input GPS trajectory file to convert.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide the path of the GPS trajectory file to convert.")
                .Accepts(x => x.ExistingFile());

            var GpsTrajectoryFileOutOption = app.Option($"{s_GpsTrajectoryFileOutShortSwitch}|{s_GpsTrajectoryFileOutLongSwitch} <GPSTrajFileOut>",
                "The path of the converted GPS trajectory file to output.", CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide the path of the GPS trajectory file to output.")
                .Accepts(x => x.LegalFilePath());

            // Builds the help text and validation pattern from the known switch names. With the
            // names a, b and c, gpsOptions is "a, b", the help reads "(a, b or c)" and the pattern
            // is "(a|b|c)$".
            var gpsdatatypes = GpsDataTypeOptions.GpsDataTypeCommandLineSwitches;
            var gpsOptions = string.Join(", ", gpsdatatypes.Take(gpsdatatypes.Count - 1));
            var gpsRegex = "(" + string.Join("|", gpsdatatypes) + ")$";

            var GpsDataTypeOption = app.Option($"{s_GpsDataTypeShortSwitch}|{s_GpsDataTypeLongSwitch} <GPSDataType>",
                $"The GPS data type ({gpsOptions} or {gpsdatatypes.Last()}).", CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(gpsRegex));

            // NoValue makes this a plain flag. Its presence is read later with HasValue rather
            // than Value.
            var UseEllipsoidalHeightOption = app.Option($"{s_EllipsoidalHeightShortSwitch}|{s_EllipsoidalHeightLongSwitch} <EllipsoidalHeight>",
                $"Use ellipsoidal height (NMEA only).", CommandOptionType.NoValue);

            var TrustedStorageLocationOption = app.Option($"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>",
                "The location of the licensing trusted storage (legacy licensing only).", CommandOptionType.SingleValue)
                .Accepts(x => x.ExistingDirectory());

            // OnExecute runs only after the switches parse and validate. When help is shown or a
            // validator fails, Execute returns without calling it and gotValues stays false, so
            // the check below treats those cases as a failed parse.
            bool gotValues = false;
            app.OnExecute(() =>
            {
                gotValues = true;
                return 0;
            });

            try
            {
                if (app.Execute(args) != 0
                    || !gotValues)
                {
                    return false;
                }

                // Value returns the text given after the switch; the validators above have already
                // checked it.
                this.m_GpsTrajectoryFileIn = GpsTrajectoryFileInOption.Value();
                this.m_GpsTrajectoryFileOut = GpsTrajectoryFileOutOption.Value();
                try
                {
                    // The output folder is created up front so the converter can write its file.
                    // Any failure here is reported as one fixed message without the exception
                    // details.
                    Directory.CreateDirectory(Path.GetDirectoryName(m_GpsTrajectoryFileOut));
                }
                catch
                {
                    errorMessage = $"Cannot create output folder.";
                    return false;
                }

                // GetGpsDataType maps the switch text onto the GpsDataType enum through its out
                // parameter. A false return stops the run with a message.
                if (!GpsDataTypeOptions.GetGpsDataType(GpsDataTypeOption.Value(), out m_GpsDataType))
                {
                    errorMessage = "Invalid GPS data type.";
                    return false;
                }

                // The flag is true only when the ellipsoidal height switch appears on the command
                // line.
                this.m_UseEllipsoidalHeight = UseEllipsoidalHeightOption.HasValue();
                this.m_TrustedStorageFolder = TrustedStorageLocationOption.Value();

                return true;
            }
            catch (Exception ex)
            {
                // Parse errors such as an unknown switch end up here. The message is written to
                // standard error, and errorMessage stays as the empty string set at the start.
                this.WriteToStdErr("Command Line argument error: " + ex.Message);
                return false;
            }
        }

        #endregion Main

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="errorMessage">Returns an error message if there's a problem.</param>
        private bool ProcessData(out string errorMessage)
        {
            // ProgressUpdater is passed as the converter's progress callback, so its messages
            // appear in the same output as the tool's own.
            var gpsConverter = new Common.GpsConverter(this.m_GpsTrajectoryFileIn, this.m_GpsTrajectoryFileOut, this.m_GpsDataType, this.m_UseEllipsoidalHeight, this.ProgressUpdater);

            // The converter's success flag and error message are returned unchanged to
            // RunCommandLine.
            return gpsConverter.Convert(out errorMessage);
        }
    }
}
