using System.Diagnostics;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;

namespace InTouch.Service.Tests;

/// <summary>
/// The InTouch service (101): its setup verb once, then service mode, as its own process on
/// localhost:18800, with the Data
/// Services stand-in on loopback serving one app ("Demo" plus a run suffix) in channel Stable.
/// The broker is the Mosquitto the CI starts (INTOUCH_IPC_PORT).
/// </summary>
public sealed class ServiceFixture : IAsyncLifetime
{
    public const string ServiceUrl = "http://localhost:18800";
    public const string Channel = "Stable";

    private readonly string _folder = Path.Combine(Path.GetTempPath(), "intouch-service-tests-" + Guid.NewGuid().ToString("N"));
    private DataServicesServer.DataServicesServer _dataServices;
    private Process _service;
    private TextWriter _log;

    /// <summary>The app the setup verb installed before the service started, and its exit code.</summary>
    public string SetupApp { get; private set; }
    public int SetupExitCode { get; private set; }

    /// <summary>
    /// A new app name for this run, published in the stand-in's catalog with the given versions.
    /// </summary>
    public string PublishApp(params string[] versions)
    {
        var app = "Demo" + Guid.NewGuid().ToString("N")[..8];
        foreach (var version in versions) Publish(app, version, app + " " + version);
        return app;
    }
    public HttpClient Client { get; } = new() { BaseAddress = new Uri(ServiceUrl), Timeout = TimeSpan.FromSeconds(30) };

    public async Task InitializeAsync()
    {
        _dataServices = new DataServicesServer.DataServicesServer(_folder, "data-services-sdk", "data-services-sdk-secret");
        Directory.CreateDirectory(Path.Combine(_folder, "files"));
        await File.WriteAllTextAsync(Path.Combine(_folder, "licenses.json"),
            JsonSerializer.Serialize(new[] { new { name = "DemoLine", salesForceProductVersions = new[] { "DEMO-1" } } }));
        await _dataServices.StartAsync();
        _log = TextWriter.Synchronized(new StreamWriter(Path.Combine(_folder, "service.log")) { AutoFlush = true });

        // The setup verb refuses to run beside a running service, so it runs first.
        SetupApp = PublishApp("1.0.0");
        var setup = Start($"setup --app {SetupApp} --channel {Channel} --version 1.0.0");
        await setup.WaitForExitAsync(new CancellationTokenSource(TimeSpan.FromMinutes(2)).Token);
        SetupExitCode = setup.ExitCode;

        _service = Start("service");

        for (var i = 0; i < 120; i++)
        {
            try
            {
                // The service heals itself when it starts, and refuses operations while it does.
                if ((await Client.GetAsync("api/health")).StatusCode == HttpStatusCode.OK &&
                    await Text("api/v1/healing/system/running") == "false") return;
            }
            catch (HttpRequestException)
            {
            }

            if (_service.HasExited) throw new InvalidOperationException($"The service exited with {_service.ExitCode}");
            await Task.Delay(500);
        }

        throw new TimeoutException("The service did not answer api/health");
    }

    /// <summary>
    /// The service's build output run with the given verb; its console goes to service.log in the
    /// test folder.
    /// </summary>
    private Process Start(string verb)
    {
        var serviceFolder = ServiceOutputFolder();
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(serviceFolder, "InTouch.Service.dll")}\" {verb}")
        {
            WorkingDirectory = serviceFolder,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        start.Environment["DataServicesSdkCredentials__ApiUrl"] = _dataServices.BaseAddress;
        start.Environment["DataServicesSdkCredentials__Authority"] = _dataServices.BaseAddress;
        var process = Process.Start(start)!;
        process.OutputDataReceived += (_, line) => _log.WriteLine(line.Data);
        process.ErrorDataReceived += (_, line) => _log.WriteLine(line.Data);
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    /// <summary>
    /// Posts the request, and asks again while the service refuses it because the app's previous
    /// operation still runs (it goes on a little after the version's files exist), within a minute.
    /// </summary>
    public async Task<HttpResponseMessage> PostOnceNoOperationRuns(string path)
    {
        HttpResponseMessage response = null;
        await Eventually(async () =>
        {
            response = await Client.PostAsync(path, null);
            return !(await response.Content.ReadAsStringAsync()).Contains("ApplicationsManagerIsAlreadyRunningInSystem");
        }, "the app's previous operation ended");
        return response;
    }

    /// <summary>
    /// Stops the service, runs the verb (the verbs refuse to run beside it) and starts the service
    /// again; returns the verb's exit code.
    /// </summary>
    public async Task<int> RunWhileStopped(string verb)
    {
        _service.Kill(entireProcessTree: true);
        await _service.WaitForExitAsync();
        var run = Start(verb);
        await run.WaitForExitAsync(new CancellationTokenSource(TimeSpan.FromMinutes(2)).Token);
        _service = Start("service");
        await Eventually(async () =>
        {
            try
            {
                return (await Client.GetAsync("api/health")).StatusCode == HttpStatusCode.OK &&
                       await Text("api/v1/healing/system/running") == "false";
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }, "the service answered again");
        return run.ExitCode;
    }

    public async Task<string> Text(string path) => await (await Client.GetAsync(path)).Content.ReadAsStringAsync();

    /// <summary>
    /// Polls until the condition holds, or fails after a minute.
    /// </summary>
    public static async Task Eventually(Func<Task<bool>> condition, string what)
    {
        for (var i = 0; i < 120; i++)
        {
            if (await condition()) return;
            await Task.Delay(500);
        }

        throw new TimeoutException(what);
    }

    public async Task DisposeAsync()
    {
        if (_service is { HasExited: false })
        {
            _service.Kill(entireProcessTree: true);
            await _service.WaitForExitAsync();
        }

        await _dataServices.DisposeAsync();
        Client.Dispose();
    }

    private void Publish(string app, string version, string content)
    {
        var bytes = System.Text.Encoding.UTF8.GetBytes(content);
        var hash = Convert.ToBase64String(SHA1.HashData(bytes));
        File.WriteAllBytes(_dataServices.FilePath(hash), bytes);

        var folder = Directory.CreateDirectory(Path.Combine(_folder, "manifests", app, Channel)).FullName;
        File.WriteAllText(Path.Combine(folder, version + ".json"), JsonSerializer.Serialize(new
        {
            name = app, channel = Channel, version, commercialVersion = version, salesForceProductVersion = "DEMO-1",
            type = "Application", executablePath = "content.txt", executableArgs = "",
            dependencies = new[] { new { fileName = "content.txt", destinationPath = "", fileHash = hash, functionalHash = hash, fileSize = bytes.Length } }
        }));
    }

    /// <summary>
    /// The service's build output of the same configuration as this test's.
    /// </summary>
    private static string ServiceOutputFolder()
    {
        var testOutput = new DirectoryInfo(AppContext.BaseDirectory);
        var configuration = testOutput.Parent!.Name;
        var root = testOutput;
        while (!File.Exists(Path.Combine(root.FullName, "Suite.slnx"))) root = root.Parent!;
        return Path.Combine(root.FullName, "101_InTouchService", "bin", configuration, testOutput.Name);
    }
}

[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<ServiceFixture>
{
}
