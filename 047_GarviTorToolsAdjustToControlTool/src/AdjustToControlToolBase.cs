/*
 * An abstract base for adjust-to-control console tools: it adds the control-matching command-line
 * options to the static-point-finder tool it derives from, and then runs an
 * AdjustToControlProcessor on the result. The constructor registers the options.
 * ParseCommandLineArguments runs the base parse and then copies each supplied value into a field.
 * CheckScannerTypeAndParseMountDetails must run after that parse, because it reads the .garvitor
 * path. ProcessData builds the processor in one of two ways, depending on whether a survey file
 * was given as input. It then calls the overridable pre-check, the matching step when it applies,
 * and the overridable post-survey hook, in that order.
 */
using GarviTor.DataFiles.Files;
using GarviTor.DotGarviTorUtilities;
using GarviTor.General.ConsoleApplications;
using GarviTor.General.Enumerations;
using GarviTor.General.Extensions;
using GarviTor.Hardware.Mounts;
using GarviTor.Licensing.Utilities;
using GarviTor.Tools.AdjustToControl.Common;
using GarviTor.Types;
using McMaster.Extensions.CommandLineUtils;
using System;

namespace GarviTor.Tools.AdjustToControl.ToolCommon {
  /// <summary>
  /// Subclasses share the protected file paths, m_MountDetails and m_Processor, and can extend
  /// processing through PreprocessingCheck and PostSurveyFileProcessing.
  /// </summary>
  public abstract class AdjustToControlToolBase : StaticPointFinderToolBase {
    #region constructors/destructor

    /// <summary>
    /// Each Accepts call adds a further validator, so a value must pass all of them; for example, a
    /// .garvitor path must match the extension pattern and also exist.
    /// </summary>
    public AdjustToControlToolBase(ApplicationLicenceInfo applicationLicenceInfo)
      : base(applicationLicenceInfo) {
      // NB not required for admin or spatial surveys
      m_ControlPointsFileOption = m_CommandLineParser.Option(
        $"{s_ControlPointFileInShortSwitch}|{s_ControlPointFileInLongSwitch} <ControlPointFileIn>",
        "[Optional]: The control point file.",
        CommandOptionType.SingleValue).Accepts(v => v.ExistingFile());
      // The pattern accepts only an all-lower-case or all-upper-case extension, so "scan.garvitor"
      // passes but "scan.Garvitor" is rejected.
      m_DotGarvitorFileOption = m_CommandLineParser.Option(
        $"{s_DotGarvitorFileInShortSwitch}|{s_DotGarvitorFileInLongSwitch} <DotGarvitorFileIn>",
        "The .garvitor scan file.",
        CommandOptionType.SingleValue).Accepts(v => v.RegularExpression(".*\\.(garvitor|GARVITOR)$")
      ).Accepts(v => v.ExistingFile());
      m_DiagnosticsFileOption = m_CommandLineParser.Option(
        $"{s_DiagnosticsFileInShortSwitch}|{s_DiagnosticsFileInLongSwitch} <DiagnosticsFileIn>",
        "[Optional]: The diagnostics file containing user event reference points.",
        CommandOptionType.SingleValue).Accepts(v => v.RegularExpression(ConsoleUtilites.TextFileExtensionRegex)
      ).Accepts(v => v.ExistingFile());

      m_A2CConfigOutputFileOption = m_CommandLineParser.Option(
        $"{s_A2CConfigToolOutputFileShortSwitch}|{s_A2CConfigToolOutputFileLongSwitch} <ConfigToolFileIn>",
        "[Optional]: The output file from the A2C Configuration Tool.",
        CommandOptionType.SingleValue).Accepts(v => v.RegularExpression(ConsoleUtilites.JsonFileExtensionRegex)
      ).Accepts(v => v.ExistingFile());

      // m_MountDetails is created by its field initializer before this body runs, so it can
      // register its own scanner, mount, monopod-height and offset options here; these options
      // have only short switches.
      m_MountDetails.ConfigureCommandLineOptions(m_CommandLineParser, s_ScannerTypeShortSwitch, s_MountTypeShortSwitch,
        s_MonopodHeightShortSwitch, s_XOffsetShortSwitch, s_YOffsetShortSwitch, s_ZOffsetShortSwitch);

      m_MatchThresholdOption = m_CommandLineParser.Option<double>(
        $"{s_MatchThresholdShortSwitch}|{s_MatchThresholdLongSwitch} <MatchThreshold>",
        "[Optional]: Point separation (m) differences must be below this for matching. Recommended 0.5.",
        CommandOptionType.SingleValue).Accepts(v => v.Range(0.01, 10.0));

      m_ExpectedControlPointsOption = m_CommandLineParser.Option<int>(
        $"{s_ExpectedControlPointsShortSwitch}|{s_ExpectedControlPointsLongSwitch} <ExpectedControlPoints>",
        "[Optional]: The number of expected control points. If this is defined, additional matching is performed after the first search.",
        CommandOptionType.SingleValue).Accepts(v => v.Range(3, 500));

      m_MaxFinalSeparationOption = m_CommandLineParser.Option<double>(
        $"{s_MaxFinalSeparationShortSwitch}|{s_MaxFinalSeparationLongSwitch} <MaxFinalSeparation>",
        "[Optional]: Distances (m) between matches must be below this for inclusion in survey file. ",
        CommandOptionType.SingleValue).Accepts(v => v.Range(0.1, 10.0));

      m_MinimumCPsCommandOption = m_CommandLineParser.Option<int>(
        $"{s_MinimumControlPointsShortSwitch}|{s_MinimumControlPointsLongSwitch} <MinimumControlPointCount>",
        "[Optional]: The minimum number of control points that must be present.",
        CommandOptionType.SingleValue).Accepts(v => v.Range(3, 100));

      m_SurveyFileFileOption = m_CommandLineParser.Option(
        $"{s_SurveyFileOutShortSwitch}|{s_SurveyFileOutLongSwitch} <SurveyFileOut>",
        "[Optional]: The path of the survey file to write.",
        CommandOptionType.SingleValue).Accepts(v => v.LegalFilePath());

      m_PointCloudFileOption = m_CommandLineParser.Option(
        $"{s_PointCloudFileShortSwitch}|{s_PointCloudFileLongSwitch} <PointCloudFileIn>",
        "[Optional]: The scan point cloud file to process.",
        CommandOptionType.SingleValue).Accepts(v => v.RegularExpression(".*\\.(laz|LAZ)$")
      ).Accepts(v => v.ExistingFile());

      // The help text is built once, here, so it shows whatever m_EnvironmentType holds at
      // construction: the enum's default value, because the field has no initializer.
      m_EnvironmentTypeOption = m_CommandLineParser.Option(
        $"{s_EnvironmentTypeShortSwitch}|{s_EnvironmentTypeLongSwitch} <EnvironmentType>",
        $"The processing environment (default '{m_EnvironmentType}').",
        CommandOptionType.SingleValue).Accepts(v => v.RegularExpression(EnumerationUtilities.NameRegex<EnvironmentType>()));

    }
    #endregion

