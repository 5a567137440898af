// Stand-in for the Files API (its /api/v1 endpoints the Files SDK calls), the OAuth authority
// that issues its client-credentials tokens, the CDN the SDK downloads from and the S3 bucket it
// uploads to. One ASP.NET Core app on 127.0.0.1; file records are kept in memory, file contents
// in a folder. S3 requests are checked for the access key and session token it handed out, not
// for their signatures.
using System.Collections.Concurrent;
using System.Text;
using Files.Api.Contracts.V1.CdnConfigurations.Queries.GetCdnConfiguration;
using Files.Api.Contracts.V1.CdnTokens.Queries.GetCdnToken;
using Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext;
using Files.Api.Contracts.V1.FileContexts.Queries.GetFileContextById;
using Files.Api.Contracts.V1.Files.Commands.CreateFile;
using Files.Api.Contracts.V1.Files.Queries.GetFileByContextAndHash;
using Files.Api.Contracts.V1.Files.Queries.GetFileById;
using Files.Api.Contracts.V1.Files.Queries.GetFilesDifferential;
using Files.Api.Contracts.V1.StorageConfigurations.Queries.GetStorageConfiguration;
using Files.Api.Contracts.V1.StorageTokens.Queries.GetStorageToken;
using Microsoft.AspNetCore.Http.Features;

namespace FilesApiServer;

public sealed class FilesApiServer : IAsyncDisposable
{
    public const string BucketName = "files-storage";
    public const string BucketRegion = "eu-west-1";

    private readonly WebApplication _app;
    private readonly string _folder;
    private readonly string _clientId;
    private readonly string _clientSecret;
    private readonly ConcurrentDictionary<string, bool> _accessTokens = new();
    private readonly ConcurrentDictionary<Guid, FileContextResponseApi> _contexts = new();
    private readonly ConcurrentDictionary<Guid, FileResponseApi> _files = new();
    private readonly string _cdnToken = "token=" + Guid.NewGuid().ToString("N");
    /// <summary>
    /// ExpirationDate is only reported: the bucket keeps accepting this session token after that
    /// time, where S3 answers ExpiredToken.
    /// </summary>
    private readonly StorageTokenResponseApi _storageToken = new()
    {
        AccessKey = "AK" + Guid.NewGuid().ToString("N")[..18].ToUpperInvariant(),
        SecretKey = Guid.NewGuid().ToString("N"),
        SessionToken = Guid.NewGuid().ToString("N"),
        ExpirationDate = DateTime.UtcNow.AddHours(1)
    };

    /// <summary>http://127.0.0.1:port, once started.</summary>
    public string BaseAddress { get; private set; }

