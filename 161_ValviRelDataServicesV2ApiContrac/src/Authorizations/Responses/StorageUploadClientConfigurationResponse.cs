/*
 * Upload settings for a bucket store: access-key and secret-key strings, the bucket name, region
 * and base path, and a token. All are plain strings with no defaults.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Authorizations.Responses;

public class  StorageUploadClientConfigurationResponse
{
    #region Properties

    public string CredentialsAccessKey { get; set; }
    public string CredentialsSecretKey { get; set; }
    public string BucketName { get; set; }
    public string BucketRegion { get; set; }
    public string BucketBasePath { get; set; }
    public string Token { get; set; }

    #endregion
}
