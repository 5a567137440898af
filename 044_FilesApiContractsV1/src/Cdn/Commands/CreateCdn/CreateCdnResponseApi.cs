/*
 * Holds one Guid Id, which stays Guid.Empty unless assigned.
 */
using System;

namespace Files.Api.Contracts.V1.Cdn.Commands.CreateCdn
{
    public class CreateCdnResponseApi
    {
        public Guid Id { get; set; }
    }
}
