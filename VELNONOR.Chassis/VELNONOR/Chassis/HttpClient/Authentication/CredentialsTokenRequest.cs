namespace VELNONOR.Chassis.HttpClient.Authentication
{
    /// <summary>
    /// One client-credentials token: the name clients ask for it by, and what the authority is
    /// sent for it. Scopes are space separated, as OAuth writes them.
    /// </summary>
    public class CredentialsTokenRequest
    {
        public string Name { get; }
        public string ClientId { get; }
        public string ClientSecret { get; }
        public string Scopes { get; }

        public CredentialsTokenRequest(string name, string clientId, string clientSecret, string scopes)
        {
            Name = name;
            ClientId = clientId;
            ClientSecret = clientSecret;
            Scopes = scopes;
        }
    }
}
