/*
 * A data carrier for one app version. The parameterless constructor leaves every string null, one
 * constructor fills the six descriptive strings, and the longest one chains to it and then adds
 * the executable path, related apps and resources.
 */
namespace InTouch.DTO;

/// <summary>
/// One version of an app as the programs tell each other about it.
/// </summary>
public class App
{
    public App()
    {
    }

    public App(string name, string fullVersion, string channel, string commercialVersion, string salesForceProductVersion, string applicationType)
    {
        Name = name;
        FullVersion = fullVersion;
        Channel = channel;
        CommercialVersion = commercialVersion;
        SalesForceProductVersion = salesForceProductVersion;
        ApplicationType = applicationType;
    }

    /// <summary>
    /// Sets the last three members after the chained constructor has run. Passing null for related
    /// or resources replaces the empty-array default with null.
    /// </summary>
    public App(string name, string fullVersion, string channel, string commercialVersion, string salesForceProductVersion,
        string applicationType, string executablePath, BasicAppInfo[] related, Resource[] resources)
        : this(name, fullVersion, channel, commercialVersion, salesForceProductVersion, applicationType)
    {
        ExecutablePath = executablePath;
        Related = related;
        Resources = resources;
    }

    public string Name { get; set; }
    public string FullVersion { get; set; }
    public string Channel { get; set; }
    public string CommercialVersion { get; set; }
    public string SalesForceProductVersion { get; set; }
    public string ApplicationType { get; set; }
    public string ExecutablePath { get; set; }
    /// <summary>
    /// Both arrays start empty, so an App built without them never holds null here unless it is set
    /// that way.
    /// </summary>
    public BasicAppInfo[] Related { get; set; } = [];
    public Resource[] Resources { get; set; } = [];
}
