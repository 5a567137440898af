/*
 * Holds one Guid Id, which is Guid.Empty unless assigned.
 */
using System;

namespace Files.Api.Contracts.V1.Storages.Commands.CreateStorage
{
    public class CreateStorageResponseApi
    {
        public Guid Id { get; set; }
    }
}
