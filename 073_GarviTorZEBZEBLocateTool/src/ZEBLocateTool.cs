/*
 * Reads GPS integration settings from the command line and passes them to a GPS integrator that
 * works on a trajectory and point cloud. The constructor registers the extra options on the
 * inherited m_CommandLineApplication. Main builds the tool and hands the arguments to
 * RunConsoleTool. GetValuesFromCommandLine lets the base class read its own values first, then
 * copies the parsed options into the protected properties. CreateIntegrator reads those
 * properties, so it depends on GetValuesFromCommandLine having run and succeeded first.
 */
using System.Linq;
using McMaster.Extensions.CommandLineUtils;
using GarviTor.DotSpatial.Utilities.Projections;
using GarviTor.GPS;
using GarviTor.ZEB.GPSIntegration;
using GarviTor.ZEB.GPSIntegration.Common;
using GarviTor.ZEB.ZEBLocate.Tool.Common;

namespace GarviTor.ZEB.ZEBLocate.Tool
{
    /// <summary>
    /// Program to call the GPS integration
    /// </summary>
    public class ZEBLocateTool : ZEBLocateToolBase
    {
        /// <summary>
        /// Each short and long switch pair is joined with "|" in the constructor to form the option
        /// template, so changing a string here changes what users type on the command line.
        /// </summary>
        public static string s_GpsAccuracyShortSwitch = "-t";
        public static string s_GpsAccuracyLongSwitch = "--gpsAccuracy";
        public static string s_EpsgCodeShortSwitch = "-e";
        public static string s_EpsgCodeLongSwitch = "--epsgCode";
        public static string s_GpsDataTypeShortSwitch = "-f";
        public static string s_GpsDataTypeLongSwitch = "--gpsFormat";
        public static string s_EllipsoidalHeightShortSwitch = "-l";
        public static string s_EllipsoidalHeightLongSwitch = "--ellipsoidalHeight";
        public static string s_AdditionalEllipsoidalHeightShortSwitch = "-a";
        public static string s_AdditionalEllipsoidalHeightLongSwitch = "--additionalHeight";

        /// <summary>
        /// The registered options are kept so that GetValuesFromCommandLine can read their parsed
        /// values once the command line has been processed.
        /// </summary>
        private CommandOption<double> m_GpsAccuracyCommandOption;
        private CommandOption<int> m_EpsgCodeCommandOption;
        private CommandOption m_GpsDataTypeCommandOption;
        private CommandOption m_EllipsoidalHeightCommandOption;
        private CommandOption<double> m_AdditionalHeightCommandOption;

        #region Public Interface

        /// <summary>
        /// The accuracy threshold for the GPS data
        /// </summary>
        protected double? GpsAccuracy { get; private set; }

        /// <summary>
        /// The destination co-ordinate system EPSG code
        /// </summary>
        protected int EpsgCode { get; private set; }

        /// <summary>
        /// The GPS data type
        /// </summary>
        protected string? GpsDataType { get; private set; }

        /// <summary>
        /// Use ellipsoidal height for NMEA data
        /// </summary>
        protected bool UseEllipsoidalHeight { get; private set; }

        /// <summary>
        /// Additional height offset for NMEA data
        /// </summary>
        protected double? AdditionalHeight { get; private set; }

        #endregion Public Interface

