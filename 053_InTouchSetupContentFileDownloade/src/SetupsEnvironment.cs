/*
 * Reports a fixed environment: a regular-user profile that is in development, with the target
 * environment read from DOTNET_ENVIRONMENT.
 */
using InTouch.Conventions;

namespace InTouch.SetupContentFileDownloader
{
    public class SetupsEnvironment : IApplicationEnvironment
    {
        public InTouchProfile Profile => InTouchProfile.RegularUser;

        public bool InDevelopment => true;

        public Environments TargetEnvironment
        {
            get
            {
                // The parse result is ignored, so an unset or unrecognised value yields the enum's
                // default, its zero value.
                System.Enum.TryParse(System.Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT"), ignoreCase: true, out Environments targetEnvironment);

                return targetEnvironment;
            }
        }
    }
}
