using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using InTouch.DTO;
using InTouch.DataServicesClient.Client.HttpExtensions;

using Velnonor.Logging;
using Newtonsoft.Json;

namespace InTouch.Client.Clients.License
{
	/// <summary>
	/// Client to access service to retrieve licensed participant links
	/// </summary>
	internal class LicenseClient : ILicenseClient
	{
		private readonly string _serviceUrl;
		private readonly HttpClient _authenticatedClient;
		private readonly ILogger _logger;

		/// <summary>
		/// Takes licenseservice root url
		/// </summary>
		/// <param name="serviceUrl">Root url for license-service</param>
		/// <param name="authenticatedClient">Http client with authentication for accessing service</param>
		/// <param name="logger">A logger</param>
		public LicenseClient(string serviceUrl, HttpClient authenticatedClient, ILogger logger)
		{
			_serviceUrl = serviceUrl;
			_authenticatedClient = authenticatedClient;
			_logger = logger;
		}
		
		/// <inheritdoc />
		public async Task<bool> RequestLicensesRefresh()
		{
			// A refresh counts as successful only when the call completed without fault and the
			// service answered exactly 200; any other success code such as 204 returns false.
			var (isFaulted, statusCode) = await Put("refresh");
			return !isFaulted && statusCode == HttpStatusCode.OK;
		}

		/// <inheritdoc />
		public async Task<CheckLicenseStatus> CheckLicenseStatus()
		{
		    // The service returns a bare integer that is cast straight to the enum, so a number
		    // with no matching member passes through unchecked.
		    return (CheckLicenseStatus) await Request<int>("status");
		}

		private async Task<(bool IsFaulted, HttpStatusCode statusCode)> Put(string urlTermination, string apiVersion = "v1")
		{
			var url = BuildUrl(urlTermination, apiVersion);
			// ContinueWith turns faults and cancellations into a tuple instead of throwing, so
			// callers never see the exception; both map to InternalServerError, while a cancelled
			// call still reports IsFaulted as false.
			return await _authenticatedClient.PutAsync(url, null).ContinueWith(result => (result.IsFaulted,
				result.IsFaulted || result.IsCanceled
					? HttpStatusCode.InternalServerError
					: result.Result?.StatusCode ?? HttpStatusCode.InternalServerError));
		}

		/// <summary>
		/// Partially applied builder for constructing base url with license version
		/// </summary>
		private Func<string, string> BaseUrl =>
			version => _serviceUrl + "/api/" + version + "/license/";

		/// <summary>
		/// Partially applied builder for constructing specific request urls.
		/// </summary>
		private Func<string, string, Uri> BuildUrl =>
			(termination, version) => new Uri(BaseUrl(version) + termination);

		/// <summary>
		/// Both service and repository for license contains primitive types.
		/// This method deserializes a strongly typed response from a WebAPI service call.
		/// </summary>
		/// <param name="urlTermination">Termination of request url, with optional params</param>
		/// <param name="apiVersion">Version of license-service</param>
		/// <typeparam name="T">Any primitive type (forcing strings to be wrapped with quotes)</typeparam>
		/// <returns>The deserialized primitive value returned by the service</returns>
		private Task<T> Request<T>(string urlTermination, string apiVersion = "v1")
		{
			var url = BuildUrl(urlTermination, apiVersion);

			// Timing starts before the GET so the measured time handed to the reader covers the
			// whole round trip.
			var stopWatch = Stopwatch.StartNew();
			return _authenticatedClient.GetAsync(url)
				.ReadPrimitiveFromContent<T>(url, stopWatch, _logger);
		}
	}
}
