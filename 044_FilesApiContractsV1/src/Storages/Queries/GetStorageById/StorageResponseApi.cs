/*
 * Carries the Id, name and region of a storage; the Id defaults to Guid.Empty and the strings to
 * null.
 */
using System;

namespace Files.Api.Contracts.V1.Storages.Queries.GetStorageById
{
    public class StorageResponseApi
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Region { get; set; }
    }
}
