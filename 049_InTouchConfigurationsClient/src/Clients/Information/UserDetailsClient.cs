using GDPR.Core;
using InTouch.Conventions;

namespace InTouch.Configurations.Client.Clients.Information
{
    public interface IUserDetailsClient
    {
        bool IsVelnonorPersonnel();
        bool IsDevelopmentTeam();
    }

    /// <summary>
    /// Thin pass-through with no state of its own. Both flags are read from the injected services
    /// on every call and are never cached here.
    /// </summary>
    internal class UserDetailsClient : IUserDetailsClient
    {
        private readonly IApplicationEnvironment _applicationEnvironment;

        private readonly IGDPRCoreClient _gdpr;

        public UserDetailsClient(IApplicationEnvironment applicationEnvironment, IGDPRCoreClient gdpr)
        {
            _applicationEnvironment = applicationEnvironment;
            _gdpr = gdpr;
        }

        /// <summary>
        /// Returns true if the current InTouch user is a VELNONOR employee
        /// </summary>
        /// <returns>True if VELNONOR employee</returns>
        public bool IsVelnonorPersonnel()
        {
            return _gdpr.VELNONOREmployee;
        }
        /// <summary>
        /// Returns true if the current InTouch application instance is under active development.
        /// </summary>
        /// <returns>True if development team</returns>
        public bool IsDevelopmentTeam()
        {
            // Depends on the application environment only, not on the GDPR client.
            return _applicationEnvironment.InDevelopment;
        }
    }
}