    #region public and protected functions
    protected override bool ParseCommandLineArguments(string[] args) {
      if (!base.ParseCommandLineArguments(args)) {
        return false;
      }
      // Value() gives null for an option that was not supplied, so every file-path field below may
      // be null after parsing.
      m_PointCloudFileIn = m_PointCloudFileOption.Value();
      m_ControlPointsFileIn = m_ControlPointsFileOption.Value();
      m_DotGarvitorFileIn = m_DotGarvitorFileOption.Value();
      m_DiagnosticsFileIn = m_DiagnosticsFileOption.Value();
      m_A2CConfigOutputFileIn = m_A2CConfigOutputFileOption.Value();

      // The HasValue guards leave the nullable fields null when an option is absent, so the
      // processor can tell "not given" apart from a parsed number.
      if (m_MatchThresholdOption.HasValue()) {
        m_MatchThreshold = m_MatchThresholdOption.ParsedValue;
      }
      if (m_ExpectedControlPointsOption.HasValue()) {
        // This cast cannot wrap, because the option's validator only lets through 3 to 500.
        m_ExpectedControlPoints = (uint)m_ExpectedControlPointsOption.ParsedValue;
      }
      if (m_MaxFinalSeparationOption.HasValue()) {
        m_MaxFinalSeparation = m_MaxFinalSeparationOption.ParsedValue;
      }
      m_SurveyFileOut = m_SurveyFileFileOption.Value();
      if (m_MinimumCPsCommandOption.HasValue()) {
        // Likewise, the range 3 to 100 keeps this cast non-negative.
        m_MinimumControlPoints = (uint)m_MinimumCPsCommandOption.ParsedValue;
      }

      // The enum-name regex has already checked the text; if TryParse still fails, the default
      // environment type is kept rather than reporting an error.
      if (m_EnvironmentTypeOption.HasValue() &&
        Enum.TryParse(m_EnvironmentTypeOption.Value(), out EnvironmentType environmentType)
      ) {
        m_EnvironmentType = environmentType;
      }
      return true;
    }

