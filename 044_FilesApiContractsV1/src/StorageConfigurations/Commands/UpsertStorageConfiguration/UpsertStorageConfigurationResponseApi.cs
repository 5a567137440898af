/*
 * One Guid Id, which is Guid.Empty if never set.
 */
using System;

namespace Files.Api.Contracts.V1.StorageConfigurations.Commands.UpsertStorageConfiguration
{
    public class UpsertStorageConfigurationResponseApi
    {
        public Guid Id { get; set; }
    }
}