        /// <summary>
        /// The base constructor has to run first, because every option below is added to the
        /// inherited m_CommandLineApplication.
        /// </summary>
        public ZEBLocateTool()
            : base()
        {
            // Gps Accuracy threshold (optional)
            m_GpsAccuracyCommandOption = m_CommandLineApplication.Option<double>(
                $"{s_GpsAccuracyShortSwitch}|{s_GpsAccuracyLongSwitch} <GPSAccuracy>",
                "The maximum threshold for the GPS accuracy value.",
                CommandOptionType.SingleValue);

            // EPSG Code (required)
            m_EpsgCodeCommandOption = m_CommandLineApplication.Option<int>(
                $"{s_EpsgCodeShortSwitch}|{s_EpsgCodeLongSwitch} <EPSGCode>",
                "The EPSG code of the required co-ordinate system.",
                CommandOptionType.SingleValue)
                .IsRequired(false, "You must provide an EPSG code for the required coordinate system.");

            // GPS Data Type (optional)
            var allSwitches = GpsProcessingOptions.GpsDataTypeCommandLineSwitches;
            // The help text lists every switch except the last one, separated by commas, and adds
            // the last after "or". For example, the switches A, B and C give "(A, B or C)".
            var otherSwitches = string.Join(", ", allSwitches.Take(allSwitches.Count - 1));
            var lastSwitch = allSwitches.Last();
            // The switches are joined into one alternation and anchored only at the end with "$",
            // for example "(A|B|C)$". The switch strings are inserted without escaping, so any
            // regex metacharacters in them are read as regex syntax.
            var regEx = "(" + string.Join("|", allSwitches) + ")$";
            m_GpsDataTypeCommandOption = m_CommandLineApplication.Option(
                $"{s_GpsDataTypeShortSwitch}|{s_GpsDataTypeLongSwitch} <GPSDataType>",
                $"The GPS data type ({otherSwitches} or {lastSwitch}).",
                CommandOptionType.SingleValue)
                .Accepts(x => x.RegularExpression(regEx));

            // Use ellipsoidal height (NMEA only)
            m_EllipsoidalHeightCommandOption = m_CommandLineApplication.Option(
                $"{s_EllipsoidalHeightShortSwitch}|{s_EllipsoidalHeightLongSwitch} <EllipsoidalHeight>",
                "Use ellipsoidal height (NMEA only).",
                CommandOptionType.NoValue);

            // Additional ellipsoidal height offset (NMEA only)
            m_AdditionalHeightCommandOption = m_CommandLineApplication.Option<double>(
                $"{s_AdditionalEllipsoidalHeightShortSwitch}|{s_AdditionalEllipsoidalHeightLongSwitch} <AdditionalEllipsoidalHeight>",
                "Additional ellipsoidal height (NMEA only).",
                CommandOptionType.SingleValue);
        }

        /// <summary>
        /// Main entry point into the console application.
        /// </summary>
        /// <param name="args">The command line arguments</param>
        static void Main(string[] args)
        {
            // The constructor registers all the options before RunConsoleTool receives the
            // arguments.
            var programToRun = new ZEBLocateTool();
            programToRun.RunConsoleTool(args);
        }

        /// <inheritdoc/>
        protected override bool GetValuesFromCommandLine(out string errorMessage)
        {
            // Get the individual values
            if (!base.GetValuesFromCommandLine(out errorMessage))
            {
                // If the base values fail, none of this tool's values are read, and the base's
                // error message is returned.
                return false;
            }
            // If -t is not given, GpsAccuracy stays null and the null is passed on as the
            // threshold.
            if (m_GpsAccuracyCommandOption.HasValue())
            {
                GpsAccuracy = m_GpsAccuracyCommandOption.ParsedValue;
            }
            // EPSG code
            EpsgCode = m_EpsgCodeCommandOption.ParsedValue;
            // Only a code that passes the Projecting check is accepted. Otherwise the run fails
            // with a fixed message.
            if (!Projecting.IsEpsgCodeRecognised(EpsgCode))
            {
                errorMessage = "EPSG code not recognised.";
                return false;
            }

            // GPS Data Type
            GpsDataType = m_GpsDataTypeCommandOption.Value();

            // Use ellipsoidal height
            UseEllipsoidalHeight = m_EllipsoidalHeightCommandOption.HasValue();
            // The extra height is read only when -l is also present. If -a is given alone, it is
            // ignored and AdditionalHeight stays null.
            if (UseEllipsoidalHeight && m_AdditionalHeightCommandOption.HasValue())
            {
                AdditionalHeight = m_AdditionalHeightCommandOption.ParsedValue;
            }

            // errorMessage keeps whatever the successful base call set.
            return true;
        } //method: GetValuesFromCommandLine

        /// <inheritdoc/>
        protected override GpsIntegrationBase CreateIntegrator()
        {
            // Without -f the GPS data type stays the processing options' default.
            if (!string.IsNullOrEmpty(GpsDataType) && GpsDataTypeOptions.GetGpsDataType(GpsDataType, out GpsDataType gpsDataType))
            {
                // If the data type string does not map through GpsDataTypeOptions, no error is
                // raised and the existing GpsDataType setting is left unchanged.
                ProcessingOptions.GpsDataType = gpsDataType;
            }
            // Nullable values are passed through unchanged, so a null accuracy or height reaches
            // the integrator as null.
            ProcessingOptions.GpsAccuracyThreshold = GpsAccuracy;
            ProcessingOptions.EpsgCode = EpsgCode;
            ProcessingOptions.UseEllipsoidalHeight = UseEllipsoidalHeight;
            ProcessingOptions.AdditionalHeight = AdditionalHeight;

            // The integrator gets the file paths and calibration held by the base class, together
            // with the ProcessingOptions updated above.
            return new ZebGpsIntegrator(ZebTrajectoryFile, GpsTrajectoryFile, PointCloudFile, OutputPointCloudFile, CalibrationInfo, ProcessingOptions);
        } //method: CreateIntegrator
    } //class: ZEBLocateTool
}
