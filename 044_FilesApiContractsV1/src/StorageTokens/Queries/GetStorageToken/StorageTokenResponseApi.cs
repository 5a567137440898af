/*
 * Bundles an access key, a secret key and a session token with an expiration DateTime. That
 * DateTime reads as DateTime.MinValue if it is never assigned.
 */
using System;

namespace Files.Api.Contracts.V1.StorageTokens.Queries.GetStorageToken
{
    public class StorageTokenResponseApi
    {
        public string AccessKey { get; set; }

        public string SecretKey { get; set; }

        public string SessionToken { get; set; }

        public DateTime ExpirationDate { get; set; }
    }
}
