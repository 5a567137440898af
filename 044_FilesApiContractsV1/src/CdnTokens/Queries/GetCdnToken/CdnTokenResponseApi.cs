/*
 * Wraps one string, the URL session token, which is null until assigned.
 */
namespace Files.Api.Contracts.V1.CdnTokens.Queries.GetCdnToken
{
    public class CdnTokenResponseApi
    {
        public string UrlSessionToken { get; set; }
    }
}
