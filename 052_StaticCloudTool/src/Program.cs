using System;
using System.Reflection;

using GarviTor.General.ConsoleApplications;
using GarviTor.Licensing.Utilities;

using McMaster.Extensions.CommandLineUtils;

using StaticCloud.Common;

namespace StaticCloud.Tool
{
  /// <summary>
  /// The main wrapper for users to leverage the library.
  /// </summary>
  public class StaticCloudTool : LicensedConsole
  {
    /// <summary>
    /// The short switch for the trajectory file path.
    /// </summary>
    const string s_TrajectoryFileShortSwitch = "-j";

    /// <summary>
    /// The long switch for the trajectory file path.
    /// </summary>
    const string s_TrajectoryFileLongSwitch = "--trajIn";

    /// <summary>
    /// The short switch for the scan point cloud file path.
    /// </summary>
    const string s_PointCloudFileShortSwitch = "-p";

    /// <summary>
    /// The long switch for the scan point cloud file path.
    /// </summary>
    const string s_PointCloudFileLongSwitch = "--pointcloudIn";

    /// <summary>
    /// The shortswitch for the static point clouds out base path.
    /// </summary>
    const string s_StaticPointCloudFileBaseShortSwitch = "-o";

    /// <summary>
    /// The long switch for the static point clouds out base path.
    /// </summary>
    const string s_StaticPointCloudFileBaseLongSwitch = "--staticCloudOutBase";

    /// <summary>
    /// The short switch for the diagnostics file path.
    /// </summary>
    const string s_DiagnosticsFileShortSwitch = "-u";

    /// <summary>
    /// The long switch for the diagnostics file path.
    /// </summary>
    const string s_DiagnosticsFileLongSwitch = "--diagnosticsIn";

    /// <summary>
    /// The short switch for the mobile point cloud file path.
    /// </summary>
    const string s_MobilePointCloudFilePathShortSwitch = "-m";

    /// <summary>
    /// The long switch for the mobile point cloud file path.
    /// </summary>
    const string s_MobilePointCloudFilePathLongSwitch = "--mobileCloudOut";

    /// <summary>
    /// The short switch for the velocity threshold.
    /// </summary>
    const string s_VelocityThresholdShortSwitch = "-v";

    /// <summary>
    /// The long switch for the velocity threshold.
    /// </summary>
    const string s_VelocityThresholdLongSwitch = "--velocityThreshold";

    /// <summary>
    /// The short switch for the minimum static duration.
    /// </summary>
    const string s_MinimumStaticDurationShortSwitch = "-d";

    /// <summary>
    /// The long switch for the minimum static duration.
    /// </summary>
    const string s_MinimumStaticDurationLongSwitch = "--minimumStaticDuration";

    /// <summary>
    /// The short switch for the include statics at start flag.
    /// </summary>
    const string s_IncludeStaticAtStartShortSwitch = "-s";

    /// <summary>
    /// The long switch for the include statics at start flag.
    /// </summary>
    const string s_IncludeStaticAtStartLongSwitch = "--includeStaticBeforeStart";

    /// <summary>
    /// The short switch for the include statics at end flag.
    /// </summary>
    const string s_IncludeStaticAtEndShortSwitch = "-e";

    /// <summary>
    /// The long switch for the include statics at end flag.
    /// </summary>
    const string s_IncludeStaticAtEndLongSwitch = "--includeStaticAfterEnd";

    /// <summary>
    /// The short switch for the maximum window extent before user event.
    /// </summary>
    const string s_WindowExtentBeforeUserEventShortSwitch = "-x";

    /// <summary>
    /// The long switch for the maximum window extent before user event.
    /// </summary>
    const string s_WindowExtentBeforeUserEventLongSwitch = "--windowExtentBeforeUserEvent";

    /// <summary>
    /// The short switch for the maximum window extent after user event.
    /// </summary>
    const string s_WindowExtentAfterUserEventShortSwitch = "-y";

    /// <summary>
    /// The long switch for the maximum window extent after user event.
    /// </summary>
    const string s_WindowExtentAfterUserEventLongSwitch = "--windowExtentAfterUserEvent";

    /// <summary>
    /// The short switch for the require stationary scanner option.
    /// </summary>
    const string s_RequireStationaryScannerShortSwitch = "-f";

    /// <summary>
    /// The long switch for the require stationary scanner option.
    /// </summary>
    const string s_RequireStationaryScannerLongSwitch = "--requireStationaryScanner";

