/*
 * Carries the Id, the access key and a storage Id; unlike the create command, it has no secret key
 * field.
 */
using System;

namespace Files.Api.Contracts.V1.StorageCredentials.Queries.GetStorageCredentialsById
{
    public class StorageCredentialsResponseApi
    {
        public Guid Id { get; set; }

        public string AccessKey { get; set; }

        public Guid StorageId { get; set; }
    }
}
