/*
 * Runs a licensed command-line tool that takes a ZEB trajectory file, an image folder and an
 * optional floor definition, and passes them to an aligner that writes image positions to an XML
 * file. Main works through a fixed sequence: report the version and licensing fingerprint, parse
 * arguments into private properties, check licensing, then process, returning at the first failing
 * step. ParseCommandLine must succeed before PerformProcessing, because the properties it fills
 * are the aligner's only inputs.
 */
using System;
using System.IO;
using System.Reflection;
using GarviTor.General.ConsoleApplications;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using McMaster.Extensions.CommandLineUtils;

namespace GarviTor.Revo.ZebPanoAligner;

public class PanoConnectTool:LicensedConsole
{
    /// <summary>
    /// Each short and long switch pair is joined as "short|long" in ParseCommandLine to name a
    /// single option.
    /// </summary>
    public static string s_ZebTrajectoryFileShortSwitch = "-j";
    public static string s_ZebTrajectoryFileLongSwitch = "--zebTrajIn";

    public static string s_ImageFolderShortSwitch = "-i";
    public static string s_ImageFolderLongSwitch = "--imageFolder";

    public static string s_FloorFileShortSwitch = "-f";
    public static string s_FloorFileLongSwitch = "--floorDefIn";

    public static string s_ImagePositionFileOutShortSwitch = "-o";
    public static string s_ImagePositionFileOutLongSwitch = "--imagePositionsOut";

    public static string s_ThermalCameraShortSwitch = "-t";
    public static string s_ThermalCameraLongSwitch = "--thermalCameraUsed";

    public static string s_TimeSynchronisationShortSwitch = "-s";
    public static string s_TimeSynchronisationLongSwitch = "--timeSynchronised";

    public static string s_TrustedStorageShortSwitch = "-n";
    public static string s_TrustedStorageLongSwitch = "--trustedStorage";

    private string TrajectoryFile { get; set; }
    private string ImageFolder { get; set; }
    private string FloorFilePath { get; set; }
    /// <summary>
    /// Left at the enum's default when neither camera switch is given.
    /// </summary>
    private ZebPanoInfo.CameraType SelectedCameraType  { get; set; }
    private string ImagePositionFileOut { get; set; }
    private string TrustedStorageFolder { get; set; }

