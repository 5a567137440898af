/*
 * Exposes the user profile, a development flag and the target environment.
 */
namespace InTouch.Conventions;

public interface IApplicationEnvironment
{
    InTouchProfile Profile { get; }

    bool InDevelopment { get; }

    Environments TargetEnvironment { get; }
}
