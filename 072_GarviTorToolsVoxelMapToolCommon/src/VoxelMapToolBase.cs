/*
 * Provides a shared base for voxel-map console tools: it builds a command-line parser, registers
 * the common voxel options, and runs a fixed sequence of parse, licence check, processing and
 * exit. A derived class must call ConfigureCommandLineParser before RunCommandLine, because
 * parsing reads the option fields that method assigns. Parsed values land in protected properties
 * that the subclass's ProcessData then reads, and ParseOtherProperties lets the subclass pull in
 * its own options. A failing step reports through ExitWithError and the later steps are skipped.
 */
using GarviTor.General.ConsoleApplications;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.Spatial;
using GarviTor.Tools.VoxelChangeMap.Common;
using McMaster.Extensions.CommandLineUtils;
using System;
using System.Globalization;
using System.Reflection;




namespace GarviTor.Tools.VoxelMap.ToolCommon
{
  public abstract class VoxelMapToolBase : LicensedConsole
  {
    // Command line switches
    private const string s_ExtentsShortSwitch = "-e";
    private const string s_ExtentsLongSwitch = "--extents";
    private const string s_CubeSizeShortSwitch = "-m";
    private const string s_CubeSizeLongSwitch = "--cubeSize";
    private const string s_PopulatedThresholdShortSwitch = "-p";
    private const string s_PopulatedThresholdLongSwitch = "--populatedThreshold";
    private const string s_ClassifiedOutputFileShortSwitch = "-o";
    private const string s_ClassifiedOutputFileLongSwitch = "--classifiedPointcloudOut";
    private const string s_TrustedStorageShortSwitch = "-n";
    private const string s_TrustedStorageLongSwitch = "--trustedStorage";


    // File type regular expresssions
    protected const string s_LasLazFileExtensionRegex = @".*\.(las|LAS|laz|LAZ)$";
    protected const string s_PlyFileExtensionRegex = @".*\.(ply|PLY)$";
    protected const string s_TextFileExtensionRegex = @".*\.(txt|TXT)$";


    protected readonly CommandLineApplication m_CommandLineParser;
    private CommandOption m_ClassifiedPointCloudFileOption;
    private CommandOption m_ExtentsOption;
    private CommandOption<double> m_CubeSizeOption;
    private CommandOption<uint> m_PopulatedThresholdOption;
    private CommandOption m_TrustedStorageFolderOption;

    protected VoxelChangeMapCalcsBase m_ChangeMapCalculator;

    // Properties common to activities that use voxelmapping
    #region Protected properties
    protected string ClassifiedPointCloudFile { get; set; }
    protected ThreeDRange Extents { get; set; }
    protected double? CubeSize { get; set; }
    protected string TrustedStorageFolder { get; set; }
    protected uint? PopulatedThreshold { get; set; }
    #endregion Protected properties


    /// <summary>
    /// GetExecutingAssembly returns the assembly containing this base class, so the parser name and
    /// version come from this library rather than necessarily from the program that derives from
    /// it.
    /// </summary>
    public VoxelMapToolBase(ApplicationLicenceInfo applicationLicenceInfo) : base(applicationLicenceInfo)
    {
      // Set up command line parsing
      m_CommandLineParser = new CommandLineApplication();
      m_CommandLineParser.HelpOption();
      m_CommandLineParser.Name = Assembly.GetExecutingAssembly().GetName().Name;
      m_CommandLineParser.Description = "Change Detection Version: " + ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());
    }




    /// <summary>
    /// The Accepts validators run when the parser executes, so an illegal path or a missing trusted
    /// storage directory surfaces as a parse failure rather than here.
    /// </summary>
    protected void ConfigureCommandLineParser()
    {
      // Both validators must pass: the path must end in a LAS or LAZ extension and also be a legal
      // file path.
      m_ClassifiedPointCloudFileOption = m_CommandLineParser.Option(string.Format("{0}|{1} <ClassifiedPointCloudFileOut>", s_ClassifiedOutputFileShortSwitch, s_ClassifiedOutputFileLongSwitch), "The path of the classified point cloud output file.", CommandOptionType.SingleValue)
        .Accepts(x => x.RegularExpression(s_LasLazFileExtensionRegex))
        .Accepts(x => x.LegalFilePath());


      m_ExtentsOption = m_CommandLineParser.Option(string.Format("{0}|{1} <Extents>", s_ExtentsShortSwitch, s_ExtentsLongSwitch), "The extents of the voxel map as \"xmin,xmax,ymin,ymax,zmin,zmax\".", CommandOptionType.SingleValue);
      m_CubeSizeOption = m_CommandLineParser.Option<double>(string.Format("{0}|{1} <CubeSize>", s_CubeSizeShortSwitch, s_CubeSizeLongSwitch), "The size of the sides of the voxel in metres.", CommandOptionType.SingleValue);
      m_PopulatedThresholdOption = m_CommandLineParser.Option<uint>(string.Format("{0}|{1} <PopulatedThreshold>", s_PopulatedThresholdShortSwitch, s_PopulatedThresholdLongSwitch), "The minimum number of points for a voxel to be classified as populated.", CommandOptionType.SingleValue);
      m_TrustedStorageFolderOption = m_CommandLineParser.Option(string.Format("{0}|{1} <TrustedStorageLocation>", s_TrustedStorageShortSwitch, s_TrustedStorageLongSwitch), "The location of the licensing trusted storage.", CommandOptionType.SingleValue)
        .Accepts(x => x.ExistingDirectory());
    }