    /// <summary>
    /// Callers must run this after ParseCommandLineArguments, as it needs m_DotGarvitorFileIn to be
    /// set.
    /// </summary>
    protected void CheckScannerTypeAndParseMountDetails() {
      // A non-None value here means the scanner type was given on the command line.
      ScannerType scannerType = m_MountDetails.ScannerType;

      // The .garvitor file is only consulted when no scanner type was given on the command line,
      // so an explicit type always wins. A failed read leaves scannerType as None.
      if (scannerType == ScannerType.None &&
        !string.IsNullOrEmpty(m_DotGarvitorFileIn) &&
        DGSReader.GetScannerType(m_DotGarvitorFileIn, out scannerType, out string _)
      ) {
        WriteToStdOut($"Scanner type from .garvitor file is {scannerType.Description()}.");
      }
      // The resolved type is passed on even when it is still None, so MountDetails decides what a
      // missing scanner type means.
      m_MountDetails.ParseCommandLineOptions(scannerType);
    }
    protected override bool ProcessData(out string errorMessage) {
      // A survey file given as input means matching has already happened, so control-point
      // matching is skipped; when m_SurveyFileIn is null or empty, the full matching path is
      // taken.
      bool noControlPointMatching = !string.IsNullOrEmpty(m_SurveyFileIn);
      if (!noControlPointMatching) {
        // The matching constructor takes every matching parameter, including the nullable
        // thresholds and counts that are left null when their options were not supplied.
        m_Processor = new AdjustToControlProcessor(m_ZebTrajectoryFileIn, m_ControlPointsFileIn, m_DotGarvitorFileIn,
          m_DiagnosticsFileIn, m_MountDetails, m_VelocityThreshold, m_MinimumStaticDurationS, m_MatchThreshold,
          m_ExpectedControlPoints, m_RemoveDuplicates, m_MaxFinalSeparation, m_MinimumControlPoints, m_SurveyFileOut,
          m_PointCloudFileIn, m_EnvironmentType, WriteToStdOut);
      } else {
        // NB at this point we have a reference point file
        m_Processor = new AdjustToControlProcessor(m_ZebTrajectoryFileIn, m_MountDetails, m_PointCloudFileIn,
          m_SurveyFileIn, m_ReferencePointType, m_EnvironmentType, WriteToStdOut);
      }

      // This check runs after the processor exists, so an override can use m_Processor; a failure
      // stops processing before any survey file is produced.
      if (!PreprocessingCheck(out errorMessage)) {
        return false;
      }
      if (!noControlPointMatching) {
        // Match statistics are written only after ProduceSurveyFile succeeds; on failure, its
        // error message is returned unchanged.
        if (!m_Processor.ProduceSurveyFile(out errorMessage)) {
          return false;
        }
        m_Processor.WriteMatchStatistics();
      }

      // Both paths reach this hook, so an override sees either the freshly produced survey file or
      // the one that was supplied.
      return PostSurveyFileProcessing(out errorMessage);
    }

    /// <summary>
    /// This can be overridden to perform checks before the main processing
    /// </summary>
    /// <param name="errorMessage"></param>
    /// <returns></returns>
    protected virtual bool PreprocessingCheck(out string errorMessage) {
      // The default implementation always passes, with an empty message.
      errorMessage = "";
      return true;
    }

    /// <summary>
    /// This can be overridden to continue processing with information from the survey file
    /// </summary>
    /// <param name="errorMessage"></param>
    /// <returns></returns>
    protected virtual bool PostSurveyFileProcessing(out string errorMessage) {
      // The default implementation does nothing and reports success.
      errorMessage = "";
      return true;
    }


    #endregion

    #region members

    /// <summary>
    /// Raw scan DGS file path
    /// </summary>
    protected string m_DotGarvitorFileIn;

    /// <summary>
    /// This may be empty on input
    /// </summary>
    protected string m_A2CConfigOutputFileIn;

    /// <summary>
    /// The survey file for spatial surveys.
    /// </summary>
    protected string m_SurveyFileIn;

