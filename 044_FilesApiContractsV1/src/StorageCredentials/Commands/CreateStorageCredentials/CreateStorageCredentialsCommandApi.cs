/*
 * Holds an access key and a secret key as plain strings, both null until set.
 */
namespace Files.Api.Contracts.V1.StorageCredentials.Commands.CreateStorageCredentials
{
    public class CreateStorageCredentialsCommandApi
    {
        public string AccessKey { get; set; }

        public string SecretKey { get; set; }
    }
}
