// Stand-in for the cloud Data Services V2 API that the InTouch DataServices SDK (104) calls, with the
// token authority that issues its client-credentials tokens and the CDN the downloader fetches files
// from. Everything it answers comes from a folder:
//   manifests/<app>/<channel>/<version>.json   one ApplicationManifestResponse per published version
//   files/<url-encoded hash>                    file contents, served by hash at /files/<hash>
//   licenses.json                               product lines (LicenseResponse[]), optional
// The latest version of an app in a channel is the highest version number found there.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;
using InTouch.DataServicesV2.Api.Contracts.V1.Authorizations.Responses;
using InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Requests.Queries;
using InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Responses;
using InTouch.DataServicesV2.Api.Contracts.V1.Licenses.Responses;

namespace DataServicesServer;

public sealed class DataServicesServer : IAsyncDisposable
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    private readonly WebApplication _app;
    private readonly string _folder;
    private readonly string _clientId;
    private readonly string _clientSecret;
    private readonly ConcurrentDictionary<string, bool> _accessTokens = new();

    /// <summary>http://127.0.0.1:port, once started.</summary>
    public string BaseAddress { get; private set; }

    public DataServicesServer(string folder, string clientId, string clientSecret, int port = 0)
    {
        _folder = folder;
        _clientId = clientId;
        _clientSecret = clientSecret;
        Directory.CreateDirectory(Path.Combine(_folder, "manifests"));
        Directory.CreateDirectory(Path.Combine(_folder, "files"));

        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        _app = builder.Build();
        Map(_app);
    }

    public async Task StartAsync()
    {
        await _app.StartAsync();
        BaseAddress = _app.Urls.First().TrimEnd('/');
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync() => await _app.DisposeAsync();

    private void Map(WebApplication app)
    {
        app.MapPost("/connect/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var (id, secret) = ClientCredentials(request, form);
            // A wrong grant type and wrong credentials both give 400 invalid_client; OAuth 2.0
            // asks unsupported_grant_type for the first, and 401 when the client sent a Basic
            // header.
            if (form["grant_type"] != "client_credentials" || id != _clientId || secret != _clientSecret)
                return Results.Json(new { error = "invalid_client" }, statusCode: 400);
            var token = Guid.NewGuid().ToString("N");
            // Tokens stay valid as long as the server runs: expires_in claims 3600 seconds, but
            // nothing here ever removes a token.
            _accessTokens[token] = true;
            return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 3600, scope = (string)form["scope"] });
        });

        app.MapGet("/api/health", () => Results.Text("Healthy"));

        // The CDN: files by hash, no token asked (RequiresToken is false in the download configuration).
        app.MapGet("/files/{hash}", (string hash) =>
        {
            var path = FilePath(Uri.UnescapeDataString(hash));
            return File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
        });

        var api = app.MapGroup("/api/v1").AddEndpointFilter(async (context, next) =>
            Authorized(context.HttpContext.Request) ? await next(context) : Results.Unauthorized());

        api.MapGet("/authorization/download-config", () => new StorageDownloadClientConfigurationResponse
        {
            HostType = "AWSCloudFront",
            FileBaseUrl = BaseAddress + "/files/",
            PublicFileBaseUrl = BaseAddress + "/files/",
            RequiresToken = false
        });

        api.MapGet("/manifest/latest/versions", (HttpRequest request) =>
        {
            var names = request.Query["ApplicationNames"].ToArray();
            var channels = request.Query["Channels"].ToArray();
            var result = new List<ApplicationVersionResponse>();
            for (var i = 0; i < names.Length && i < channels.Length; i++)
            {
                var manifest = Latest(names[i], channels[i]);
                if (manifest == null) continue;
                result.Add(new ApplicationVersionResponse
                {
                    Name = manifest.Name,
                    Channel = manifest.Channel,
                    Version = manifest.Version,
                    CommercialVersion = manifest.CommercialVersion,
                    RelatedApps = (manifest.RelatedApps ?? Enumerable.Empty<RelatedApplicationResponse>())
                        .Select(r => new ApplicationVersionResponse { Name = r.Name, Version = r.Version }).ToList()
                });
            }
            return Results.Json(result, Json);
        });

        api.MapGet("/manifest/{app}/plugins", (string app, HttpRequest request) =>
        {
            var manifest = Find(app, request.Query["ChannelName"], request.Query["BuildVersion"]);
            return manifest == null
                ? Results.NotFound()
                : Results.Json((manifest.Plugins ?? Enumerable.Empty<ApplicationFileDependencyResponse>())
                    .Select(p => new AppPluginResponse { Name = p.FileName }).ToList(), Json);
        });

        api.MapGet("/manifest/{app}", (string app, HttpRequest request) =>
        {
            var manifest = Find(app, request.Query["ChannelName"], request.Query["BuildVersion"]);
            return manifest == null ? Results.NotFound() : Results.Json(manifest, Json);
        });

        api.MapGet("/catalog/channels", () => new AvailableChannelsResponse { Channels = Channels() });

        api.MapGet("/catalog/applications", (HttpRequest request) =>
        {
            var channels = request.Query["channels"].ToArray();
            return Results.Json(LatestOfEachApp(channels.Length == 0 ? Channels() : channels)
                .Select(m => new AvailableAppResponse
                {
                    Name = m.Name, Type = m.Type, FullVersion = m.Version, CommercialVersion = m.CommercialVersion,
                    SalesForceProductVersion = m.SalesForceProductVersion, Channel = m.Channel, Resources = m.Resources,
                    RelatedApps = m.RelatedApps?.Select(r => r.Name).ToList()
                }).ToList(), Json);
        });

        // The catalog a machine may see for its licences: each latest version, with the entitlement
        // the query reports for its Salesforce product version ("NotFound" when the query has none).
        api.MapPost("/catalog/applications/licenses", async (HttpRequest request) =>
        {
            var query = await JsonSerializer.DeserializeAsync<GetAvailableApplicationsPerLicenseQuery>(request.Body, Json)
                        ?? new GetAvailableApplicationsPerLicenseQuery();
            var channels = string.IsNullOrEmpty(query.ChannelsFilter)
                ? Channels()
                : Channels().Where(c => c.Equals(query.ChannelsFilter, StringComparison.OrdinalIgnoreCase)).ToList();
            return Results.Json(LatestOfEachApp(channels).Select(m => new AvailableAppPerLicenseResponse
            {
                Name = m.Name, Type = m.Type, FullVersion = m.Version, CommercialVersion = m.CommercialVersion,
                SalesForceProductVersion = m.SalesForceProductVersion, Channel = m.Channel,
                RelatedApps = m.RelatedApps?.Select(r => r.Name).ToList(),
                LicenseEntitlement = query.SalesForceLicenses?
                    .FirstOrDefault(l => l.SalesForceProductVersion == m.SalesForceProductVersion)?
                    .Licenses?.Select(l => l.Status.ToString()).FirstOrDefault() ?? "NotFound"
            }).ToList(), Json);
        });

        api.MapGet("/licenses", () =>
        {
            var path = Path.Combine(_folder, "licenses.json");
            var lines = File.Exists(path)
                ? JsonSerializer.Deserialize<List<LicenseResponse>>(File.ReadAllText(path), Json)
                : new List<LicenseResponse>();
            return Results.Json(lines, Json);
        });
    }

    /// <summary>
    /// Where the file with that hash (base64, so it may hold '/' and '+') is kept.
    /// </summary>
    public string FilePath(string hash) => Path.Combine(_folder, "files", System.Net.WebUtility.UrlEncode(hash));

    private IReadOnlyCollection<string> Channels() =>
        Directory.EnumerateDirectories(Path.Combine(_folder, "manifests"))
            .SelectMany(Directory.EnumerateDirectories)
            .Select(Path.GetFileName)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

    private IEnumerable<ApplicationManifestResponse> LatestOfEachApp(IEnumerable<string> channels) =>
        Directory.EnumerateDirectories(Path.Combine(_folder, "manifests"))
            .Select(Path.GetFileName)
            .SelectMany(app => channels.Select(channel => Latest(app, channel)))
            .Where(m => m != null);

    private ApplicationManifestResponse Latest(string app, string channel) => Find(app, channel, null);

    /// <summary>
    /// The manifest of that version, or the highest version of the channel when none is asked for.
    /// Channel names match regardless of case.
    /// </summary>
    private ApplicationManifestResponse Find(string app, string channel, string version)
    {
        var appFolder = Path.Combine(_folder, "manifests", app ?? "");
        if (string.IsNullOrEmpty(app) || string.IsNullOrEmpty(channel) || !Directory.Exists(appFolder)) return null;
        var folder = Directory.EnumerateDirectories(appFolder)
            .FirstOrDefault(d => string.Equals(Path.GetFileName(d), channel, StringComparison.OrdinalIgnoreCase));
        if (folder == null) return null;

        var file = string.IsNullOrEmpty(version)
            ? Directory.EnumerateFiles(folder, "*.json").OrderByDescending(f => VersionKey(Path.GetFileNameWithoutExtension(f))).FirstOrDefault()
            : Path.Combine(folder, version + ".json");
        return file != null && File.Exists(file)
            ? JsonSerializer.Deserialize<ApplicationManifestResponse>(File.ReadAllText(file), Json)
            : null;
    }

    private static Version VersionKey(string name) =>
        Version.TryParse(new string(name.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()).Trim('.'), out var v) ? v : new Version(0, 0);

    private bool Authorized(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        // The scheme must read exactly "Bearer " with one space, and nothing may follow the token;
        // HTTP matches scheme names regardless of case, so "bearer" is refused here.
        return header.StartsWith("Bearer ") && _accessTokens.ContainsKey(header["Bearer ".Length..]);
    }

    private static (string id, string secret) ClientCredentials(HttpRequest request, IFormCollection form)
    {
        var header = request.Headers.Authorization.ToString();
        if (header.StartsWith("Basic "))
        {
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header["Basic ".Length..])).Split(':', 2);
            return (Uri.UnescapeDataString(pair[0]), Uri.UnescapeDataString(pair[1]));
        }
        return (form["client_id"], form["client_secret"]);
    }
}
