/*
 * Wraps local file operations, exposing writes, copies and deletes as observables and reads as
 * tasks. The observable methods start from Observable.Return and do the I/O in Do, so the work
 * runs on each subscription rather than at the call. Directory creation in the byte Create and in
 * Copy, however, happens immediately at the call. Reads open files with async I/O and shared read
 * access.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Files.Sdk.Services {
    internal class FileSystemManager : IFileSystemManager {
        private const int DefaultBufferSize = 4096;

        public void EnsurePathExists(FileInfo fileInfo) {
            if (fileInfo.Directory is not null && !fileInfo.Directory.Exists) fileInfo.Directory.Create();
        }
        
        public void EnsurePathExists(string fullPath) {
            var fileInfo = new FileInfo(fullPath);
            EnsurePathExists(fileInfo);
        }

        /// <summary>
        /// Unlike the byte overload, this one does not create the parent directory, so a missing
        /// folder surfaces as an error on subscription.
        /// </summary>
        public virtual IObservable<Unit> Create(string path, string content) {
            return Observable.Return(Unit.Default)
                .Do(_ => File.WriteAllText(path, content));
        }
        
        public virtual IObservable<Unit> Create(string path, byte[] content) {
            EnsurePathExists(path);
            return Observable.Return(Unit.Default)
                .Do(_ => File.WriteAllBytes(path, content));
        }

        public virtual IObservable<Unit> Copy(string from, string to) {
            EnsurePathExists(to);
            // File.Copy is called without overwrite, so an existing destination file makes the
            // observable error.
            return Observable.Return(Unit.Default)
                .Do(_ => File.Copy(from, to));
        }

        public virtual IObservable<bool> Delete(string path) {
            // Exists is evaluated at this call, not at subscription. Any exception from the delete
            // becomes false, while a successful delete or a missing file becomes true.
            return Observable.Return(Exists(path))
                .Do(exists => {
                    if (exists) File.Delete(path);
                })
                .Select(_ => true)
                .Catch<bool, Exception>(er => Observable.Return(false));
        }

        public bool Exists(string path) => File.Exists(path);

        public async Task<byte[]> ReadBytesAsync(string path, CancellationToken cancellationToken = default) {
            using var fs = OpenRead(path);
            byte[] buff = new byte[fs.Length];
            await fs.ReadAsync(buff, 0, (int) fs.Length, cancellationToken);
            return buff;
        }

        public static FileStream OpenRead(string path) 
            => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, DefaultBufferSize, useAsync: true);
        
        public async Task<string> ReadContentAsync(string path, CancellationToken cancellationToken = default) {
            using var reader = new StreamReader(path, Encoding.UTF8);
            return await reader.ReadToEndAsync();
        }

        public long GetSize(string path) => new FileInfo(path).Length;
    }
}
