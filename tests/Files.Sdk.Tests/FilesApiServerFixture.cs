namespace Files.Sdk.Tests;

/// <summary>
/// The Files API stand-in on 127.0.0.1 with a fresh folder, and the settings that point the SDK at it.
/// One for all tests: the storage endpoint is a process-wide setting.
/// </summary>
[CollectionDefinition(Name)]
public sealed class FilesApiServerCollection : ICollectionFixture<FilesApiServerFixture>
{
    public const string Name = "Files API stand-in";
}

public sealed class FilesApiServerFixture : IAsyncLifetime
{
    public const string ClientId = "files-sdk";
    public const string ClientSecret = "files-sdk-secret";

    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "FilesSdkTests_" + Guid.NewGuid().ToString("N"));
    public FilesApiServer.FilesApiServer Server { get; private set; }

    public async Task InitializeAsync()
    {
        Server = new FilesApiServer.FilesApiServer(Path.Combine(Folder, "server"), ClientId, ClientSecret);
        await Server.StartAsync();
        // The storage client resolves its endpoint from the region; the AWS SDK's own setting points it here.
        Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", Server.BaseAddress);
    }

    public Dictionary<string, string> Settings() => new()
    {
        ["FilesSdkCredentials:ApiUrl"] = Server.BaseAddress,
        ["FilesSdkCredentials:Authority"] = Server.BaseAddress,
        ["FilesSdkCredentials:ClientId"] = ClientId,
        ["FilesSdkCredentials:ClientSecret"] = ClientSecret,
        ["FilesSdkCredentials:Scopes"] = "files",
    };

    public async Task DisposeAsync()
    {
        await Server.DisposeAsync();
        if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
    }
}
