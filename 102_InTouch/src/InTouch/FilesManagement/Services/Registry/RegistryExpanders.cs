/*
 * Supplies the Windows environment-variable references that registry values can embed, so a stored
 * path stays relative to each machine's or user's folders.
 */
namespace InTouch.FilesManagement.Services.Registry;

internal static class RegistryExpanders
{
    public static string ProgramData => ExpanderFor("ProgramData");
    public static string ProgramFiles => ExpanderFor("ProgramFiles");
    public static string UserProfile => ExpanderFor("UserProfile");

    public static string AppData => ExpanderFor("AppData");
    public static string LocalAppData => ExpanderFor("LocalAppData");
    public static string Temp => ExpanderFor("Temp");
    public static string SystemDrive => ExpanderFor("SystemDrive");
    public static string SystemRoot => ExpanderFor("SystemRoot");
        
    /// <summary>
    /// Wraps the variable name in percent signs, so "Temp" becomes "%Temp%", the form expanded when
    /// an ExpandString registry value is read.
    /// </summary>
    private static string ExpanderFor(string expander) => $"%{expander}%";
}
