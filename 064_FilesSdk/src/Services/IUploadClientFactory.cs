/*
 * Builds the upload client used for one given context Guid.
 */
using System;

namespace Files.Sdk.Services
{
    internal interface IUploadClientFactory
    {
        IUploadClient Create(Guid context);
    }
}
