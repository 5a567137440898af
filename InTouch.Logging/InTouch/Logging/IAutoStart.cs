namespace InTouch.Logging;

/// <summary>
/// Marks a service that the bootstrapper resolves once at start so it begins its work.
/// </summary>
public interface IAutoStart
{
}
