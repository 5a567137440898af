/*
 * Drives the Files SDK end to end against the shared local API server from the fixture. Each test
 * builds its own service provider from an appsettings.json written into a fresh content root, so
 * the SDK reads its settings as it would in a host. Uploads go through IFilesSdkUploader, listings
 * through the IFilesSdkClient resolved from the container, and downloads through
 * IFilesSdkDownloader into a store folder. Stored files are named by the URL-encoded base64 SHA-1
 * of their content. The last test checks Partition on an in-memory sequence with no server
 * involved.
 */
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Web;
using Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext;
using Files.Api.Contracts.V1.Files.Queries.GetFileByContextAndHash;
using Files.Api.Sdk;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Commands;
using Files.Sdk.Flow.Nanos;
using Files.Sdk.Installation;
using Files.Sdk.Public;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using StructureMap;

namespace Files.Sdk.Tests;

/// <summary>
/// Tests in one xUnit collection share the single fixture instance and do not run in parallel with
/// each other, which matters because the fixture sets a process-wide environment variable.
/// </summary>
[Collection(FilesApiServerCollection.Name)]
public class FilesSdkTests
{
    private readonly FilesApiServerFixture _fixture;

    public FilesSdkTests(FilesApiServerFixture fixture) => _fixture = fixture;

