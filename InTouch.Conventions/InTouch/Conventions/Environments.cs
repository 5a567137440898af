namespace InTouch.Conventions;

/// <summary>
/// The deployment the programs talk to, read from DOTNET_ENVIRONMENT; Prod when unset.
/// </summary>
public enum Environments
{
    Prod,
    Staging,
    Development
}
