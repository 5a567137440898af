/*
 * Carries a key pair Id, certificate bytes and an IP range; the byte array defaults to null, and
 * nothing here checks its length or format.
 */
namespace Files.Api.Contracts.V1.CdnCredentials.Commands.CreateCdnCredentials
{
    public class CreateCdnCredentialsCommandApi
    {
        public string KeyPairId { get; set; }

        public byte[] Certificate { get; set; }

        public string IpRange { get; set; }
    }
}
