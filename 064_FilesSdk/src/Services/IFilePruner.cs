/*
 * Takes a file and its expected hash; reports an observable bool.
 */
using System;

namespace Files.Sdk.Services
{
    internal interface IFilePruner
    {
        IObservable<bool> EnsureThereIsNoInvalidFile(string file, string expectedHash);
    }
}
