/*
 * File system operations the bootstrapper uses in place of direct System.IO calls. They include
 * directory setup, copying, deletion, manifest and generic deserialization, and polling waits for
 * files to appear.
 */
using System.Collections.Generic;
using System.IO;
using InTouch.DataServicesClient.DTOs.Manifests;

namespace InTouch.Bootstrap.Services.Adapters
{
    public interface IFileSystemAdapter
    {
        void EnsureEmptyDirectoryExists(string directoryPath);
        void EnsureDirectoryExists(string directoryPath);
        void WriteFile(string targetFilePath, string fileBytesToWrite);
        void CopyFile(string origin, string targetFilePath, bool overwrite);
        
        IReadOnlyCollection<string> GetFiles(string directoryPath, string searchPattern = "*",
            SearchOption searchOption = SearchOption.TopDirectoryOnly);

        /// <summary>
        /// The defaults poll 10 times at 2,000 ms, so the wait lasts up to about 20 seconds.
        /// </summary>
        IEnumerable<string> GetFilesOrWaitIfNoneExist(string directoryPath, int iterationsToPoll = 10, int pollIntervalInMs = 2_000);
        Manifest DeserializeManifestFile(string manifestPath);

        /// <summary>
        /// T needs a parameterless constructor. Base64 decoding is off unless requested.
        /// </summary>
        T DeserializeFile<T>(string filePath, bool decodeFromBase64 = false)
            where T : new();
        
        bool FileExists(string filePath);
        /// <summary>
        /// Uses the same 10 × 2,000 ms default polling as GetFilesOrWaitIfNoneExist.
        /// </summary>
        bool AwaitFileExists(string filePath, int iterationsToPoll = 10, int pollIntervalInMs = 2_000);
        void EnsureDirectoryExistsForFile(string filePath);
        bool TryDeleteFile(string filePath);
        bool CopyDirectory(string sourcePath, string destinationPath);
    }
}
