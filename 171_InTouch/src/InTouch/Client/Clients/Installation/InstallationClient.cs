/*
 * Sends install, update, repair, uninstall and cancel requests to the service's application API
 * and turns each HTTP reply into a typed status code. Each public call builds its URI through a
 * matching Build*Uri helper under BaseUrl. It then posts an empty JSON object (or, for cancel,
 * puts an empty string body) and passes the response, a started stopwatch and the logger to
 * ReadStatusCodeAndRawContent to get the status code and raw body. A 202 Accepted becomes Success
 * plus an operation id read from the body, selected error codes have their status read from the
 * body, and any other code maps to the enum's Error value.
 */
using InTouch.ApiControllers.Domain;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.Client.HttpExtensions;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using Velnonor.Logging;

namespace InTouch.Client.Clients.Installation
{
    internal sealed class InstallationClient : IInstallationClient
    {
        /// <summary>
        /// A version equal to this text, compared case-insensitively, is treated like an empty
        /// version: the appVersion parameter is left out of the request URI.
        /// </summary>
        private const string DefaultVersion = "LATEST";

        private readonly string _serviceUrl;
        private readonly HttpClient _authenticatedClient;
        private readonly ILogger _logger;

        public InstallationClient(string serviceUrl, HttpClient authenticatedClient, ILogger logger)
        {
            _serviceUrl = serviceUrl;
            _authenticatedClient = authenticatedClient;
            _logger = logger;
        }

        /// <summary>
        /// Every endpoint path below is appended to this by plain concatenation, so a service URL
        /// ending in a slash would produce a double slash before "api".
        /// </summary>
        private string BaseUrl => _serviceUrl + "/api/v1/application/";

        #region Client Api Calls

        /// <summary>
        /// queuedApps is always an empty list here; only RegisterUninstallIntentFor can return
        /// anything else in that slot.
        /// </summary>
        public async Task<(RequestRepairStatusCodes status, string operationId, IReadOnlyCollection<string> queuedApps)> RegisterRepairIntentFor(
            string appName,
            string channel,
            string version,
            string cache,
            bool repairRelatedApps = false)
        {
            var uri = BuildRepairUri(appName, channel, version, cache, repairRelatedApps);

            var stopwatch = Stopwatch.StartNew();

            // The anonymous empty object is serialized by the JSON formatter, so the request body
            // is {} with a JSON content type; every parameter travels in the URI.
            var (statusCode, responseContent) = await _authenticatedClient.PostAsync(uri, new { }, new JsonMediaTypeFormatter()).ReadStatusCodeAndRawContent(uri, stopwatch, _logger);

            switch (statusCode)
            {
                case HttpStatusCode.Accepted:
                    {
                        // The returned operation id is entity.RequestedInstallId taken from the
                        // response body.
                        return (RequestRepairStatusCodes.Success, ReadOperationIdFromGenericResponseContent<string>(responseContent), new List<string>());
                    }
                case HttpStatusCode.BadRequest:
                // For these codes the enum value comes from the body's StatusCode field rather
                // than from the HTTP code; a body without that field yields default(T).
                case HttpStatusCode.Forbidden:
                    {
                        var readRepairStatusCode = ReadStatusCodeFromGenericResponseContent<RequestRepairStatusCodes>(responseContent);
                        return (readRepairStatusCode, string.Empty, new List<string>());
                    }
            }

            // Any other HTTP status, including 200 OK and server errors, collapses to Error with
            // no operation id.
            return (RequestRepairStatusCodes.Error, string.Empty, new List<string>());
        }

        public async Task<(RequestInstallStatusCodes status, string operationId, IReadOnlyCollection<string> queuedApps)> RegisterInstallIntentFor(
            string appName, string channel, string version, string cache = "", bool checkLatest = true)
        {
            var uri = BuildInstallUri(appName, channel, version, cache, checkLatest);

            var stopwatch = Stopwatch.StartNew();

            var (statusCode, responseContent) = await _authenticatedClient.PostAsync(uri, new { }, new JsonMediaTypeFormatter()).ReadStatusCodeAndRawContent(uri, stopwatch, _logger);

            switch (statusCode)
            {
                case HttpStatusCode.Accepted:
                {
                    return (RequestInstallStatusCodes.Success, ReadOperationIdFromGenericResponseContent<string>(responseContent), new List<string>());
                }
                // Unlike repair and uninstall, a 200 OK here is also decoded from the body's
                // StatusCode rather than treated as Error, and the operation id is then empty.
                case HttpStatusCode.OK:
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.Forbidden:
                {
                    var readInstallStatusCode = ReadStatusCodeFromGenericResponseContent<RequestInstallStatusCodes>(responseContent);
                    return (readInstallStatusCode, string.Empty, new List<string>());
                }
            }

            return (RequestInstallStatusCodes.Error, string.Empty, new List<string>());
        }

