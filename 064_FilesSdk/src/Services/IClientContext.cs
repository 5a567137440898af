/*
 * Exposes a single Guid context value for the current client.
 */
using System;

namespace Files.Sdk.Services
{
    internal interface IClientContext
    {
        Guid Context { get; }
    }
}