    public FilesApiServer(string folder, string clientId, string clientSecret, int port = 0)
    {
        _folder = folder;
        _clientId = clientId;
        _clientSecret = clientSecret;
        Directory.CreateDirectory(Path.Combine(_folder, "storage"));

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
            // A wrong grant type also gives invalid_client, and a client that fails with a Basic
            // header gets 400; OAuth 2.0 asks unsupported_grant_type and 401 for these.
            if (form["grant_type"] != "client_credentials" || id != _clientId || secret != _clientSecret)
                return Results.Json(new { error = "invalid_client" }, statusCode: 400);
            var token = Guid.NewGuid().ToString("N");
            // Access tokens are never dropped, whatever expires_in says.
            _accessTokens[token] = true;
            return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 3600, scope = (string)form["scope"] });
        });

        app.MapGet("/api/health", () => Results.Text("Healthy"));

        var api = app.MapGroup("/api/v1").AddEndpointFilter(async (context, next) =>
            Authorized(context.HttpContext.Request) ? await next(context) : Results.Unauthorized());

        api.MapPost("/FilesContext", (CreateFileContextCommandApi command) =>
        {
            var id = command.Id == Guid.Empty ? Guid.NewGuid() : command.Id;
            if (!_contexts.TryAdd(id, new FileContextResponseApi { Id = id, Name = command.Name }))
                return Results.Conflict();
            return Results.Json(new CreateFileContextResponseApi { Id = id });
        });
        api.MapGet("/FilesContext", (Guid id) =>
            _contexts.TryGetValue(id, out var context) ? Results.Json(context) : Results.NotFound());

        api.MapPost("/FilesContext/{fileContextId:guid}/File", (Guid fileContextId, CreateFileCommandApi command) =>
        {
            if (!_contexts.ContainsKey(fileContextId)) return Results.NotFound();
            if (_files.Values.Any(f => f.FileContextId == fileContextId && f.Hash == command.Hash)) return Results.Conflict();
            var file = new FileResponseApi
            {
                Id = Guid.NewGuid(), FileContextId = fileContextId, Hash = command.Hash, Name = command.Name,
                RelativePath = command.RelativePath, SizeInBytes = command.SizeInBytes, Extension = command.Extension, Version = command.Version
            };
            _files[file.Id] = file;
            return Results.Json(new CreateFileResponseApi { Id = file.Id });
        });
        api.MapGet("/FilesContext/{fileContextId:guid}/File/{fileId:guid}", (Guid fileContextId, Guid fileId) =>
            _files.TryGetValue(fileId, out var file) && file.FileContextId == fileContextId ? Results.Json(file) : Results.NotFound());
        api.MapPost("/FilesContext/{fileContextId:guid}/File/Search", (Guid fileContextId, GetFilesByContextAndHashesQueryApi query) =>
            !_contexts.ContainsKey(fileContextId)
                ? Results.NotFound()
                : Results.Json(_files.Values.Where(f => f.FileContextId == fileContextId && query.Hashes.Contains(f.Hash)).ToList()));
        // The files of the context that are not among the ids given.
        api.MapPost("/FileContext/{fileContextId:guid}/File/Differential", (Guid fileContextId, GetFilesDifferentialQueryApi query) =>
            !_contexts.ContainsKey(fileContextId)
                ? Results.NotFound()
                : Results.Json(_files.Values.Where(f => f.FileContextId == fileContextId && !query.FilesId.Contains(f.Id)).ToList()));

        api.MapGet("/FilesContext/{fileContextId:guid}/StorageConfiguration", (Guid fileContextId) =>
            ForContext(fileContextId, () => new StorageConfigurationResponseApi { Name = BucketName, Region = BucketRegion, BasePath = fileContextId.ToString() }));
        api.MapGet("/FilesContext/{fileContextId:guid}/StorageToken", (Guid fileContextId) =>
            ForContext(fileContextId, () => _storageToken));
        api.MapGet("/FilesContext/{fileContextId:guid}/CdnConfiguration", (Guid fileContextId) =>
            ForContext(fileContextId, () => new CdnConfigurationResponseApi { Url = BaseAddress + "/cdn/", BasePath = fileContextId.ToString() }));
        api.MapGet("/FilesContext/{fileContextId:guid}/CdnToken", (Guid fileContextId) =>
            ForContext(fileContextId, () => new CdnTokenResponseApi { UrlSessionToken = _cdnToken }));

        // The CDN: the object key is the whole path after /cdn/, escaped as one segment; the
        // session token is the query string.
        app.MapGet("/cdn/{**key}", (HttpContext context) =>
        {
            if (context.Request.QueryString.Value?.TrimStart('?') != _cdnToken) return Results.StatusCode(403);
            var rawTarget = context.Features.Get<IHttpRequestFeature>().RawTarget;
            var rawPath = rawTarget.Split('?')[0];
            var key = Uri.UnescapeDataString(rawPath["/cdn/".Length..]);
            var path = StoragePath(key);
            return File.Exists(path) ? Results.Bytes(File.ReadAllBytes(path)) : Results.NotFound();
        });

        // The bucket, path style: PUT /{bucket}/{key}.
        app.MapPut($"/{BucketName}/{{**key}}", async (HttpContext context) =>
        {
            var request = context.Request;
            // Only the access key inside the Authorization header and the session token are
            // compared. The x-amz-content-sha256 payload hash is not checked against the body, as
            // S3 does. Credentials in the query string, as presigned URLs carry them, are refused.
            if (!(request.Headers.Authorization.ToString().Contains($"Credential={_storageToken.AccessKey}/") &&
                  request.Headers["x-amz-security-token"] == _storageToken.SessionToken))
                return Results.Text("<Error><Code>AccessDenied</Code><Message>Access Denied</Message></Error>", "application/xml", statusCode: 403);

            var rawPath = context.Features.Get<IHttpRequestFeature>().RawTarget.Split('?')[0];
            var key = Uri.UnescapeDataString(rawPath[($"/{BucketName}/".Length)..]);
            using var body = new MemoryStream();
            await request.Body.CopyToAsync(body);
            var content = IsAwsChunked(request) ? DecodeAwsChunked(body.ToArray()) : body.ToArray();
            await File.WriteAllBytesAsync(StoragePath(key), content);
            context.Response.Headers.ETag = "\"" + Convert.ToHexString(System.Security.Cryptography.MD5.HashData(content)).ToLowerInvariant() + "\"";
            return Results.Ok();
        });
    }

    private IResult ForContext<T>(Guid fileContextId, Func<T> value) =>
        _contexts.ContainsKey(fileContextId) ? Results.Json(value()) : Results.NotFound();

    private bool Authorized(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        // The scheme name is matched case-sensitively, unlike HTTP, so a "bearer" header is
        // refused.
        return header.StartsWith("Bearer ") && _accessTokens.ContainsKey(header["Bearer ".Length..].Trim());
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

    private string StoragePath(string key) => Path.Combine(_folder, "storage", Uri.EscapeDataString(key));

    private static bool IsAwsChunked(HttpRequest request) =>
        request.Headers["x-amz-content-sha256"].ToString().StartsWith("STREAMING-") ||
        request.Headers.ContentEncoding.ToString().Contains("aws-chunked");

    /// <summary>
    /// aws-chunked body: "hex-size[;chunk-signature=...]\r\n" + data + "\r\n", up to a zero-size
    /// chunk followed by optional trailers.
    /// </summary>
    private static byte[] DecodeAwsChunked(byte[] body)
    {
        using var content = new MemoryStream();
        var position = 0;
        while (position < body.Length)
        {
            var lineEnd = IndexOfCrLf(body, position);
            var header = Encoding.ASCII.GetString(body, position, lineEnd - position);
            var size = Convert.ToInt32(header.Split(';')[0].Trim(), 16);
            position = lineEnd + 2;
            if (size == 0) break;
            content.Write(body, position, size);
            position += size + 2;
        }
        return content.ToArray();
    }

    private static int IndexOfCrLf(byte[] bytes, int start)
    {
        for (var i = start; i < bytes.Length - 1; i++)
            if (bytes[i] == '\r' && bytes[i + 1] == '\n') return i;
        return bytes.Length;
    }
}