        public async Task<(RequestUpdateStatusCodes status, string operationId, IReadOnlyCollection<string> queuedApps)> RegisterUpdateIntentFor(
            string appName, string channel, string version, string cache)
        {
            var uri = BuildUpdateUri(appName, channel, version, cache);

            var stopwatch = Stopwatch.StartNew();

            var (statusCode, responseContent) = await _authenticatedClient.PostAsync(uri, new { }, new JsonMediaTypeFormatter()).ReadStatusCodeAndRawContent(uri, stopwatch, _logger);

            switch (statusCode)
            {
                case HttpStatusCode.Accepted:
                {
                    return (RequestUpdateStatusCodes.Success, ReadOperationIdFromGenericResponseContent<string>(responseContent), new List<string>());
                }
                // As in install, 200 OK is decoded from the body rather than mapped to Error.
                case HttpStatusCode.OK:
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.Forbidden:
                {
                    var readInstallStatusCode = ReadStatusCodeFromGenericResponseContent<RequestUpdateStatusCodes>(responseContent);
                    return (readInstallStatusCode, string.Empty, new List<string>());
                }
            }

            return (RequestUpdateStatusCodes.Error, string.Empty, new List<string>());
        }

        public async Task<(RequestUninstallStatusCodes status, string operationId, IReadOnlyCollection<string> queuedApps)> RegisterUninstallIntentFor(string appName)
        {
            var uri = BuildUninstallUri(appName);

            var stopwatch = Stopwatch.StartNew();

            var (statusCode, responseContent) = await _authenticatedClient.PostAsync(uri, new { }, new JsonMediaTypeFormatter()).ReadStatusCodeAndRawContent(uri, stopwatch, _logger);

            switch (statusCode)
            {
                case HttpStatusCode.Accepted:
                {
                    return (RequestUninstallStatusCodes.Success, ReadOperationIdFromGenericResponseContent<string>(responseContent), new List<string>());
                }
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.Forbidden:
                {
                    // Only uninstall reads ErrorParameters, returning them in the queuedApps slot;
                    // when the body omits them the helper substitutes an empty list, so the slot
                    // is never null.
                    var (statusCodeValue, errorParameters) = ReadStatusCodeFromGenericResponseContentWithError<RequestUninstallStatusCodes>(responseContent);
                    return (statusCodeValue, string.Empty, errorParameters);
                }
            }

            return (RequestUninstallStatusCodes.Error, string.Empty, new List<string>());
        }

