/*
 * Turns the installs, updates and repairs given on the command line into pairs of AppInfo and
 * OperationContext. Each entry is a "name|version|channel" string.
 */
using CommandLine;
using InTouch.DTO;

namespace InTouch.Configurations.Host.SetupAsAdmin;

/// <summary>
/// setupAsAdmin: the operations the app could not run without elevation, each given as
/// "name|version|channel".
/// </summary>
[Verb("setupAsAdmin", HelpText = "Run pending operations that need administrator rights")]
public class SetupAsAdminOptions : InTouchOptions
{
    /// <summary>
    /// Starts as an empty sequence, so a missing option gives no installs rather than null.
    /// </summary>
    [Option("installs", Required = false, HelpText = "Installs as name|version|channel")]
    public IEnumerable<string> Installs { get; set; } = [];

    [Option("updates", Required = false, HelpText = "Updates as name|version|channel")]
    public IEnumerable<string> Updates { get; set; } = [];

    [Option("repairs", Required = false, HelpText = "Repairs as name|version|channel")]
    public IEnumerable<string> Repairs { get; set; } = [];

    [Option("cache", Required = false, HelpText = "Folder holding the manifests and files")]
    public string Cache { get; set; }

    /// <summary>
    /// Built anew on each read: installs first, then updates, then repairs, each in the order
    /// given.
    /// </summary>
    public IReadOnlyCollection<(AppInfo AppInfo, OperationContext OperationContext)> AppInfos =>
        Parse(Installs, OperationContext.Install)
            .Concat(Parse(Updates, OperationContext.Update))
            .Concat(Parse(Repairs, OperationContext.Repair))
            .ToList();

    /// <summary>
    /// Each entry has its surrounding quotes trimmed, then is split on '|'. For example
    /// "\"A|1.2|Stable\"" gives AppInfo("A","1.2","Stable"). An entry without exactly three parts,
    /// such as "A|1.2", is dropped silently, and a null sequence counts as empty.
    /// </summary>
    private static IEnumerable<(AppInfo, OperationContext)> Parse(IEnumerable<string> operations, OperationContext context) =>
        (operations ?? [])
            .Select(operation => operation.Trim('"').Split('|'))
            .Where(parts => parts.Length == 3)
            .Select(parts => (new AppInfo(parts[0], parts[1], parts[2]), context));
}
