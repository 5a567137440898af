using GDPR.Core;

namespace InTouch.Conventions;

/// <summary>
/// The running environment: VELNONOR personnel get the Internal profile, everyone else the
/// regular one; DOTNET_ENVIRONMENT picks the target environment.
/// </summary>
public class ApplicationEnvironment(IGDPRCoreClient gdpr) : IApplicationEnvironment
{
    public InTouchProfile Profile => gdpr.VELNONOREmployee ? InTouchProfile.Internal : InTouchProfile.RegularUser;

    public bool InDevelopment => TargetEnvironment == Environments.Development;

    public Environments TargetEnvironment
    {
        get
        {
            Enum.TryParse(Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT"), ignoreCase: true, out Environments targetEnvironment);
            return targetEnvironment;
        }
    }
}
