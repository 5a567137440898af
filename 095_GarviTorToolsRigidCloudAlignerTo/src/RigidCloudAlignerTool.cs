/*
 * Runs the command-line tool that aligns two point clouds. Main calls three steps in a fixed
 * order: ParseCommandLine turns the switches into the fields below and an ICPOptions object, then
 * CheckLicensing runs, then ProcessData passes those fields to
 * RigidCloudAlignerProcessor.AlignClouds. If any step returns false, Main calls ExitWithError and
 * returns. Every field keeps the default set at its declaration unless its switch is present. So
 * ParseCommandLine must succeed before ProcessData reads any state.
 */
using McMaster.Extensions.CommandLineUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GarviTor.Licensing;
using GarviTor.Tools.RigidCloudAligner.Common;
using GarviTor.Licensing.Utilities;
using GarviTor.Spatial.ICP;
using GarviTor.General.ConsoleApplications;
using GarviTor.General.Enumerations;

namespace GarviTor.Tools.RigidCloudAligner.Tool
{
  public class RigidCloudAlignerTool : LicensedConsole
  {
    /// <summary>
    /// Path of the JSON cloud description from -j. By the time parsing succeeds, the library has
    /// already checked that it is present, ends in a JSON extension and names an existing file.
    /// </summary>
    private string m_JsonFileIn;

    private double m_VoxelSize = 1.0;
    /// <summary>
    /// Stored as uint, but parsed as an int limited to 1..10000, so the cast in ParseCommandLine
    /// cannot produce a wrapped value.
    /// </summary>
    private uint m_PopulatedThreshold = 50;
    private bool m_UseVoxelOverlap;
    private const string s_JsonFileShortSwitch = "-j";
    private const string s_JsonFileLongSwitch = "--jsonFileIn";
    private const string s_VoxelSizeShortSwitch = "-v";
    private const string s_VoxelSizeLongSwitch = "--voxelSize";
    private const string s_PopulatedThresholdShortSwitch = "-p";
    private const string s_PopulatedThresholdLongSwitch = "--populatedThreshold";
    private const string s_UseVoxelOverlapShortSwitch = "-l";
    private const string s_UseVoxelOverlapLongSwitch = "--useCoarseOverlapInICP";

    /// <summary>
    /// Point count the overlap areas are downsampled to. 0 disables filtering, as the -d help text
    /// states.
    /// </summary>
    private int m_DownsamplingPointCount = RigidCloudAlignerProcessor.DefaultOverlapFilterCount;
    private bool m_WriteOverlapFiles;
    private const string s_DownsamplingShortSwitch = "-d";
    private const string s_DownsamplingLongSwitch = "--downsampling";
    private const string s_WriteOverlapFilesShortSwitch = "-w";
    private const string s_WriteOverlapFilesLongSwitch = "--writeOverlapFiles";

