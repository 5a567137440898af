namespace InTouch.SymlinksManagement.Services;

/// <summary>
/// Where the users' folders are on this machine.
/// </summary>
public static class FileSystemConventions
{
    public static DirectoryInfo UsersFolder => InTouch.Conventions.InTouchEnvironment.UsersFolder;

    public static DirectoryInfo UserRootFolder(string user) => new(Path.Combine(UsersFolder.FullName, user));

    public static DirectoryInfo UserDesktop(string user) => new(Path.Combine(UserRootFolder(user).FullName, InTouch.Conventions.InTouchEnvironment.Desktop));
}
