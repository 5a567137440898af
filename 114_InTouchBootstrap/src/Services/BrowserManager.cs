using System.Text.RegularExpressions;
using System.Reflection;

namespace InTouch.Bootstrap.Services;

public static class BrowserManager
{
    /// <summary>
    /// The pattern matches only executables under a C: drive Edge package TempState Downloads
    /// folder, case-insensitively; any other location returns false.
    /// </summary>
    private static Regex EdgeTempCacheRegex =>
        new("^^(?:C:\\\\Users\\\\)(?<user>.*)(?:\\\\AppData\\\\Local\\\\Packages\\\\Microsoft.MicrosoftEdge)(?:.*)(?:\\\\TempState\\\\Downloads\\\\)(?<file>.*)", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>
    /// Check by the path of the executed assembly
    /// like the temp download cache on Microsoft Edge
    /// </summary>
    public static bool IsRunningFromTempFolder
    {
        get
        {
            var path = Assembly.GetExecutingAssembly().Location;
            return EdgeTempCacheRegex.IsMatch(path);
        }
    }
}
