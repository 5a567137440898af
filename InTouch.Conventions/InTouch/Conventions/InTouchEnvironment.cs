using System.Web;

namespace InTouch.Conventions;

/// <summary>
/// Machine-wide folders and files of InTouch: the root under common application data, the
/// repository of applications, manifests and hash-named files, logs, the flow cache and the
/// installation folders under Program Files.
/// </summary>
public static class InTouchEnvironment
{
    public const string VelnonorAlias = "VELNONOR Technologies";
    public const string RepositorySubfolderName = "Repository";
    public const string ManifestsSubfolderName = "Manifests";
    public const string LegacyFilesSubfolderName = "Files";
    public const string FilesSubfolderName = "FilesV2";
    public const string LogsSubfolderName = "Logs";
    public const string AppsSubfolderName = "Applications";
    public const string Desktop = "Desktop";

    private const string GlobalSettingsFile = "global.settings";

    private static readonly string CommonApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
    private static readonly string AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    private static readonly string ProgramFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
    private static readonly string ProgramsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);

    public static DirectoryInfo VelnonorFolder => new(Path.Combine(CommonApplicationDataPath, VelnonorAlias));

    public static DirectoryInfo RootFolder => new(Path.Combine(VelnonorFolder.FullName, InTouchService.ShortName));

    public static DirectoryInfo RepositoryFolder => new(Path.Combine(RootFolder.FullName, RepositorySubfolderName));

    public static DirectoryInfo ManifestsRepositoryFolder => new(Path.Combine(RepositoryFolder.FullName, ManifestsSubfolderName));

    public static DirectoryInfo LegacyFilesRepositoryFolder => new(Path.Combine(RepositoryFolder.FullName, LegacyFilesSubfolderName));

    public static DirectoryInfo FilesRepositoryFolder => new(Path.Combine(RepositoryFolder.FullName, FilesSubfolderName));

    public static string AppsRepositoryFolder => Path.Combine(RootFolder.FullName, AppsSubfolderName);

    public static DirectoryInfo LogsFolder => new(Path.Combine(RootFolder.FullName, LogsSubfolderName));

    public static DirectoryInfo PrerequisiteLogsFolder => new(Path.Combine(LogsFolder.FullName, "PrerequisiteLogs"));

    public static DirectoryInfo SupportDataLogsFolder => new(Path.Combine(VelnonorFolder.FullName, "SupportDataLogs"));

    public static DirectoryInfo FlowCacheFolder => new(Path.Combine(RootFolder.FullName, "Flow"));

    public static string FlowOldCacheFolder => Path.Combine(CommonApplicationDataPath, "InTouch.Service");

    public static DirectoryInfo CacheDefaultFolder => new(Path.Combine(RootFolder.FullName, "Cache"));

    public static DirectoryInfo TrashFolder => new(Path.Combine(RootFolder.FullName, "Trash"));

    public static string GlobalSettingsPath => Path.Combine(VelnonorFolder.FullName, GlobalSettingsFile);

    public static string SettingsFilePath => GlobalSettingsPath;

    public static string InTouchProgramFilesFolder => Path.Combine(ProgramFilesPath, VelnonorAlias);

    /// <summary>
    /// The folder under Program Files that holds one linked folder per installed app.
    /// </summary>
    public static string AppsInstallationFolder => InTouchProgramFilesFolder;

    public static string StartMenuRootFolder => Path.Combine(ProgramsPath, VelnonorAlias);

    public static DirectoryInfo UsersFolder => new(Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)) ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

    public static string CommonDesktop => Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);

    public static string TaskBarPinnedFolder => Path.Combine(AppDataPath, "Microsoft", "Internet Explorer", "Quick Launch", "User Pinned");

    /// <summary>
    /// The linked folder of an app under Program Files; it points at the staged version folder.
    /// </summary>
    public static string AppInstallationFolder(string app) => Path.Combine(AppsInstallationFolder, app);

    public static string AppRepositoryFolder(string app) => Path.Combine(AppsRepositoryFolder, app);

    public static string AppVersionRepositoryFolder(string app, string version) => Path.Combine(AppRepositoryFolder(app), version);

    /// <summary>
    /// Files are stored under their hash, URL-encoded so that '/' or '+' in a hash cannot form
    /// subfolders or invalid names.
    /// </summary>
    public static string FilePathAtRepository(string hash) => Path.Combine(FilesRepositoryFolder.FullName, Encode(hash));

    public static string LegacyFilePathAtRepository(string hash) => Path.Combine(LegacyFilesRepositoryFolder.FullName, Encode(hash));

    /// <summary>
    /// For a name that is already the encoded file name (as listed from the folder).
    /// </summary>
    public static string FileNotEncodedPathAtRepository(string name) => Path.Combine(FilesRepositoryFolder.FullName, name);

    public static string LegacyFileNotEncodedPathAtRepository(string name) => Path.Combine(LegacyFilesRepositoryFolder.FullName, name);

    private static string Encode(string hash) =>
        HttpUtility.UrlEncode(hash) ?? throw new NullReferenceException($"Encoded name for file hash {hash} cannot be null");
}
