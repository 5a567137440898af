/*
 * Carries one Guid Id, which is Guid.Empty if never assigned.
 */
using System;

namespace Files.Api.Contracts.V1.CdnConfigurations.Commands.UpsertStorageConfiguration
{
    public class UpsertCdnConfigurationResponseApi
    {
        public Guid Id { get; set; }
    }
}
