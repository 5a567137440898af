namespace InTouch.DTO;

/// <summary>
/// An app and the (least) version meant.
/// </summary>
public class BasicAppInfo
{
    public BasicAppInfo()
    {
    }

    public BasicAppInfo(string name, string fullVersion)
    {
        Name = name;
        FullVersion = fullVersion;
    }

    public string Name { get; set; }
    public string FullVersion { get; set; }
}

/// <summary>
/// An app version on a channel.
/// </summary>
public class AppInfo : BasicAppInfo
{
    public AppInfo()
    {
    }

    public AppInfo(string name, string fullVersion, string channel) : base(name, fullVersion)
    {
        Channel = channel;
    }

    public string Channel { get; set; }
}
