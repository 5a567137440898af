/*
 * Exposes the Id, a CdnId, the key pair Id and the IP range; unlike the create command, it has no
 * certificate field.
 */
using System;

namespace Files.Api.Contracts.V1.CdnCredentials.Queries.GetCdnCredentialsById
{
    public class CdnCredentialsResponseApi
    {
        public Guid Id { get; set; }

        public Guid CdnId { get; set; }

        public string KeyPairId { get; set; }

        public string IpRange { get; set; }
    }
}
