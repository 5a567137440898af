/*
 * Supplies the environment variable name "UserDnsDomain", produced by nameof, and a fixed list of
 * DNS domain names.
 */
namespace GDPR.Core.Services.Localization
{
    internal static class VELNONORDomain
    {
        internal static string UserDnsDomain => nameof(UserDnsDomain);

        internal static System.Collections.Generic.IEnumerable<string> DnsDomains => new[]
        {
            "COMPANY.EXAMPLE",
            "COMPANYEUROPE.EXAMPLE",
            "ASIA.COMPANY.EXAMPLE",
            "SUBSIDIARY.EXAMPLE"
        };
    }
}
