/*
 * Calls a local HTTP service to fetch the list of staged applications and to switch automatic
 * updates on or off. Each call creates its own HttpClient and blocks on the async result. Failures
 * are logged with the class name as a prefix and returned as null or false instead of being
 * thrown.
 */
namespace InTouch.Bootstrap.Services.Clients;

using Velnonor.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

public class InTouchClient : IInTouchClient
{
    internal string DefaultVersionString => "0.0.0";

    internal string ServiceAddress => "http://localhost:18800";

    internal string AppVersionRequestUrl(string app) => $"{this.ServiceAddress}/api/v1/catalog/{app}/version";

    internal string StagedApplicationsRequestUrl => $"{this.ServiceAddress}/api/v1/catalog/staged";

    internal string EnableAutoUpdatesRequestUrl => $"{this.ServiceAddress}/api/v1/settings/updates/automatic/enable";

    internal string DisableAutoUpdatesRequestUrl => $"{this.ServiceAddress}/api/v1/settings/updates/automatic/disable";

    internal string IsHealingRunningRequestUrl => $"{this.ServiceAddress}/api/v1/healing/system/running";

    private readonly ILogger _logger;

    public InTouchClient(ILogger logger)
    {
        this._logger = logger;
    }

    public IReadOnlyCollection<string>? GetStagedApplications()
    {
        try
        {
            using var client = new HttpClient();

            var url = this.StagedApplicationsRequestUrl;

            this.LogDebug($"Requesting all staged applications");

            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // Result blocks until the request completes. An HTTP error status makes
            // GetByteArrayAsync throw, and the catch turns that into a null return.
            var stagedApplications = parse(client.GetByteArrayAsync(url).Result);

            this.LogDebug($"Response: {string.Join(",", stagedApplications)}");

            return stagedApplications;
        }
        catch (Exception e)
        {
            this.LogError(e, $"Failed to obtain staged applications");

            return default;
        }
    }

    public bool UpdateAutoUpdatesSetting(bool enable)
    {
        var url = enable ? this.EnableAutoUpdatesRequestUrl : this.DisableAutoUpdatesRequestUrl;
        var action = enable ? "enable" : "disable";

        try
        {
            // The 8-second timeout bounds the blocking wait; a timeout surfaces as an exception
            // from Result, and the method returns false.
            using var client = new HttpClient() { Timeout = TimeSpan.FromMilliseconds(8000) };

            this.LogDebug($"Requesting {action} auto updates settings");

            // The PUT carries an empty body and only the status code matters:
            // EnsureSuccessStatusCode turns a non-success reply into an exception, which leads to
            // false.
            var result = client.PutAsync(url, new StringContent(""));

            result.Result.EnsureSuccessStatusCode();

            this.LogDebug($"Auto updates settings submitted with success: {action}");

            return true;
        }
        catch (Exception e)
        {
            this.LogError(e, $"Failed to {action} auto updates");

            return false;
        }
    }

    public static string[] parse(byte[] json) => JsonConvert.DeserializeObject<string[]>(Encoding.UTF8.GetString(json));

    protected void LogDebug(string message) => this._logger.Debug($"[{this.GetType().Name}] {message}");

    protected void LogError(Exception ex, string message) => this._logger.Error(ex, $"[{this.GetType().Name}] {message}");
}