    /// <summary>
    /// The processing parameters.
    /// </summary>
    ProcessingParameters m_ProcessingParameters = new ProcessingParameters();

    /// <summary>
    /// The constructor.
    /// </summary>
    public StaticCloudTool() : base( new StaticCloudToolInfo() )
    {
    }

    /// <summary>
    /// The main point of entry for the executable.
    /// </summary>
    /// <param name="args">The command line arguments.</param>
    private static void Main( string[] args )
    {
      StaticCloudTool instance = new StaticCloudTool();

      // Parse errors and help text have already been written by the parser, so the exit message is
      // left empty.
      if ( !instance.ParseCommandLine( args ) )
      {
        instance.ExitWithError( "" );
        return;
      }

      //check the license
      if ( !instance.CheckLicensing( out string errorMessage ) )
      {
        instance.WriteToStdErr( "Cannot process due to licensing issue: " + errorMessage );
        instance.ExitWithError( "" );
        return;
      }

      instance.WriteToStdOut( "Starting static cloud extraction..." );

      // This reuses errorMessage from the licence check. The extractor's message replaces it and
      // is passed to ExitWithError as the failure reason.
      if ( !instance.ProcessData( out errorMessage ) )
      {
        instance.ExitWithError( errorMessage );
        return;
      }

      instance.WriteToStdOut( "Static cloud extraction complete." );
      instance.Exit( "" );
    }