    /// <summary>
    /// The SDK as a host installs it: its settings come from appsettings.json in the host's
    /// content root.
    /// </summary>
    private IServiceProvider InstallSdk()
    {
        // Each call gets its own content root, so providers built by different tests never share a
        // settings file; the fixture deletes the whole folder when it is disposed.
        var contentRoot = Path.Combine(_fixture.Folder, "host_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(contentRoot);
        // The fixture's keys are flat configuration paths. Splitting on ':' keeps the part after
        // the section, and nesting it back under a FilesSdkCredentials object rebuilds the same
        // path. For example, "FilesSdkCredentials:Scopes" becomes "Scopes" and is written as
        // {"FilesSdkCredentials":{"Scopes":"files"}}.
        var settings = _fixture.Settings().ToDictionary(s => s.Key.Split(':')[1], s => s.Value);
        File.WriteAllText(Path.Combine(contentRoot, "appsettings.json"), JsonSerializer.Serialize(new { FilesSdkCredentials = settings }));

        var services = new ServiceCollection();
        // The environment is registered before InstallFilesSdk runs; its ContentRootPath is the
        // folder holding the appsettings.json written above.
        services.AddSingleton<IHostEnvironment>(new TestHostEnvironment { ContentRootPath = contentRoot, EnvironmentName = "Test" });
        services.InstallFilesSdk();
        return services.BuildServiceProvider();
    }

    private static async Task<Guid> NewContext(IServiceProvider provider)
    {
        var context = Guid.NewGuid();
        // The SDK client comes from the StructureMap IContainer that the provider hands out, not
        // straight from the provider.
        var client = provider.GetRequiredService<IContainer>().GetInstance<IFilesSdkClient>();
        // Tests that list or download through the API create a context first. The missing-file and
        // cache tests pass a fresh, unregistered Guid instead.
        var response = await client.FilesContext.CreateAsync(new CreateFileContextCommandApi { Id = context, Name = "tests" });
        Assert.True(response.IsSuccessStatusCode);
        return context;
    }

    /// <summary>
    /// SHA-1 gives 20 bytes, which base64 turns into 28 characters ending in '='. The alphabet can
    /// also include '/' and '+', so the hash is URL-encoded wherever it becomes a file name.
    /// </summary>
    private static string Sha(byte[] bytes) => Convert.ToBase64String(SHA1.HashData(bytes));

    [Fact]
    public async Task Uploaded_file_is_listed_and_downloads_back_by_hash()
    {
        var provider = InstallSdk();
        var context = await NewContext(provider);
        var bytes = RandomNumberGenerator.GetBytes(5000);
        var hash = Sha(bytes);
        var localFile = Path.Combine(_fixture.Folder, Guid.NewGuid().ToString("N") + ".bin");
        File.WriteAllBytes(localFile, bytes);
        // One token bounds both the upload and the download; if either hangs past 60 s, the test
        // fails with a cancellation.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));

        await provider.GetRequiredService<IFilesSdkUploader>().UploadAsync(
            new UploadCommand(new[] { new UploadFile(localFile, "fonts", ".bin", "1") }, context), timeout.Token);

        var client = provider.GetRequiredService<IContainer>().GetInstance<IFilesSdkClient>();
        // Hashes is filled through a collection initializer, so the query object must already
        // supply that list.
        var listed = await client.FilesContext.GetFilesByContextAndHashesAsync(context, new GetFilesByContextAndHashesQueryApi { Hashes = { hash } });
        // The context is new, so exactly one entry is expected: the file just uploaded.
        var file = Assert.Single(listed.Content!);
        Assert.Equal(bytes.Length, file.SizeInBytes);
        Assert.Equal("fonts", file.RelativePath);

        var store = Path.Combine(_fixture.Folder, "store_" + Guid.NewGuid().ToString("N"));
        await provider.GetRequiredService<IFilesSdkDownloader>().DownloadAsync(
            new DownloadByHashCommand(new[] { hash }, context, store, null), timeout.Token);

        // The download lands under the URL-encoded hash, so '/' becomes "%2f" and '=' becomes
        // "%3d" in the name.
        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(store, HttpUtility.UrlEncode(hash))));
    }

    [Fact]
    public async Task Uploading_a_missing_file_fails()
    {
        var provider = InstallSdk();
        // The path is built but never written, so the upload has no file to read.
        var missing = Path.Combine(_fixture.Folder, Guid.NewGuid().ToString("N") + ".bin");
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));

        var error = await Assert.ThrowsAnyAsync<Exception>(() => provider.GetRequiredService<IFilesSdkUploader>().UploadAsync(
            new UploadCommand(new[] { new UploadFile(missing, "fonts", ".bin", "1") }, Guid.NewGuid()), timeout.Token));

        // The exception is matched by type name only, so the test does not depend on where that
        // type is declared.
        Assert.Equal("UploadFailedException", error.GetType().Name);
    }

    [Fact]
    public async Task Downloading_a_hash_the_api_does_not_know_fails()
    {
        var provider = InstallSdk();
        var context = await NewContext(provider);
        var store = Path.Combine(_fixture.Folder, "store_" + Guid.NewGuid().ToString("N"));
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));

        var error = await Assert.ThrowsAnyAsync<Exception>(() => provider.GetRequiredService<IFilesSdkDownloader>().DownloadAsync(
            new DownloadByHashCommand(new[] { Sha(new byte[] { 1, 2, 3 }) }, context, store, null), timeout.Token));

        Assert.Equal("DownloadFailedException", error.GetType().Name);
    }

    [Fact]
    public async Task A_file_held_in_the_cache_is_copied_into_the_store()
    {
        var provider = InstallSdk();
        var bytes = RandomNumberGenerator.GetBytes(300);
        var hash = Sha(bytes);
        var cache = Path.Combine(_fixture.Folder, "cache_" + Guid.NewGuid().ToString("N"));
        var store = Path.Combine(_fixture.Folder, "store_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(cache);
        // The cache is seeded under the same URL-encoded name the store uses. The context is never
        // created, so the download can only succeed if it is served from the cache.
        File.WriteAllBytes(Path.Combine(cache, HttpUtility.UrlEncode(hash)), bytes);
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));

        await provider.GetRequiredService<IFilesSdkDownloader>().DownloadAsync(
            new DownloadByHashCommand(new[] { hash }, Guid.NewGuid(), store, cache), timeout.Token);

        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(store, HttpUtility.UrlEncode(hash))));
    }

    [Fact]
    public async Task A_command_naming_one_content_twice_completes()
    {
        var provider = InstallSdk();
        var context = await NewContext(provider);
        var bytes = RandomNumberGenerator.GetBytes(400);
        var hash = Sha(bytes);
        var first = Path.Combine(_fixture.Folder, Guid.NewGuid().ToString("N") + ".bin");
        var second = Path.Combine(_fixture.Folder, Guid.NewGuid().ToString("N") + ".bin");
        File.WriteAllBytes(first, bytes);
        File.WriteAllBytes(second, bytes);
        var cache = Path.Combine(_fixture.Folder, "cache_" + Guid.NewGuid().ToString("N"));
        var store = Path.Combine(_fixture.Folder, "store_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(cache);
        File.WriteAllBytes(Path.Combine(cache, HttpUtility.UrlEncode(hash)), bytes);
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));

        await provider.GetRequiredService<IFilesSdkUploader>().UploadAsync(
            new UploadCommand(new[] { new UploadFile(first, "fonts", ".bin", "1"), new UploadFile(second, "fonts", ".bin", "1") }, context), timeout.Token);
        await provider.GetRequiredService<IFilesSdkDownloader>().DownloadAsync(
            new DownloadByHashCommand(new[] { hash, hash }, context, store, cache), timeout.Token);

        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(store, HttpUtility.UrlEncode(hash))));
    }

    [Fact]
    public async Task Content_that_does_not_match_its_hash_is_not_stored()
    {
        var provider = InstallSdk();
        var context = await NewContext(provider);
        var bytes = RandomNumberGenerator.GetBytes(300);
        var localFile = Path.Combine(_fixture.Folder, Guid.NewGuid().ToString("N") + ".bin");
        File.WriteAllBytes(localFile, bytes);
        var store = Path.Combine(_fixture.Folder, "store_" + Guid.NewGuid().ToString("N"));
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        await provider.GetRequiredService<IFilesSdkUploader>().UploadAsync(
            new UploadCommand(new[] { new UploadFile(localFile, "fonts", ".bin", "1") }, context), timeout.Token);
        // The bucket's copy changes behind the API's back.
        foreach (var stored in Directory.GetFiles(Path.Combine(_fixture.Folder, "server", "storage"), context + "*"))
            File.WriteAllBytes(stored, new byte[] { 9, 9, 9 });

        // The bytes the server now returns no longer hash to the requested value, so the
        // downloader has to reject them.
        var error = await Assert.ThrowsAnyAsync<Exception>(() => provider.GetRequiredService<IFilesSdkDownloader>().DownloadAsync(
            new DownloadByHashCommand(new[] { Sha(bytes) }, context, store, null), timeout.Token));

        Assert.Equal("DownloadFailedException", error.GetType().Name);
        // A rejected download must leave no file behind in the store, not even a partial one.
        Assert.False(File.Exists(Path.Combine(store, HttpUtility.UrlEncode(Sha(bytes)))));
    }

    [Fact]
    public void Partition_halves_subscribed_one_after_the_other_both_get_their_items()
    {
        // The source is synchronous, and the halves are subscribed one after the other. The second
        // subscription still has to receive the odd items, so Partition cannot rely on both halves
        // being subscribed together.
        var (even, odd) = new[] { 1, 2, 3, 4 }.ToObservable().Partition(i => i % 2 == 0);
        var evens = new List<int>();
        var odds = new List<int>();

        even.Subscribe(evens.Add);
        odd.Subscribe(odds.Add);

        Assert.Equal(new[] { 2, 4 }, evens);
        Assert.Equal(new[] { 1, 3 }, odds);
    }

    /// <summary>
    /// This is the smallest host environment InstallFilesSdk needs here; ContentRootFileProvider is
    /// left null.
    /// </summary>
    private class TestHostEnvironment : IHostEnvironment
    {
        public string EnvironmentName { get; set; }
        public string ApplicationName { get; set; } = "Files.Sdk.Tests";
        public string ContentRootPath { get; set; }
        public IFileProvider ContentRootFileProvider { get; set; }
    }
}
