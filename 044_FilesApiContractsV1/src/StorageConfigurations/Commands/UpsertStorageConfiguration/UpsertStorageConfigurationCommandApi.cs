/*
 * Ties a file context Id to a storage credentials Id and adds a base path; each Guid reads as
 * Guid.Empty when unset.
 */
using System;

namespace Files.Api.Contracts.V1.StorageConfigurations.Commands.UpsertStorageConfiguration
{
    public class UpsertStorageConfigurationCommandApi
    {
        public Guid FileContextId { get; set; }

        public Guid StorageCredentialsId { get; set; }

        public string BasePath { get; set; }
    }
}
