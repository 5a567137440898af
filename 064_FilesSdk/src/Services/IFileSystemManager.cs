/*
 * Wraps file system access: creating, copying and deleting files return observables so they
 * compose with reactive pipelines, while existence, size and directory creation are synchronous
 * and reading text or bytes is Task-based with optional cancellation.
 */
using System;
using System.IO;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace Files.Sdk.Services
{
    internal interface IFileSystemManager
    {
        void EnsurePathExists(FileInfo fileInfo);
        void EnsurePathExists(string fullPath);
        IObservable<Unit> Create(string path, string content);
        IObservable<Unit> Create(string path, byte[] content);
        IObservable<Unit> Copy(string from, string to);
        IObservable<bool> Delete(string path);
        bool Exists(string path);
        Task<byte[]> ReadBytesAsync(string path, CancellationToken cancellationToken = default);
        Task<string> ReadContentAsync(string path, CancellationToken cancellationToken = default);
        long GetSize(string path);
    }
}
