namespace InTouch.DTO;

/// <summary>
/// An installed (staged) version of an app.
/// </summary>
public class Installation
{
    public string Channel { get; set; }
    public string Version { get; set; }
    public string CommercialVersion { get; set; }
    public string SalesForceProductVersion { get; set; }
    public InstallationStatus Status { get; set; }
    public string Exe { get; set; }
    public string ExeArgs { get; set; }
    public string Type { get; set; }
    public DateTimeOffset Date { get; set; }
    public Dictionary<string, string> Properties { get; set; } = new();

    /// <summary>
    /// The operation the version was (or is being) installed by.
    /// </summary>
    public OperationContext Context { get; set; }
}

/// <summary>
/// The last operation tried on an app that is running or failed, with what to report about it.
/// </summary>
public class OperationAttempt : Installation
{
    public OperationExitCodeEnum Code { get; set; }
    public IReadOnlyCollection<string> Parameters { get; set; } = new List<string>();
    public List<string> RelatedApps { get; set; } = new();
}
