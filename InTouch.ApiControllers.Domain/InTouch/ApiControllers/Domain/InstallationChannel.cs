namespace InTouch.ApiControllers.Domain;

/// <summary>
/// The channel an install asks for when it names none.
/// </summary>
public static class InstallationChannel
{
    public const string Stable = "Stable";
}
