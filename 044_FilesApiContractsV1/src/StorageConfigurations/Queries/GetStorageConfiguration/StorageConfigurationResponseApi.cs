/*
 * Holds name, region and base path strings, all null until set; it has no Id property.
 */
namespace Files.Api.Contracts.V1.StorageConfigurations.Queries.GetStorageConfiguration
{
    public class StorageConfigurationResponseApi
    {
        public string Name { get; set; }

        public string Region { get; set; }

        public string BasePath { get; set; }
    }
}
