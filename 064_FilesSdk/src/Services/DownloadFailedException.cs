/*
 * Raised by CdnClient for any non-OK download status other than 500.
 */
using System;

namespace Files.Sdk.Services
{
    internal class DownloadFailedException : Exception
    {
        public DownloadFailedException(string message) : base(message)
        {
        }
    }
}