    /// <summary>
    /// Limits -m to these three estimation types. The same list builds both the help text and the
    /// validation regex, so the two stay in step.
    /// </summary>
    private readonly List<EstimationType> s_SelectableRegistrationMethods = new List<EstimationType>() { EstimationType.GICP, EstimationType.ICP, EstimationType.CGICP };
    /// <summary>
    /// Starts as the generalised-ICP preset. The "Default" values printed in the help strings are
    /// read from this object before any switch is applied.
    /// </summary>
    private ICPOptions m_ICPOptions = ICPOptions.CreateDefaultGeneralisedICP();
    private const string s_RegistrationMethodShortSwitch = "-m";
    private const string s_RegistrationMethodLongSwitch = "--registrationMethod";
    private const string s_MaxIterationsShortSwitch = "-i";
    private const string s_MaxIterationsLongSwitch = "--maxIterations";
    private const string s_MaxDistanceErrorShortSwitch = "-e";
    private const string s_MaxDistanceErrorLongSwitch = "--maxDistance";
    private const string s_MaxTranslationStepShortSwitch = "-t";
    private const string s_MaxTranslationStepLongSwitch = "--maxTranslation";
    private const string s_MaxRotationStepShortSwitch = "-a";
    private const string s_MaxRotationStepLongSwitch = "--maxRotation";
    private const string s_MaxSeparationShortSwitch = "-s";
    private const string s_MaxSeparationLongSwitch = "--maxSeparation";
    /// <summary>
    /// -1 means -f was not supplied. A supplied value is range-checked to 1..100, so it can never
    /// equal this marker.
    /// </summary>
    private int m_FinalOverlapPercentage = -1;
    private const string s_FinalOverlapPercentageShortSwitch = "-f";
    private const string s_FinalOverlapPercentageLongSwitch = "--finalOverlapPercent";
    private const string s_ConstraintGuidanceText = "A value of -1 indicates no constraint, 0 indicates no movement permitted at all and a positive value is a limit on the amount of movement allowed.";
    private const string s_XTranslationalConstraintShortSwitch = "-dx";
    private const string s_XTranslationalConstraintLongSwitch = "--xTranslation";
    private const string s_YTranslationalConstraintShortSwitch = "-dy";
    private const string s_YTranslationalConstraintLongSwitch = "--yTranslation";
    private const string s_ZTranslationalConstraintShortSwitch = "-dz";
    private const string s_ZTranslationalConstraintLongSwitch = "--zTranslation";
    private const string s_XRotationalConstraintShortSwitch = "-rx";
    private const string s_XRotationalConstraintLongSwitch = "--xRotation";
    private const string s_YRotationalConstraintShortSwitch = "-ry";
    private const string s_YRotationalConstraintLongSwitch = "--yRotation";
    private const string s_ZRotationalConstraintShortSwitch = "-rz";
    private const string s_ZRotationalConstraintLongSwitch = "--zRotation";

    private string m_TrustedStorageFolder;
    private const string s_TrustedStorageShortSwitch = "-n";
    private const string s_TrustedStorageLongSwitch = "--trustedStorage";

    /// <summary>
    /// Passes the tool's descriptive info object to the licensed console base.
    /// </summary>
    public RigidCloudAlignerTool() : base(new RigidCloudAlignerToolInfo())
    {
    }

    private static void Main(string[] args)
    {
      RigidCloudAlignerTool tool = new RigidCloudAlignerTool();
      if (!tool.ParseCommandLine(args))
      {
        // ParseCommandLine has already written its own errors (or the library printed its
        // validation or help output), so no further message is passed here.
        tool.ExitWithError("");
        return;
      }

      // One errorMessage variable is reused: CheckLicensing fills it first, and ProcessData
      // overwrites it afterwards.
      string errorMessage = "";
      if (!tool.CheckLicensing(out errorMessage))
      {
        // Licensing failures are written to stderr with a prefix, and then the exit happens with
        // an empty message, unlike the processing failure below.
        tool.WriteToStdErr("Cannot process due to licensing issue: " + errorMessage);
        tool.ExitWithError("");
        return;
      }

      // Only runs after both parsing and licensing succeed, so the fields are final by this point.
      if (!tool.ProcessData(out errorMessage))
      {
        tool.ExitWithError(errorMessage);
        return;
      }
    }

