using System.Net;
using InTouch.Conventions;
using InTouch.DTO;

namespace InTouch.Service.Tests;

/// <summary>
/// The service's local web API, as the app and the setup call it.
/// </summary>
[Collection("service")]
public class ServiceApiTests
{
    private readonly ServiceFixture _service;

    public ServiceApiTests(ServiceFixture service)
    {
        _service = service;
    }

    [Fact]
    public async Task Settings_are_stored_and_read_back()
    {
        Assert.Equal(HttpStatusCode.OK, (await _service.Client.PutAsync("api/v1/settings/caching/enable", null)).StatusCode);
        Assert.Equal("true", await _service.Text("api/v1/settings/caching"));
        await _service.Client.PutAsync("api/v1/settings/caching/disable", null);
        Assert.Equal("false", await _service.Text("api/v1/settings/caching"));

        await _service.Client.PutAsync("api/v1/settings/updates/timeout/7200", null);
        Assert.Equal("7200", await _service.Text("api/v1/settings/updates/timeout"));

        // The language goes to the machine's global settings; the last one set is the usual one.
        foreach (var lcid in new[] { 1036, 1033 })
        {
            Assert.Equal(HttpStatusCode.OK, (await _service.Client.PutAsync($"api/v1/settings/language/{lcid}", null)).StatusCode);
            Assert.Contains($"\"Culture\": {lcid}", File.ReadAllText(InTouchEnvironment.GlobalSettingsPath));
        }
    }

    [Fact]
    public async Task The_licence_check_finds_no_licence_and_the_store_stays_empty()
    {
        Assert.Equal(HttpStatusCode.OK, (await _service.Client.PutAsync("api/v1/license/refresh", null)).StatusCode);

        await ServiceFixture.Eventually(async () =>
                await _service.Text("api/v1/license/status") == ((int)CheckLicenseStatus.Finished).ToString(),
            "licence check finished");
        Assert.Equal("[]", await _service.Text("api/v2/catalog/store"));
    }

    [Fact]
    public async Task Install_of_a_catalog_app_puts_its_version_in_the_library()
    {
        var app = _service.PublishApp("1.0.0");

        var response = await _service.Client.PostAsync($"api/v1/application/install/{app}?channel={ServiceFixture.Channel}&appVersion=1.0.0", null);

        Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
        await ServiceFixture.Eventually(() => Task.FromResult(Installed(app, "1.0.0")), "files of the installed version");
    }

    [Fact]
    public async Task Install_of_an_app_the_catalog_lacks_is_refused()
    {
        var response = await _service.Client.PostAsync($"api/v1/application/install/NoSuchApp?channel={ServiceFixture.Channel}&appVersion=1.0.0", null);

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    [Fact]
    public async Task Update_installs_the_newer_version()
    {
        var app = _service.PublishApp("1.0.0", "1.1.0");
        var install = await _service.Client.PostAsync($"api/v1/application/install/{app}?channel={ServiceFixture.Channel}&appVersion=1.0.0", null);
        Assert.Equal(HttpStatusCode.Accepted, install.StatusCode);
        await ServiceFixture.Eventually(() => Task.FromResult(Installed(app, "1.0.0")), "first version");

        // No channel: the update's default one.
        var response = await _service.PostOnceNoOperationRuns($"api/v1/application/update/{app}?appVersion=1.1.0");

        Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
        await ServiceFixture.Eventually(() => Task.FromResult(Installed(app, "1.1.0")), "files of the updated version");
    }

    /// <summary>
    /// The install stages the version (here the staging stops at the Windows registry step, so no
    /// version counts as installed); the repair then runs in its own operation context, and the
    /// uninstall gets the controller's refusal.
    /// </summary>
    [Fact]
    public async Task Repair_of_an_installed_app_is_accepted_and_its_uninstall_refused()
    {
        var app = _service.PublishApp("1.0.0");
        await _service.Client.PostAsync($"api/v1/application/install/{app}?channel={ServiceFixture.Channel}&appVersion=1.0.0", null);
        await ServiceFixture.Eventually(() => Task.FromResult(Installed(app, "1.0.0")), "installed version");

        var response = await _service.PostOnceNoOperationRuns($"api/v1/application/repair/{app}?channel={ServiceFixture.Channel}&appVersion=1.0.0");
        var uninstall = await _service.Client.PostAsync($"api/v1/application/uninstall/{app}", null);

        Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, uninstall.StatusCode);
        Assert.Contains("UninstallingAppNotRegisteredInSystemOrApiCalled", await uninstall.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// The setup wizard's install: the setup verb installs the version, and its exit code is the
    /// step where the platform stops it (SetupHostExitCode.FailedAddingAppToRegistry, 16).
    /// </summary>
    [Fact]
    public void The_setup_verb_installs_and_exits_with_the_step_it_stopped_at()
    {
        Assert.True(Installed(_service.SetupApp, "1.0.0"));
        Assert.Equal(16, _service.SetupExitCode);
    }

    /// <summary>
    /// The setup verb switches auto updates off while it installs and back on afterwards.
    /// </summary>
    [Fact]
    public async Task The_setup_verb_turns_auto_updates_back_on()
    {
        await _service.Client.PutAsync("api/v1/settings/updates/automatic/enable", null);
        await _service.Client.PutAsync("api/v1/settings/caching/disable", null);

        await _service.RunWhileStopped($"setup --app {_service.PublishApp("1.0.0")} --channel {ServiceFixture.Channel} --version 1.0.0");

        Assert.Equal("true", await _service.Text("api/v1/settings/updates/automatic"));
        Assert.Equal("false", await _service.Text("api/v1/settings/caching"));
    }

    /// <summary>
    /// The app's installation client sends a version with build metadata as it is.
    /// </summary>
    [Fact]
    public async Task The_app_client_installs_a_version_with_build_metadata()
    {
        var app = _service.PublishApp("1.0.0+b1");
        var container = new global::StructureMap.Container(cfg => cfg.For<Velnonor.Logging.ILogger>().Use(Velnonor.Logging.Log.For("InTouch.Service.Tests")));
        var client = new InTouch.Client.Clients.InTouchClientFactory(container).GenerateInstallationClient();

        var (status, _, _) = await client.RegisterInstallIntentFor(app, ServiceFixture.Channel, "1.0.0+b1");

        Assert.Equal(InTouch.ApiControllers.Domain.RequestInstallStatusCodes.Success, status);
        await ServiceFixture.Eventually(() => Task.FromResult(Installed(app, "1.0.0+b1")), "files of the installed version");
    }

    /// <summary>
    /// The version's folder holds the file its manifest lists, with the content the stand-in serves.
    /// </summary>
    private static bool Installed(string app, string version)
    {
        var file = Path.Combine(InTouchEnvironment.AppVersionRepositoryFolder(app, version), "content.txt");
        return File.Exists(file) && File.ReadAllText(file) == app + " " + version;
    }
}
