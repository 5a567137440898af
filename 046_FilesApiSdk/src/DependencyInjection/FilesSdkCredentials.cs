namespace Files.Api.Sdk.DependencyInjection
{
    /// <summary>
    /// Settings of the Files API client, bound from the "FilesSdkCredentials" section: the API's
    /// base address and the client-credentials login at the authority.
    /// </summary>
    public class FilesSdkCredentials
    {
        public string ApiUrl { get; set; }
        public string Authority { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scopes { get; set; }
    }
}