    protected void RunCommandLine(string[] args)
    {
      // The binary version line is printed only when a release date is set.
      if (AppLicensingProperties.ReleaseDate != "")
      {
        ProgressUpdater(string.Format("Binary version: {0}", AppLicensingProperties.ReleaseDate));
      }
      ProgressUpdater(string.Format("Binary licensing fingerprint: {0}", GarviTor.Licensing.Utilities.GeneralLicensing.GetLicensingFingerprint()));

      // Check the command line
      if (!ParseCommandLine(args))
      {
        // The message is empty because the parser or ParseCommandLine has already written its own
        // error or help text.
        ExitWithError("");
        return;
      }

      // Check the licensing
      string errorMessage = "";
      // Licensing is checked only after the command line parses, so argument errors are reported
      // first.
      if (!CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage))
      {
        ExitWithError("Cannot process due to licensing issue: " + errorMessage);
        return;
      }

      if (!ProcessData(out errorMessage))
      {
        ExitWithError(errorMessage);
        return;
      }

      Exit("Change map operation complete.");
    }




    protected bool ParseCommandLine(string[] args)
    {
      bool gotValues = false;
      // The callback runs only when parsing reaches execution; with the help switch the parser
      // prints help and skips it, so gotValues stays false and ParseCommandLine returns false.
      m_CommandLineParser.OnExecute(() =>
      {
        gotValues = true;
        return 0;
      });

      try
      {
        if ((m_CommandLineParser.Execute(args) != 0) || !gotValues)
        {
          return false;
        }

        // The subclass hook runs before the shared properties below are assigned, so it cannot
        // rely on them.
        ParseOtherProperties();
        ClassifiedPointCloudFile = m_ClassifiedPointCloudFileOption.Value();

        // Without the switch, Extents is left unassigned here.
        if (m_ExtentsOption.HasValue())
        {
          if (!ExtractExtents(m_ExtentsOption.Value())) return false;
        }

        // ParsedValue is read only when the switch was given; otherwise the property becomes null.
        CubeSize = m_CubeSizeOption.HasValue() ? (double?)m_CubeSizeOption.ParsedValue : null;
        PopulatedThreshold = m_PopulatedThresholdOption.HasValue() ? (uint?)m_PopulatedThresholdOption.ParsedValue : null;
        TrustedStorageFolder = m_TrustedStorageFolderOption.Value();

        return true;
      }
      catch (Exception ex)
      {
        // Communite parsing errors to the user
        WriteToStdErr("Command Line argument error: " + ex.Message);
        return false;
      }
    }

    protected abstract void ParseOtherProperties();



    /// <summary>
    /// Example: "0,10,0,20,-5,5" splits into six parts passed in order as xmin, xmax, ymin, ymax,
    /// zmin, zmax; "0,10,0,20" has four parts and returns false.
    /// </summary>
    private bool ExtractExtents(string extentsList)
    {
      try
      {
        var splitExtentsStrings = extentsList.Split(',');
        // Throwing sends a wrong part count through the same catch and error message as a number
        // that fails to parse.
        if (splitExtentsStrings.Length != 6) throw new Exception();
        // double.Parse uses the invariant culture, so the decimal separator is always a point
        // whatever the machine locale; any parse failure falls into the catch and returns false.
        Extents = new ThreeDRange(double.Parse(splitExtentsStrings[0], CultureInfo.InvariantCulture), double.Parse(splitExtentsStrings[1], CultureInfo.InvariantCulture), double.Parse(splitExtentsStrings[2], CultureInfo.InvariantCulture), double.Parse(splitExtentsStrings[3], CultureInfo.InvariantCulture), double.Parse(splitExtentsStrings[4], CultureInfo.InvariantCulture), double.Parse(splitExtentsStrings[5], CultureInfo.InvariantCulture));
      }
      catch
      {
        WriteToStdErr("Command Line argument error: invalid extents list.");
        return false;
      }

      return true;
    }




    /// <summary>
    /// Implementations return false with a message, which RunCommandLine passes to ExitWithError;
    /// true leads to the completion exit.
    /// </summary>
    protected abstract bool ProcessData(out string errorMessage);
  }
}
