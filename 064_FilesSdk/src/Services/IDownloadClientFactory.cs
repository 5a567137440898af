/*
 * Builds the download client used for one given context Guid.
 */
using System;

namespace Files.Sdk.Services
{
    internal interface IDownloadClientFactory
    {
        IDownloadClient Create(Guid context);
    }
}