        public async Task<RequestCancelOperationStatusCode> CancelOperation(string operationId)
        {
            var uri = BuildCancelUri(operationId);

            var stopwatch = Stopwatch.StartNew();

            // Cancel uses PUT with an empty string body rather than a JSON POST, and the operation
            // id travels only in the path.
            var (statusCode, responseContent) = await _authenticatedClient.PutAsync(uri, new StringContent("")).ReadStatusCodeAndRawContent(uri, stopwatch, _logger);

            switch (statusCode)
            {
                case HttpStatusCode.Accepted:
                    return RequestCancelOperationStatusCode.Success;
                case HttpStatusCode.NotFound:
                    // A 404 has its specific cancel status read from the body; every other code
                    // except 202 is Error.
                    return ReadStatusCodeFromGenericResponseContent<RequestCancelOperationStatusCode>(responseContent);
            }

            return RequestCancelOperationStatusCode.Error;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The channel and version are URL-encoded, while appName and cache go in
        /// raw. checkLatest formats as "True" or "False".
        /// </summary>
        private Uri BuildInstallUri(string appName, string channel, string version, string cache, bool checkLatest)
        {
            var encodedChannel = WebUtility.UrlEncode(channel);
            // Example: version "latest" or "  " drops the parameter, while "1.2 beta" becomes
            // "&appVersion=1.2+beta" through WebUtility.UrlEncode.
            var versionParam = string.IsNullOrWhiteSpace(version) || string.Equals(version, DefaultVersion, StringComparison.InvariantCultureIgnoreCase)
                ? string.Empty : "&appVersion=" + WebUtility.UrlEncode(version);
            var cacheParam = string.IsNullOrWhiteSpace(cache) ? string.Empty : "&cache=" + cache;

            // Trace: appName "foo", channel "beta", version "LATEST", empty cache and checkLatest
            // true give BaseUrl + "install/foo?channel=beta&checkLatestRelated=True".
            return new Uri($"{BaseUrl}install/{appName}?channel={encodedChannel}{versionParam}{cacheParam}&checkLatestRelated={checkLatest}");
        }

        /// <summary>
        /// Same query layout as the install URI minus checkLatestRelated; the optional defaults go
        /// unused because the caller in this class passes all four arguments.
        /// </summary>
        private Uri BuildUpdateUri(string appName, string channel, string version = null, string cache = "")
        {
            var encodedChannel = WebUtility.UrlEncode(channel);
            var versionParam = string.IsNullOrWhiteSpace(version) || string.Equals(version, DefaultVersion, StringComparison.InvariantCultureIgnoreCase)
                ? string.Empty : "&appVersion=" + WebUtility.UrlEncode(version);
            var cacheParam = string.IsNullOrWhiteSpace(cache) ? string.Empty : "&cache=" + cache;

            return new Uri($"{BaseUrl}update/{appName}?channel={encodedChannel}{versionParam}{cacheParam}");
        }

        /// <summary>
        /// No query string: appName is appended to the path unencoded.
        /// </summary>
        private Uri BuildUninstallUri(string appName)
        {
            return new Uri(BaseUrl + "uninstall/" + appName);
        }

        private Uri BuildCancelUri(string operationId)
        {
            return new Uri(BaseUrl + "cancel/" + operationId);
        }


        private Uri BuildRepairUri(string appName, string channel, string version, string cache, bool repairRelatedApps)
        {
            var encodedChannel = WebUtility.UrlEncode(channel);
            var versionParam = string.IsNullOrWhiteSpace(version) || string.Equals(version, DefaultVersion, StringComparison.InvariantCultureIgnoreCase)
                ? string.Empty : "&appVersion=" + WebUtility.UrlEncode(version);
            // The flag is sent only when true and always after the cache parameter, e.g.
            // "...?channel=beta&cache=c1&repairRelatedApps=True".
            var relatedAppsParam = repairRelatedApps ? ("&repairRelatedApps=True") : string.Empty;
            var cacheParam = string.IsNullOrWhiteSpace(cache) ? string.Empty : "&cache=" + cache;

            return new Uri($"{BaseUrl}repair/{appName}?channel={encodedChannel}{versionParam}{cacheParam}{relatedAppsParam}");
        }

        private static T ReadStatusCodeFromGenericResponseContent<T>(string responseContentRaw)
        {
            // The anonymous instance only gives Json.NET a shape to fill. Its StatusCode member is
            // typed as T, so the body's value (for an enum, its number or name) converts straight
            // to T, and a missing field leaves default(T).
            var anonymousType = new { StatusCode = default(T) };
            return JsonConvert.DeserializeAnonymousType(responseContentRaw, anonymousType).StatusCode;
        }

        private static T ReadOperationIdFromGenericResponseContent<T>(string responseContentRaw)
        {
            // Expects a body shaped like {"entity":{"RequestedInstallId":"abc"}}, which returns
            // "abc"; other fields are ignored.
            var anonymousType = new { entity = new { RequestedInstallId = default(T) } };
            return JsonConvert.DeserializeAnonymousType(responseContentRaw, anonymousType).entity.RequestedInstallId;
        }

        private static (T statusCode, IReadOnlyCollection<string> statusCodeParameters) ReadStatusCodeFromGenericResponseContentWithError<T>(string responseContentRaw)
        {
            var anonymousType = new
            {
                StatusCode = default(T),
                ErrorParameters = default(IReadOnlyCollection<string>)
            };

            var deserializedResult = JsonConvert.DeserializeAnonymousType(responseContentRaw, anonymousType);
            // ErrorParameters is null when the body lacks it, so it is replaced by an empty list
            // to keep the returned collection non-null.
            return (deserializedResult.StatusCode, deserializedResult.ErrorParameters ?? new List<string>());
        }

        #endregion
    }
}