    static void Main(string[] args)
    {
        PanoConnectTool alignTool = new PanoConnectTool();

        if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate))
            alignTool.ProgressUpdater($"Binary version: {AppLicensingProperties.ReleaseDate}");
        
        alignTool.ProgressUpdater($"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");

        if (!alignTool.ParseCommandLine(args))
        {
            alignTool.ExitWithError("");
            return;
        }

        if (!alignTool.CheckLicensing(out string licensingError))
        {
            alignTool.ExitWithError($"Cannot process due to licensing issue: {licensingError}");
            return;
        }


        if (!alignTool.PerformProcessing(out string errorMessage))
        {
            alignTool.ExitWithError(errorMessage);
            return;
        }
        alignTool.Exit("Image alignment complete.");
    }

    /// <summary>
    /// The base class receives the licensing info used by CheckLicensing. ParseCommandLine builds a
    /// second instance only to read the application title.
    /// </summary>
    public PanoConnectTool() : base(new StopAndGoLicensingInfo())
    {
    }
    
    private bool ParseCommandLine(string[] args)
    {
        var app = new CommandLineApplication();
        app.HelpOption();

        app.Name = Assembly.GetExecutingAssembly().GetName().Name;
        app.Description = $"{new StopAndGoLicensingInfo().ApplicationTitle} Version: {ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly())}";

        // IsRequired(false, ...) makes the option mandatory and also rejects empty strings. Both
        // Accepts validators must pass, so the file must match the extension pattern and must
        // exist.
        var zebTrajInFileOption = app.Option($"{s_ZebTrajectoryFileShortSwitch}|{s_ZebTrajectoryFileLongSwitch} <ZEBTrajFileIn>", "The ZEB trajectory file.", 
                CommandOptionType.SingleValue)
            .IsRequired(false, "You must provide a ZEB trajectory file path.")
            .Accepts(x=>x.RegularExpression(ConsoleUtilites.TrajFileExtensionRegex))
            .Accepts(x => x.ExistingFile());
        var imageFolderOption = app.Option($"{s_ImageFolderShortSwitch}|{s_ImageFolderLongSwitch} <ImageFolder>", "The folder containing the image files.", 
                CommandOptionType.SingleValue)
            .IsRequired(false, "You must provide the path of the folder containing the images.")
            .Accepts(x => x.ExistingDirectory());
        
        var floorDefinitionFileOption = app.Option($"{s_FloorFileShortSwitch}|{s_FloorFileLongSwitch} <FloorDefFileIn>", "The floor definition file.", 
                CommandOptionType.SingleValue)
            .Accepts(x=>x.RegularExpression(".*\\.(yaml|YAML)$"))
            .Accepts(x => x.ExistingFile());

        var thermalCameraOption = app.Option($"{s_ThermalCameraShortSwitch}|{s_ThermalCameraLongSwitch} <ThermalCameraUsed>", "Include switch (no parameters) if thermal camera used.", 
            CommandOptionType.NoValue);
        var timeSynchronisationOption = app.Option($"{s_TimeSynchronisationShortSwitch}|{s_TimeSynchronisationLongSwitch} <TimeSynchronisation>", "Include switch (no parameters) if time synchronisation used.", 
            CommandOptionType.NoValue);
        
        var imagePositionFileOption = app.Option($"{s_ImagePositionFileOutShortSwitch}|{s_ImagePositionFileOutLongSwitch} <ImagePositionsFileOut>", "The path of the image positions output file.", 
                CommandOptionType.SingleValue)
            .IsRequired(false, "You must provide the path of the image positions output file.")
            .Accepts(x => x.RegularExpression(".*\\.(xml|XML)$"))
            .Accepts(x => x.LegalFilePath());

        var trustedStorageOption = app.Option($"{s_TrustedStorageShortSwitch}|{s_TrustedStorageLongSwitch} <TrustedStorageLocation>",
                "The location of the licensing trusted storage.", CommandOptionType.SingleValue)
            .Accepts(x => x.ExistingDirectory());

        
        // gotValues is set only when the OnExecute handler runs. When --help is given, the parser
        // prints help and returns 0 without running the handler, so this flag stops processing
        // anyway.
        bool gotValues = false;
        app.OnExecute(() =>
        {
            gotValues = true;
            return 0;
        });

        try
        {
            // A nonzero result means validation failed, such as a missing required option or a
            // nonexistent file.
            if (app.Execute(args) != 0 || !gotValues)
                return false;

            TrajectoryFile = zebTrajInFileOption.Value();
            ImageFolder = imageFolderOption.Value();
            FloorFilePath = floorDefinitionFileOption.Value();
            ImagePositionFileOut = imagePositionFileOption.Value();

            if(thermalCameraOption.HasValue())
                SelectedCameraType = ZebPanoInfo.CameraType.FlirThermal;

            // This is assigned after the thermal check, so if both switches are given, TimeSynched
            // wins.
            if(timeSynchronisationOption.HasValue())
                SelectedCameraType = ZebPanoInfo.CameraType.TimeSynched;

            // Null when the switch is absent, because the option is optional.
            TrustedStorageFolder = trustedStorageOption.Value();
            return true;
        }
        catch (Exception e)
        {
            // Parse exceptions, such as an unrecognised switch, are caught here and reported as a
            // false return rather than thrown.
            WriteToStdErr($"Command Line argument error: {e.Message}");
        }

        return false;
    }



    private bool CheckLicensing(out string errorMessage)
    {
        // Passes the build's release date to the base-class check, which fills errorMessage on
        // failure.
        return CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
    }

    private bool PerformProcessing(out string errorMessage)
    {
        // The output directory comes from the output path. For example, "C:\out\pos.xml" gives
        // "C:\out", while a bare "pos.xml" gives an empty string. The aligner reports failure
        // through errorMessage, which Main passes to ExitWithError.
        var aligner = new ZebPanoImageAligner(TrajectoryFile, ImageFolder, FloorFilePath, SelectedCameraType, Path.GetDirectoryName(ImagePositionFileOut), ImagePositionFileOut);
        
        return aligner.Align(out errorMessage);
    }

}