    private bool ParseCommandLine(string[] args)
		{
			// The release date is printed only when it is set. The fingerprint line below is
			// always printed, even when the user only asks for help.
			if (!String.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
			{
				var msg = String.Format("Binary version: {0}", AppLicensingProperties.ReleaseDate);
				this.ProgressUpdater(msg);
			}
			var msg2 = String.Format("Binary licensing fingerprint: {0}", GeneralLicensing.GetLicensingFingerprint());
			ProgressUpdater(msg2);
			CommandLineApplication commandLineApplication = new CommandLineApplication();
			// When the help switch is given, the library prints usage and Execute returns 0
			// without running the OnExecute handler. The gotValues check below relies on this.
			commandLineApplication.HelpOption();
			commandLineApplication.Name = Assembly.GetExecutingAssembly().GetName().Name;
			commandLineApplication.Description = " Rigid Cloud Aligner Version: " + ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());
			// IsRequired(false, ...) makes the switch mandatory and rejects empty strings. The two
			// Accepts calls add a JSON-extension regex check and an existing-file check.
			CommandOption jsonFileOption = commandLineApplication.Option(string.Format("{0}|{1} <JSONFileIn>", s_JsonFileShortSwitch, s_JsonFileLongSwitch), "The JSON file defining the cloud details.", CommandOptionType.SingleValue).IsRequired(false, "You must provide the file path of the JSON file defining the cloud details.").Accepts(delegate (McMaster.Extensions.CommandLineUtils.Validation.IOptionValidationBuilder x)
			{
				x.RegularExpression(ConsoleUtilites.JsonFileExtensionRegex);
			})
				.Accepts(delegate (McMaster.Extensions.CommandLineUtils.Validation.IOptionValidationBuilder x)
				{
					x.ExistingFile();
				});
			// A flag with no value. Only its presence matters, and it sets m_UseVoxelOverlap. It
			// cannot be combined with -f.
			CommandOption<bool> useVoxelOverlaplOption = commandLineApplication.Option<bool>(string.Format("{0}|{1}", s_UseVoxelOverlapShortSwitch, s_UseVoxelOverlapLongSwitch), "Use the points from the coarse voxel overlap in the ICP. (Default uses Euclidean overlap/full cloud.)", CommandOptionType.NoValue);
			// Accepts 1..100. If omitted, m_FinalOverlapPercentage stays -1 and the help text says
			// the value is then derived from the coarse overlap.
			CommandOption<int> finalOverlapPercentOption = commandLineApplication.Option<int>(string.Format("{0}|{1} <FinalOverlapPercentage>", s_FinalOverlapPercentageShortSwitch, s_FinalOverlapPercentageLongSwitch), "The estimated final overlap percentage of the two point clouds. If omitted, it will be calculated from the coarse alignment overlap (unless --useCoarseOverlapInICP is defined).", CommandOptionType.SingleValue)
				.Accepts(delegate (McMaster.Extensions.CommandLineUtils.Validation.IOptionValidationBuilder<int> x)
				{
					x.Range(1, 100);
				});
			// 0..10,000,000 points. 0 turns the overlap filtering off.
			CommandOption<int> downsampleOption = commandLineApplication.Option<int>(string.Format("{0}|{1} <OverlapFilterCount>", s_DownsamplingShortSwitch, s_DownsamplingLongSwitch), $"The number of points to downsample the overlap areas to (default {m_DownsamplingPointCount}). Set 0 for no filtering.", CommandOptionType.SingleValue).Accepts(delegate (McMaster.Extensions.CommandLineUtils.Validation.IOptionValidationBuilder<int> x)
			{
				x.Range(0, 10000000);
			});
			// Voxel edge length in metres, accepted between 0.001 and 100.
			CommandOption<double> voxelOption = commandLineApplication.Option<double>(string.Format("{0}|{1} <VoxelSize>", s_VoxelSizeShortSwitch, s_VoxelSizeLongSwitch), $"The size of the sides of the voxel in metres (default {m_VoxelSize}).", CommandOptionType.SingleValue).Accepts(delegate (McMaster.Extensions.CommandLineUtils.Validation.IOptionValidationBuilder<double> x)
			{
				x.Range(0.001, 100.0);
			});
			// Parsed as int so that the library can range-check it to 1..10000 before it is cast
			// to uint.
			CommandOption<int> populatedThresholdOption = commandLineApplication.Option<int>(string.Format("{0}|{1} <PopulatedThreshold>", s_PopulatedThresholdShortSwitch, s_PopulatedThresholdLongSwitch), $"The minimum number of points for a voxel to be classified as populated (default {m_PopulatedThreshold}).", CommandOptionType.SingleValue).Accepts(delegate (McMaster.Extensions.CommandLineUtils.Validation.IOptionValidationBuilder<int> x)
			{
				x.Range(1, 10000);
			});
			// Declared as Option<bool> but held as a plain CommandOption. With NoValue, only
			// HasValue is consulted.
			CommandOption writeOverlapFilesOption = commandLineApplication.Option<bool>(string.Format("{0}|{1} <WriteOverlapFiles>", s_WriteOverlapFilesShortSwitch, s_WriteOverlapFilesLongSwitch), "Write overlap point cloud files.", CommandOptionType.NoValue);
			// The regex built from s_SelectableRegistrationMethods rejects any name outside GICP,
			// ICP and CGICP before Enum.Parse sees it.
			CommandOption registrationMethodOption = commandLineApplication.Option(string.Format("{0}|{1} <RegistrationMethod>", s_RegistrationMethodShortSwitch, s_RegistrationMethodLongSwitch), string.Format("The registration method ({0}). Default \"{1}\".", EnumerationUtilities.NameOptionsText(s_SelectableRegistrationMethods), m_ICPOptions.TransformationEstimation.ToString()), CommandOptionType.SingleValue).Accepts(delegate (McMaster.Extensions.CommandLineUtils.Validation.IOptionValidationBuilder x)
			{
				x.RegularExpression(EnumerationUtilities.NameRegex(s_SelectableRegistrationMethods));
			});
			// Parsed as uint, so negative counts fail to parse. The value is later cast to int for
			// ICPOptions.MaxIterations.
			CommandOption<uint> maxIterationsOption = commandLineApplication.Option<uint>(string.Format("{0}|{1} <MaxIterations>", s_MaxIterationsShortSwitch, s_MaxIterationsLongSwitch), $"The maximum number of iterations to perform. Default {m_ICPOptions.MaxIterations}.", CommandOptionType.SingleValue);
			CommandOption<double> maxDistanceErrorOption = commandLineApplication.Option<double>(string.Format("{0}|{1} <MaxDistanceError>", s_MaxDistanceErrorShortSwitch, s_MaxDistanceErrorLongSwitch), $"The maximum distance error between consecutive iterations. Default {m_ICPOptions.FitnessEpsilon}.", CommandOptionType.SingleValue);
			// Accepted range 0..10. The help text describes this as a squared translation
			// difference.
			CommandOption<double> maxTranslationStepOption = commandLineApplication.Option<double>(string.Format("{0}|{1} <MaxTranslationStep>", s_MaxTranslationStepShortSwitch, s_MaxTranslationStepLongSwitch), $"The maximum (squared) translation difference between consecutive iterations. Default {m_ICPOptions.TranslationEpsilon}.", CommandOptionType.SingleValue).Accepts(delegate (McMaster.Extensions.CommandLineUtils.Validation.IOptionValidationBuilder<double> x)
			{
				x.Range(0.0, 10.0);
			});
			// Accepted range -1..1, unlike the other thresholds, which start at 0.
			CommandOption<double> maxRotationStepOption = commandLineApplication.Option<double>(string.Format("{0}|{1} <MaxRotationStep>", s_MaxRotationStepShortSwitch, s_MaxRotationStepLongSwitch), $"The maximum rotation difference between consecutive iterations. Default {m_ICPOptions.RotationEpsilon}.", CommandOptionType.SingleValue).Accepts(delegate (McMaster.Extensions.CommandLineUtils.Validation.IOptionValidationBuilder<double> x)
			{
				x.Range(-1.0, 1.0);
			});
			// Largest correspondence distance, accepted between 0 and 100.
			CommandOption<double> maxSeparationOption = commandLineApplication.Option<double>(string.Format("{0}|{1} <MaxSeparation>", s_MaxSeparationShortSwitch, s_MaxSeparationLongSwitch), $"The maximum distance between correspondent points in the clouds. Default {m_ICPOptions.MaxCorrespondenceDistance}.", CommandOptionType.SingleValue).Accepts(delegate (McMaster.Extensions.CommandLineUtils.Validation.IOptionValidationBuilder<double> x)
      {
        x.Range(0.0, 100.0);
      });
			// The six constraint switches have no range validator here. Each is parsed as double
			// and stored as float, and any checking happens in HasValidOptions.
			CommandOption<double> xTranslationalConstraintOption = commandLineApplication.Option<double>(string.Format("{0}|{1} <XTranslationalConstraint>", s_XTranslationalConstraintShortSwitch, s_XTranslationalConstraintLongSwitch), "A translational constraint on the x axis. A value of -1 indicates no constraint, 0 indicates no movement permitted at all and a positive value is a limit on the amount of movement allowed.", CommandOptionType.SingleValue);
			CommandOption<double> yTranslationalConstraintOption = commandLineApplication.Option<double>(string.Format("{0}|{1} <YTranslationalConstraint>", s_YTranslationalConstraintShortSwitch, s_YTranslationalConstraintLongSwitch), "A translational constraint on the y axis. A value of -1 indicates no constraint, 0 indicates no movement permitted at all and a positive value is a limit on the amount of movement allowed.", CommandOptionType.SingleValue);
			CommandOption<double> zTranslationalConstraintOption = commandLineApplication.Option<double>(string.Format("{0}|{1} <ZTranslationalConstraint>", s_ZTranslationalConstraintShortSwitch, s_ZTranslationalConstraintLongSwitch), "A translational constraint on the z axis. A value of -1 indicates no constraint, 0 indicates no movement permitted at all and a positive value is a limit on the amount of movement allowed.", CommandOptionType.SingleValue);
			CommandOption<double> xRotationalConstraintOption = commandLineApplication.Option<double>(string.Format("{0}|{1} <XRotationalConstraint>", s_XRotationalConstraintShortSwitch, s_XRotationalConstraintLongSwitch), "A rotational constraint in degrees around the x axis. A value of -1 indicates no constraint, 0 indicates no movement permitted at all and a positive value is a limit on the amount of movement allowed.", CommandOptionType.SingleValue);
			CommandOption<double> yRotationalConstraintOption = commandLineApplication.Option<double>(string.Format("{0}|{1} <YRotationalConstraint>", s_YRotationalConstraintShortSwitch, s_YRotationalConstraintLongSwitch), "A rotational constraint in degrees around the y axis. A value of -1 indicates no constraint, 0 indicates no movement permitted at all and a positive value is a limit on the amount of movement allowed.", CommandOptionType.SingleValue);
			CommandOption<double> zRotationalConstraintOption = commandLineApplication.Option<double>(string.Format("{0}|{1} <ZRotationalConstraint>", s_ZRotationalConstraintShortSwitch, s_ZRotationalConstraintLongSwitch), "A rotational constraint in degrees around the z axis. A value of -1 indicates no constraint, 0 indicates no movement permitted at all and a positive value is a limit on the amount of movement allowed.", CommandOptionType.SingleValue);

			// Must name an existing directory. The path is stored in m_TrustedStorageFolder.
			CommandOption trustedStorageLocationOption = commandLineApplication.Option(string.Format("{0}|{1} <TrustedStorageLocation>", s_TrustedStorageShortSwitch, s_TrustedStorageLongSwitch), "The location of the licensing trusted storage.", CommandOptionType.SingleValue).Accepts(delegate (McMaster.Extensions.CommandLineUtils.Validation.IOptionValidationBuilder x)
			{
				x.ExistingDirectory();
			});

			// Set only when the library actually runs the handler, meaning parsing and validation
			// passed and help was not shown.
			bool gotValues = false;
			commandLineApplication.OnExecute(() =>
			{
				gotValues = true;
				return 0;
			});

			// Parse failures raised by Execute, or by Enum.Parse below, land in the catch block,
			// which reports the message and returns false.
			try
			{
				// A non-zero result means an option validator failed, and the library has already
				// printed the reason.
				if (commandLineApplication.Execute(args) != 0)
				  return false;

				if (!gotValues)
				  return false;

				// No null check is needed, because the option is required and non-empty once
				// Execute returns 0.
				m_JsonFileIn = jsonFileOption.Value();
				if (voxelOption.HasValue())
				  m_VoxelSize = voxelOption.ParsedValue;

				if (populatedThresholdOption.HasValue())
							m_PopulatedThreshold = (uint)populatedThresholdOption.ParsedValue;
				if (useVoxelOverlaplOption.HasValue())
							m_UseVoxelOverlap = true;

				if (downsampleOption.HasValue())
				  m_DownsamplingPointCount = downsampleOption.ParsedValue;

				if (writeOverlapFilesOption.HasValue())
				  m_WriteOverlapFiles = true;

				// Choosing GICP keeps the preset from the field initialiser. Any other method
				// replaces m_ICPOptions with a fresh ICPOptions that sets only
				// TransformationEstimation. This must run before the per-field overrides below, or
				// they would be discarded. For example, "-m ICP -i 50" first builds new ICP
				// options and then sets MaxIterations to 50.
				if (registrationMethodOption.HasValue() && (EstimationType)Enum.Parse(typeof(EstimationType), registrationMethodOption.Value()) != EstimationType.GICP)
				  m_ICPOptions = new ICPOptions() { TransformationEstimation = (EstimationType)Enum.Parse(typeof(EstimationType), registrationMethodOption.Value()) };

				// Each override below changes only the fields whose switches were given. Every
				// other field keeps the value from whichever ICPOptions object was chosen above.
				if (maxIterationsOption.HasValue())
				  m_ICPOptions.MaxIterations = (int)maxIterationsOption.ParsedValue;

				if (maxDistanceErrorOption.HasValue())
				  m_ICPOptions.FitnessEpsilon = maxDistanceErrorOption.ParsedValue;

				if (maxTranslationStepOption.HasValue())
				  m_ICPOptions.TranslationEpsilon = maxTranslationStepOption.ParsedValue;

				if (maxRotationStepOption.HasValue())
				  m_ICPOptions.RotationEpsilon = maxRotationStepOption.ParsedValue;

				if (maxSeparationOption.HasValue())
				  m_ICPOptions.MaxCorrespondenceDistance = maxSeparationOption.ParsedValue;

				// m_UseVoxelOverlap was set earlier in this method, so the conflict check sees a
				// -l given anywhere on the command line.
				if (finalOverlapPercentOption.HasValue())
				{
				  if (m_UseVoxelOverlap == true)
				  {
					WriteToStdErr("Cannot define --finalOverlapPercent and --useCoarseOverlapInICP.");
					return false;
				  }

				  m_FinalOverlapPercentage = finalOverlapPercentOption.ParsedValue;
				}

                // Narrowed from double to float on assignment. A value absent from the command
                // line leaves the ICPOptions default unchanged.
                if (xTranslationalConstraintOption.HasValue())
                    m_ICPOptions.TranslationXConstraint = (float)xTranslationalConstraintOption.ParsedValue;
                if (yTranslationalConstraintOption.HasValue())
                    m_ICPOptions.TranslationYConstraint = (float)yTranslationalConstraintOption.ParsedValue;
                if (zTranslationalConstraintOption.HasValue())
                    m_ICPOptions.TranslationZConstraint = (float)zTranslationalConstraintOption.ParsedValue;
                if (xRotationalConstraintOption.HasValue())
                    m_ICPOptions.RotationAroundXConstraint = (float)xRotationalConstraintOption.ParsedValue;
                if (yRotationalConstraintOption.HasValue())
                    m_ICPOptions.RotationAroundYConstraint = (float)yRotationalConstraintOption.ParsedValue;
                if (zRotationalConstraintOption.HasValue())
                    m_ICPOptions.RotationAroundZConstraint = (float)zRotationalConstraintOption.ParsedValue;

                // Value() gives null when -n is absent.
                m_TrustedStorageFolder = trustedStorageLocationOption.Value();

                // Validates the combined options after every override is applied, so it catches
                // inconsistent combinations that no single validator can see.
                if (!m_ICPOptions.HasValidOptions(out string errorMessage))
				  {
					WriteToStdErr($"Command Line argument error: " + errorMessage);
					return false;
				  }

				return (true);
			}
			catch (Exception e)
			{
				// Any exception thrown during parsing becomes a false result with its message on
				// stderr, instead of ending the process.
				WriteToStdErr("Command Line argument error: " + e.Message);
				return false;
			}
		}

    /// <summary>
    /// Delegates to the base-class overload, supplying the build's release date.
    /// </summary>
    private bool CheckLicensing(out string errorMessage)
    {
      return (CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage));
    }

    /// <summary>
    /// Builds the processor from the parsed fields and passes WriteToStdOut as its output callback.
    /// Success and the error message come straight from AlignClouds.
    /// </summary>
    private bool ProcessData(out string errorMessage)
    {
      return new RigidCloudAlignerProcessor(m_JsonFileIn, m_VoxelSize, m_PopulatedThreshold,
        m_UseVoxelOverlap, m_DownsamplingPointCount, m_ICPOptions, m_FinalOverlapPercentage, m_WriteOverlapFiles, WriteToStdOut).AlignClouds(out errorMessage);
    }
  }
}