    /// <summary>
    /// These option handles are kept after construction so that ParseCommandLineArguments can read
    /// their values.
    /// </summary>
    private readonly CommandOption m_PointCloudFileOption;
    private readonly CommandOption m_ControlPointsFileOption;
    private readonly CommandOption m_DotGarvitorFileOption;
    private readonly CommandOption m_DiagnosticsFileOption;
    private readonly CommandOption m_A2CConfigOutputFileOption;
    private string m_PointCloudFileIn;
    private string m_ControlPointsFileIn;
    private string m_DiagnosticsFileIn;
    /// <summary>
    /// Null means the option was not supplied; when set, the value lies in 0.01 to 10.0 metres.
    /// </summary>
    private double? m_MatchThreshold;
    private readonly CommandOption<double> m_MatchThresholdOption;
    /// <summary>
    /// When set, this is 3 to 500; the option's help says it turns on extra matching after the
    /// first search.
    /// </summary>
    private uint? m_ExpectedControlPoints;
    private readonly CommandOption<int> m_ExpectedControlPointsOption;
    /// <summary>
    /// When set, this is 0.1 to 10.0 metres.
    /// </summary>
    private double? m_MaxFinalSeparation;
    private readonly CommandOption<double> m_MaxFinalSeparationOption;
    private readonly CommandOption m_SurveyFileFileOption;
    private string m_SurveyFileOut;

    /// <summary>
    /// When set, this is 3 to 100.
    /// </summary>
    private uint? m_MinimumControlPoints;
    private readonly CommandOption<int> m_MinimumCPsCommandOption;
    private readonly CommandOption m_EnvironmentTypeOption;
    /// <summary>
    /// This holds the enum's default value unless a valid name is given with -et or
    /// --environmentType.
    /// </summary>
    private EnvironmentType m_EnvironmentType;


    /// <summary>
    /// This is initialised at its declaration because the constructor uses it before any other
    /// setup.
    /// </summary>
    protected MountDetails m_MountDetails = new MountDetails();
    /// <summary>
    /// This is passed to the processor only on the path where a survey file is supplied.
    /// </summary>
    protected ReferencePointType m_ReferencePointType = ReferencePointType.Edit;
    protected AdjustToControlProcessor m_Processor;
    /// <summary>
    /// The short and long switch pairs are joined as "short|long" when each option is registered.
    /// </summary>
    private const string s_PointCloudFileShortSwitch = "-p";
    private const string s_PointCloudFileLongSwitch = "--pointcloudIn";
    private const string s_ControlPointFileInShortSwitch = "-c";
    private const string s_ControlPointFileInLongSwitch = "--controlPointsIn";
    private const string s_DotGarvitorFileInShortSwitch = "-g";
    private const string s_DotGarvitorFileInLongSwitch = "--dotGarvitorIn";
    private const string s_DiagnosticsFileInShortSwitch = "-di";
    private const string s_DiagnosticsFileInLongSwitch = "--diagnosticsFileIn";
    private const string s_A2CConfigToolOutputFileShortSwitch = "-w";
    private const string s_A2CConfigToolOutputFileLongSwitch = "--configToolFileIn";
    /// <summary>
    /// The mount-related options have short switches only, passed to
    /// MountDetails.ConfigureCommandLineOptions.
    /// </summary>
    private const string s_ScannerTypeShortSwitch = "-t";
    private const string s_MountTypeShortSwitch = "-mt";
    private const string s_MatchThresholdShortSwitch = "-u";
    private const string s_MatchThresholdLongSwitch = "--matchThreshold";
    private const string s_ExpectedControlPointsShortSwitch = "-e";
    private const string s_ExpectedControlPointsLongSwitch = "--expectedControlPoints";
    private const string s_MaxFinalSeparationShortSwitch = "-q";
    private const string s_MaxFinalSeparationLongSwitch = "--maxFinalSeparation";
    private const string s_MonopodHeightShortSwitch = "-mh";
    private const string s_XOffsetShortSwitch = "-x";
    private const string s_YOffsetShortSwitch = "-y";
    private const string s_ZOffsetShortSwitch = "-z";
    private const string s_SurveyFileOutShortSwitch = "-s";
    private const string s_SurveyFileOutLongSwitch = "--surveyFileOut";
    private const string s_MinimumControlPointsShortSwitch = "-m";
    private const string s_MinimumControlPointsLongSwitch = "--minimumControlPointCount";
    private const string s_EnvironmentTypeShortSwitch = "-et";
    private const string s_EnvironmentTypeLongSwitch = "--environmentType";


    #endregion
  }
}
