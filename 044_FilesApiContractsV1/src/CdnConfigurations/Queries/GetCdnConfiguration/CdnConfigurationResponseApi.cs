/*
 * Two strings, a URL and a base path, both null until set.
 */
namespace Files.Api.Contracts.V1.CdnConfigurations.Queries.GetCdnConfiguration
{
    public class CdnConfigurationResponseApi
    {
        public string Url { get; set; }

        public string BasePath { get; set; }
    }
}
