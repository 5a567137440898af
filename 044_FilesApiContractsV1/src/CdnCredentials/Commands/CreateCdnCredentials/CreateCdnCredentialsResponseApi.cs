/*
 * Single Guid Id property, which is Guid.Empty when unset.
 */
using System;

namespace Files.Api.Contracts.V1.CdnCredentials.Commands.CreateCdnCredentials
{
    public class CreateCdnCredentialsResponseApi
    {
        public Guid Id { get; set; }
    }
}
