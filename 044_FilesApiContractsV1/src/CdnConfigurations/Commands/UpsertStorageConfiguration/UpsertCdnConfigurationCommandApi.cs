/*
 * Links a file context Id to a CDN credentials Id and adds a base path string; either Guid reads
 * as Guid.Empty when it is never set.
 */
using System;

namespace Files.Api.Contracts.V1.CdnConfigurations.Commands.UpsertStorageConfiguration
{
    public class UpsertCdnConfigurationCommandApi
    {
        public Guid FileContextId { get; set; }

        public Guid CdnCredentialsId { get; set; }

        public string BasePath { get; set; }
    }
}
