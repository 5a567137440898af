/*
 * Reads and toggles service settings for caching, the update timeout, automatic updates and three
 * healing options through endpoints under /api/v1/settings/. Each setting has enable and disable
 * calls that PUT an empty body to a fixed path and ignore the response, plus a getter that GETs
 * the setting's path. With allowFailure false, getters go through ReadPrimitiveFromContent with a
 * stopwatch and the logger. With allowFailure true, they parse the body text themselves and fall
 * back to false.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Velnonor.Logging;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.Client.HttpExtensions;

namespace InTouch.Client.Clients.Settings;

internal class SettingsClient : ISettingsClient
{
	private readonly string _serviceUrl;
	private readonly HttpClient _authenticatedClient;
	private readonly ILogger _logger;

	public SettingsClient(string serviceUrl, HttpClient authenticatedClient, ILogger logger)
	{
		_serviceUrl = serviceUrl;
		_authenticatedClient = authenticatedClient;
		_logger = logger;
	}

	private string BaseUrl => _serviceUrl + "/api/v1/settings/";

	/// <summary>
	/// Returns a plain string so setters can call the string-URI PutAsync overload; getters wrap
	/// the result in a Uri.
	/// </summary>
	private Func<string, string> BuildUrl => termination => BaseUrl + termination;

	/// <summary>
	/// A property, not a field, so each PUT receives its own new StringContent instance.
	/// </summary>
	private static HttpContent EmptyContent => new StringContent(string.Empty);

	private async Task<T> RequestSetting<T>(Uri url)
	{
		var watch = System.Diagnostics.Stopwatch.StartNew();
		return await _authenticatedClient.GetAsync(url).ReadPrimitiveFromContent<T>(url, watch, _logger);
	}

	private async Task<bool> RequestSetting(Uri url)
	{
		// The HTTP status is not checked: any body that bool.TryParse accepts, such as "true" or "
		// False ", is returned whatever the status code.
		var response = await _authenticatedClient.GetAsync(url);
		// Turn the response into a string
		var content = await response.Content.ReadAsStringAsync();

		if (bool.TryParse(content, out var result))
		{
			return result;
		}
		// Empty, non-boolean or error bodies all read as false, so a false result does not
		// distinguish a disabled setting from an error response.
		return false;
	}

	#region CachingEnabled Api Calls

	public async Task EnableUseCaching()
	{
		var url = BuildUrl("caching/enable");
		await _authenticatedClient.PutAsync(url, EmptyContent);
	}

	public async Task DisableUseCaching()
	{
		var url = BuildUrl("caching/disable");
		await _authenticatedClient.PutAsync(url, EmptyContent);
	}

	public async Task<bool> UseCachingEnabled(bool allowFailure = false)
	{
		var url = new Uri(BuildUrl("caching"));

		// allowFailure selects the lenient parser above; otherwise parsing is left to
		// ReadPrimitiveFromContent.
		return allowFailure ? await RequestSetting(url) : await RequestSetting<bool>(url);
	}

	#endregion // Caching

	#region Update Timeout Api Calls

	public async Task SetUpdateTimeout(int secondsTimeout)
	{
		// The timeout goes into the path as its decimal text, e.g. 30 gives "updates/timeout/30".
		var url = BuildUrl($"updates/timeout/{secondsTimeout}");
		await _authenticatedClient.PutAsync(url, EmptyContent);
	}

	public async Task<int> GetUpdateTimeout()
	{
		var url = new Uri(BuildUrl("updates/timeout"));
		return await RequestSetting<int>(url);
	}

	#endregion // Update Timeout

	#region AutomaticUpdates Api Calls

	public async Task EnableAutomaticUpdates()
	{
		var url = BuildUrl("updates/automatic/enable");
		await _authenticatedClient.PutAsync(url, EmptyContent);
	}

	public async Task DisableAutomaticUpdates()
	{
		var url = BuildUrl("updates/automatic/disable");
		await _authenticatedClient.PutAsync(url, EmptyContent);
	}

	public async Task<bool> AutomaticUpdatesEnabled(bool allowFailure = false)
	{
		var url = new Uri(BuildUrl("updates/automatic"));

		return allowFailure ? await RequestSetting(url) : await RequestSetting<bool>(url);
	}

	public async Task TriggerAllUpdates()
	{
		// Uses the strict getter (allowFailure false) to learn the starting state.
		var currentState = await AutomaticUpdatesEnabled();

		// Flipping the setting and flipping it back sends both transitions to the service while
		// leaving automatic updates as they were; e.g. when enabled, it runs disable then enable.
		// The responses of the PUTs are not inspected.
		if (currentState)
		{
			await DisableAutomaticUpdates();
			await EnableAutomaticUpdates();
		}
		else
		{
			await EnableAutomaticUpdates();
			await DisableAutomaticUpdates();
		}
	}
	#endregion // AutomaticUpdates

	#region RepositoryHealing Api Calls

	public async Task EnableRepositoryHealing()
	{
		var url = BuildUrl("healing/repository/enable");
		await _authenticatedClient.PutAsync(url, EmptyContent);
	}

	public async Task DisableRepositoryHealing()
	{
		var url = BuildUrl("healing/repository/disable");
		await _authenticatedClient.PutAsync(url, EmptyContent);
	}

	public async Task<bool> RepositoryHealingEnabled(bool allowFailure = false)
	{
		var url = new Uri(BuildUrl("healing/repository"));

		return allowFailure ? await RequestSetting(url) : await RequestSetting<bool>(url);
	}
	#endregion // RepositoryHealing

	#region InvalidFilesHealing Api Calls

	public async Task EnableInvalidFilesHealing()
	{
		var url = BuildUrl("healing/invalidFiles/enable");
		await _authenticatedClient.PutAsync(url, EmptyContent);
	}

	public async Task DisableInvalidFilesHealing()
	{
		var url = BuildUrl("healing/invalidFiles/disable");
		await _authenticatedClient.PutAsync(url, EmptyContent);
	}

	public async Task<bool> InvalidFilesHealingEnabled(bool allowFailure = false)
	{
		var url = new Uri(BuildUrl("healing/invalidFiles"));

		return allowFailure ? await RequestSetting(url) : await RequestSetting<bool>(url);
	}

	#endregion // InvalidFilesHealing

	#region OrphanFilesHealing Api Calls

	public async Task EnableOrphanFilesHealing()
	{
		var url = BuildUrl("healing/orphanFiles/enable");
		await _authenticatedClient.PutAsync(url, EmptyContent);
	}

	public async Task DisableOrphanFilesHealing()
	{
		var url = BuildUrl("healing/orphanFiles/disable");
		await _authenticatedClient.PutAsync(url, EmptyContent);
	}

	public async Task<bool> OrphanFilesHealingEnabled(bool allowFailure = false)
	{
		var url = new Uri(BuildUrl("healing/orphanFiles"));

		return allowFailure ? await RequestSetting(url) : await RequestSetting<bool>(url);
	}
	#endregion // OrphanFilesHealing
}
