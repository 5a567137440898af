/*
 * Wraps System.IO file and directory calls with debug logging, giving the installer helpers to
 * reset or create folders, copy trees, and read files as JSON. The two polling helpers retry on a
 * fixed interval with Thread.Sleep, which blocks the calling thread until files appear or the
 * attempts run out. Copying and deleting report failure through a false return and an error log,
 * while the other operations let System.IO exceptions reach the caller.
 */
namespace InTouch.Bootstrap.Services.Adapters;

using Velnonor.Logging;
using InTouch.DataServicesClient.DTOs.Manifests;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

public class FileSystemAdapter : IFileSystemAdapter
{
    private readonly ILogger _logger;

    public FileSystemAdapter(ILogger logger)
    {
        this._logger = logger;
    }

    /// <summary>
    /// An existing directory is deleted recursively with all its contents first, so the caller
    /// always ends up with an empty directory at this path.
    /// </summary>
    public void EnsureEmptyDirectoryExists(string directoryPath)
    {
        if (Directory.Exists(directoryPath))
        {
            this._logger.Debug($"Deleting directory {directoryPath} and it's content");

            Directory.Delete(directoryPath, true);
        }

        this._logger.Debug($"Creating directory {directoryPath}");

        Directory.CreateDirectory(directoryPath);
    }

    public void EnsureDirectoryExists(string directoryPath)
    {
        if (Directory.Exists(directoryPath))
        {
            return;
        }

        Directory.CreateDirectory(directoryPath);
        this._logger.Debug($"Created directory {directoryPath}");
    }

    public void EnsureDirectoryExistsForFile(string filePath)
    {
        var directory = Path.GetDirectoryName(filePath);

        EnsureDirectoryExists(directory);
    }

    /// <summary>
    /// A file that is already absent counts as success, so false comes back only when a delete
    /// attempt throws.
    /// </summary>
    public bool TryDeleteFile(string filePath)
    {
        if (!File.Exists(filePath))
        {
            return true;
        }

        try
        {
            File.Delete(filePath);

            return true;
        }
        catch (Exception ex)
        {
            this._logger.Error(ex, $"Failed to delete file: {filePath}");
            return false;
        }
    }

    /// <summary>
    /// Folders are created before files so that every target folder exists when File.Copy runs.
    /// Each target path is built by replacing the source path inside the source entry with the
    /// destination path, and existing files are overwritten.
    /// </summary>
    public bool CopyDirectory(string sourcePath, string destinationPath)
    {
        try
        {
            // Create all directories
            Directory.CreateDirectory(destinationPath);
            foreach (var dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(dirPath.Replace(sourcePath, destinationPath));
            }


            // Copy all files
            foreach (var newPath in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
            {
                File.Copy(newPath, newPath.Replace(sourcePath, destinationPath), true);
            }

            return true;
        }
        catch (Exception ex)
        {
            this._logger.Error(ex, $"Failed to copy folder from {sourcePath} to {destinationPath}");
            return false;
        }
    }

    public void WriteFile(string targetFilePath, string fileStringToWrite) => File.WriteAllText(targetFilePath, fileStringToWrite);

    public void CopyFile(string origin, string targetFilePath, bool overwrite) => File.Copy(origin, targetFilePath, overwrite);

    public IReadOnlyCollection<string> GetFiles(string directoryPath, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
    {
        var directory = new DirectoryInfo(directoryPath);
        if (!directory.Exists)
        {
            return Array.Empty<string>();
        }

        return Directory.GetFiles(directoryPath, searchPattern, searchOption);
    }

    /// <summary>
    /// With the defaults it makes at most 10 reads 2000 ms apart, about 20 seconds in all, and it
    /// also sleeps after an empty final read. It stops at the first read that finds files, may
    /// return an empty sequence, and lists only the top level of the folder.
    /// </summary>
    public IEnumerable<string> GetFilesOrWaitIfNoneExist(string directoryPath, int iterationsToPoll = 10, int pollIntervalInMs = 2000)
    {
        var files = Array.Empty<string>() as IEnumerable<string>;

        for (var i = 0; i < iterationsToPoll && !files.Any(); i++)
        {
            this._logger.Debug($"Attempt to read files in manifests folder # {i + 1}");

            files = this.GetFiles(directoryPath);

            if (!files.Any())
            {
                Thread.Sleep(pollIntervalInMs);
            }
        }

        return files;
    }

    public Manifest DeserializeManifestFile(string manifestPath) => this.DeserializeFile<Manifest>(manifestPath, true);

    /// <summary>
    /// With decodeFromBase64 set, the file text is decoded from Base64 and the bytes are read as
    /// ASCII before JSON parsing. A null result from the serializer is replaced by a new T.
    /// </summary>
    public T DeserializeFile<T>(string filePath, bool decodeFromBase64 = false) where T : new()
    {
        var rawText = File.ReadAllText(filePath);

        var plainText = decodeFromBase64
            ? Encoding.ASCII.GetString(Convert.FromBase64String(rawText))
            : rawText;

        using var strReader = new StringReader(plainText);

        using var reader = new JsonTextReader(strReader);

        var result = JsonSerializer.CreateDefault().Deserialize<T>(reader);

        return result ?? new();
    }

    public bool FileExists(string filePath) => File.Exists(filePath);

    /// <summary>
    /// Polls like GetFilesOrWaitIfNoneExist: it returns true at the first check that finds the
    /// file, or false after every attempt misses.
    /// </summary>
    public bool AwaitFileExists(string filePath, int iterationsToPoll = 10, int pollIntervalInMs = 2000)
    {
        var exists = false;

        for (var i = 0; i < iterationsToPoll && !exists; i++)
        {
            this._logger.Debug($"Attempt to validate that {filePath} exists. Attempt: {i + 1}");

            exists = this.FileExists(filePath);

            if (!exists)
            {
                Thread.Sleep(pollIntervalInMs);
            }
        }

        return exists;
    }
}
