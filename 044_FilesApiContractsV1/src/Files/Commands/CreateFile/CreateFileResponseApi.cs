/*
 * Single Guid Id, which is Guid.Empty when not assigned.
 */
using System;

namespace Files.Api.Contracts.V1.Files.Commands.CreateFile
{
    public class CreateFileResponseApi
    {
        public Guid Id { get; set; }
    }
}
