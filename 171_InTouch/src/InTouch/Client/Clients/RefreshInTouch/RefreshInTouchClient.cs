/*
 * Asks the service to sync or refresh its InTouch state through POSTs with no body. Each call
 * reports true only when the request neither faults nor returns any status other than 200 OK.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace InTouch.Client.Clients.RefreshInTouch;

internal class RefreshInTouchClient : IRefreshInTouchClient
{
	private readonly string _serviceUrl;
	private readonly HttpClient _authenticatedClient;

	public RefreshInTouchClient(string serviceUrl, HttpClient authenticatedClient)
	{
		_serviceUrl = serviceUrl;
		_authenticatedClient = authenticatedClient;
	}

	public async Task<bool> SyncRefreshInTouchStatus()
	{
		var (faulted, result) = await Post("sync");

		return !faulted && result == HttpStatusCode.OK;
	}

	public async Task<bool> RefreshInTouch()
	{
		var (faulted, result) = await Post("refresh");
		return !faulted && result == HttpStatusCode.OK;
	}

	/// <summary>
	/// Example: BuildUrl("sync", "v1") yields _serviceUrl + "/api/v1/refreshinTouch/sync".
	/// </summary>
	private Func<string, string> BaseUrl => version => _serviceUrl + "/api/" + version + "/refreshinTouch/";

	private Func<string, string, Uri> BuildUrl => (termination, version) => new Uri(BaseUrl(version) + termination);

	private async Task<(bool Faulted, HttpStatusCode StatusCode)> Post(string urlTermination, string apiVersion = "v1")
	{
		var url = BuildUrl(urlTermination, apiVersion);
		// ContinueWith absorbs exceptions, so a faulted or cancelled request never throws to the
		// caller and is reported as InternalServerError. The fault flag is set only for a failure,
		// not for a cancellation.
		return await _authenticatedClient
			.PostAsync(url, null)
			.ContinueWith(result => (result.IsFaulted,
				result.Status == TaskStatus.RanToCompletion
					? result.Result?.StatusCode ?? HttpStatusCode.InternalServerError
					: HttpStatusCode.InternalServerError));
	}
}
