/*
 * Single Guid Id, which is Guid.Empty if never assigned.
 */
using System;

namespace Files.Api.Contracts.V1.StorageCredentials.Commands.CreateStorageCredentials
{
    public class CreateStorageCredentialsResponseApi
    {
        public Guid Id { get; set; }
    }
}
