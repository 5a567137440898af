namespace InTouch.DataServicesV2.Api.Sdk.Configurations;

/// <summary>
/// Settings of the Data Services API client, bound from the "DataServicesSdkCredentials" section:
/// the API's address, the token authority and the client credentials with their scopes.
/// </summary>
public class DataServicesSdkCredentials
{
    public string ApiUrl { get; set; }

    public string Authority { get; set; }

    public string ClientId { get; set; }

    public string ClientSecret { get; set; }

    public string Scopes { get; set; }
}