    /// <summary>
    /// Parses the command line.
    /// </summary>
    /// <returns>True if the command line was parsed successfully.</returns>
    private bool ParseCommandLine( string[] args )
    {
      //output the build date
      if ( !String.IsNullOrEmpty( GarviTor.Licensing.AppLicensingProperties.ReleaseDate ) )
      {
        // Build information is printed before parsing, so it also appears on help runs and failed
        // parses.
        ProgressUpdater( String.Format( "Binary version: {0}", GarviTor.Licensing.AppLicensingProperties.ReleaseDate ) );
      }

      //output the machine fingerprint
      ProgressUpdater( String.Format( "Binary licensing fingerprint: {0}", GeneralLicensing.GetLicensingFingerprint() ) );

      var app = new McMaster.Extensions.CommandLineUtils.CommandLineApplication();
      app.HelpOption();
      // The help title comes from the executable's assembly name, so renaming the assembly changes
      // the displayed command name.
      app.Name = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
      app.Description = "Static Cloud Extractor Version: " + ConsoleUtilites.TryGetInformationalVersion( System.Reflection.Assembly.GetExecutingAssembly() );

      // Accepts validators run inside Execute. A missing input file is rejected there, before any
      // processing, and the reason goes to the console.
      CommandOption trajectoryFileInOption = app.Option( $"{s_TrajectoryFileShortSwitch}|{s_TrajectoryFileLongSwitch} <TrajFileIn>", "The scanner trajectory file.", CommandOptionType.SingleValue ).IsRequired( false, "You must provide a scanner trajectory file path." ).Accepts( x => x.ExistingFile() );
      // Both validators must pass. The name has to match the LAS/LAZ extension pattern and the
      // file has to exist.
      CommandOption pointCloudFileInOption = app.Option( $"{s_PointCloudFileShortSwitch}|{s_PointCloudFileLongSwitch} <PointCloudFileIn>", "The scan point cloud file to process.", CommandOptionType.SingleValue ).IsRequired( false, "You must provide a scan point cloud file path." )
          .Accepts( x => x.RegularExpression( ConsoleUtilites.LasLazFileExtensionRegex ) ).Accepts( x => x.ExistingFile() );
      // This value is only a base path. Indices are appended per static cloud, so it need not
      // exist but must be a legal path with a LAS/LAZ extension.
      CommandOption staticPointCloudFileBaseOutOption = app.Option( $"{s_StaticPointCloudFileBaseShortSwitch}|{s_StaticPointCloudFileBaseLongSwitch} <StaticCloudFileOutBase>", "The base file path for writing the static cloud data to. Indices will be appended to the file name.", CommandOptionType.SingleValue ).IsRequired( false, "You must provide a base file path for the static cloud(s)." )
        .Accepts( x => x.RegularExpression( ConsoleUtilites.LasLazFileExtensionRegex ) ).Accepts( x => x.LegalFilePath() );
      // When this is absent, Value() returns null. Statics are then found from long stationary
      // spans instead of user events.
      CommandOption diagnosticsFileInOption = app.Option( $"{s_DiagnosticsFileShortSwitch}|{s_DiagnosticsFileLongSwitch} <DiagnosticsFileIn>", "[Optional]: The diagnostics file containing user events which mark static scan locations. If no such file is provided, static scans will be extracted automatically from sufficiently long stationary periods.", CommandOptionType.SingleValue ).Accepts( x => x.RegularExpression( ConsoleUtilites.TextFileExtensionRegex ) )
          .Accepts( x => x.ExistingFile() );
      // When this is absent, the mobile path is null and no mobile cloud is written.
      CommandOption mobilePointCloudFileOutOption = app.Option( $"{s_MobilePointCloudFilePathShortSwitch}|{s_MobilePointCloudFilePathLongSwitch} <MobileCloudFileOut>", "[Optional]: The  file path for writing the mobile cloud data to.", CommandOptionType.SingleValue ).Accepts( x => x.RegularExpression( ConsoleUtilites.LasLazFileExtensionRegex ) ).Accepts( x => x.LegalFilePath() );
      // The help strings read their defaults and limits from m_ProcessingParameters and
      // ProcessingParameters. That field must therefore be initialised before ParseCommandLine
      // runs, which its field initialiser guarantees.
      CommandOption<double> velocityThresholdOption = app.Option<double>( $"{s_VelocityThresholdShortSwitch}|{s_VelocityThresholdLongSwitch} <VelocityThreshold>", $"[Optional]: The threshold below which the velocity must fall for a static. Default {m_ProcessingParameters.VelocityThreshold}. Range {ProcessingParameters.MinimumVelocityThreshold}-{ProcessingParameters.MaximumVelocityThreshold:0.0}.", CommandOptionType.SingleValue ).Accepts( x => x.Range( ProcessingParameters.MinimumVelocityThreshold, ProcessingParameters.MaximumVelocityThreshold ) );
      CommandOption<int> minimumStaticDuration = app.Option<int>( $"{s_MinimumStaticDurationShortSwitch}|{s_MinimumStaticDurationLongSwitch} <StaticDuration>", $"[Optional]: The minimum duration of a static location (seconds). Default {m_ProcessingParameters.MinimumStaticDurationS}. Range {ProcessingParameters.MinimumStaticDuration}-{ProcessingParameters.MaximumStaticDuration}.", CommandOptionType.SingleValue ).Accepts( x => x.Range( ProcessingParameters.MinimumStaticDuration, ProcessingParameters.MaximumStaticDuration ) );
      CommandOption includeStaticsAtStartOption = app.Option( $"{s_IncludeStaticAtStartLongSwitch}|{s_IncludeStaticAtStartShortSwitch} <IncludeStaticsAtStart>", $"[Optional]: Define this (no parameters) to keep statics at the start of a scan (before any movement). (Default is {m_ProcessingParameters.IncludeAtStart}.)", CommandOptionType.NoValue );
      CommandOption includeStaticsAtEndOption = app.Option( $"{s_IncludeStaticAtEndLongSwitch}|{s_IncludeStaticAtEndShortSwitch} <IncludeStaticsAtEnd>", $"[Optional]: Define this (no parameters) to keep statics at the end of a scan (no movement afterwards). (Default is {m_ProcessingParameters.IncludeAtEnd}.)", CommandOptionType.NoValue );
      // Both window extents are bounded by the matching Minimum/Maximum constants in
      // ProcessingParameters. Values outside that range fail validation, so Execute returns
      // nonzero.
      CommandOption<double> windowExtentBeforeUserEventOption = app.Option<double>( $"{s_WindowExtentBeforeUserEventShortSwitch}|{s_WindowExtentBeforeUserEventLongSwitch} <WindowExtentBeforeUserEvent>", $"[Optional]: The maximum time span (in seconds) of data to include in the scan from before a user event was logged. Default {m_ProcessingParameters.WindowExtentBeforeUserEvent}. Range {ProcessingParameters.MinimumWindowExtentBeforeUserEvent}-{ProcessingParameters.MaximumWindowExtentBeforeUserEvent}.", CommandOptionType.SingleValue ).Accepts( x => x.Range( ProcessingParameters.MinimumWindowExtentBeforeUserEvent, ProcessingParameters.MaximumWindowExtentBeforeUserEvent ) );
      CommandOption<double> windowExtentAfterUserEventOption = app.Option<double>( $"{s_WindowExtentAfterUserEventShortSwitch}|{s_WindowExtentAfterUserEventLongSwitch} <WindowExtentAfterUserEvent>", $"[Optional]: The maximum time span (in seconds) of data to include in the scan from before a user event was logged. Default {m_ProcessingParameters.WindowExtentAfterUserEvent}. Range {ProcessingParameters.MinimumWindowExtentAfterUserEvent}-{ProcessingParameters.MaximumWindowExtentAfterUserEvent}.", CommandOptionType.SingleValue ).Accepts( x => x.Range( ProcessingParameters.MinimumWindowExtentAfterUserEvent, ProcessingParameters.MaximumWindowExtentAfterUserEvent ) );
      CommandOption requireStationaryScannerOption = app.Option( $"{s_RequireStationaryScannerShortSwitch}|{s_RequireStationaryScannerLongSwitch} <RequireStationaryScanner>", $"[Optional]: Only include the data in the specified window around user events that was captured while the scanner was stationary. (Default is {m_ProcessingParameters.RequireStationaryScanner}.)", CommandOptionType.NoValue );

      bool gotValues = false;

      // The handler runs only when parsing and validation succeed and no help option was given.
      // When help is shown, Execute returns 0 without calling it, so this flag is what separates a
      // real run from a help request.
      app.OnExecute( () =>
               {
                 gotValues = true;
                 return 0;
               } );

      try
      {
        int ret = app.Execute( args );
        // A nonzero return means a validator rejected a value. A false flag means help was
        // printed. In both cases there is nothing to process.
        if ( ret != 0 || !gotValues )
        {
          return false;
        }

        //else
        m_ProcessingParameters.TrajectoryFileIn = trajectoryFileInOption.Value();
        // Value() on an option that was not supplied gives null. These paths are copied
        // unconditionally, so the extractor sees null for any file that was not given.
        m_ProcessingParameters.PointCloudFileIn = pointCloudFileInOption.Value();
        m_ProcessingParameters.StaticPointCloudFileOutBase = staticPointCloudFileBaseOutOption.Value();
        m_ProcessingParameters.DiagnosticsFileIn = diagnosticsFileInOption.Value();
        m_ProcessingParameters.MobilePointCloudFileOut = mobilePointCloudFileOutOption.Value();
        // Numeric settings are assigned only when the switch was given. Otherwise the defaults set
        // by ProcessingParameters stay in place, and those same defaults are quoted in the help
        // text.
        if ( velocityThresholdOption.HasValue() ) m_ProcessingParameters.VelocityThreshold = velocityThresholdOption.ParsedValue;
        // The Range validator has already limited the value to
        // MinimumStaticDuration..MaximumStaticDuration. The cast to uint relies on that bound. For
        // example, 30 becomes 30u.
        if ( minimumStaticDuration.HasValue() ) m_ProcessingParameters.MinimumStaticDurationS = ( uint )minimumStaticDuration.ParsedValue;
        // These NoValue switches carry no argument, so their presence is the setting. When a
        // switch is absent, the property is set to false, which replaces whatever default the
        // parameters object held.
        m_ProcessingParameters.IncludeAtStart = includeStaticsAtStartOption.HasValue();
        m_ProcessingParameters.IncludeAtEnd = includeStaticsAtEndOption.HasValue();
        if ( windowExtentBeforeUserEventOption.HasValue() ) m_ProcessingParameters.WindowExtentBeforeUserEvent = windowExtentBeforeUserEventOption.ParsedValue;
        if ( windowExtentAfterUserEventOption.HasValue() ) m_ProcessingParameters.WindowExtentAfterUserEvent = windowExtentAfterUserEventOption.ParsedValue;
        // This follows the same presence rule as the include flags. Without the switch,
        // RequireStationaryScanner becomes false.
        m_ProcessingParameters.RequireStationaryScanner = requireStationaryScannerOption.HasValue();

        return true;
      }
      catch ( Exception e )
      {
        WriteToStdErr( "Command Line argument error: " + e.Message );
        return false;
      }
    }

    /// <summary>
    /// Checks the licensing.
    /// </summary>
    private bool CheckLicensing( out string errorMessage )
    {
      return CheckLicensing( GarviTor.Licensing.AppLicensingProperties.ReleaseDate, out errorMessage );
    }

    private bool ProcessData( out string errorMessage )
    {
      // WriteToStdOut is passed in so the extractor's progress messages go to the same console
      // output as this tool's own messages.
      StaticCloudExtractor extractor = new StaticCloudExtractor( m_ProcessingParameters, WriteToStdOut );
      return extractor.ExtractClouds( out errorMessage );
    }
  }
}
