/*
 * Raised by CdnClient when the CDN answers a download with HTTP 500.
 */
using System;

namespace Files.Sdk.Services
{
    internal class DownloadFailedDueToCdnConnectivityException : Exception
    {
        public DownloadFailedDueToCdnConnectivityException(string message) : base(message)
        {
        }
    }
}
