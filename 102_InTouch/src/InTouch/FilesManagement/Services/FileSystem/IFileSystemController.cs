using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Velnonor.Logging;
using Newtonsoft.Json;
using InTouch.Conventions;
using InTouch.Logging;
using InTouch.SymlinksManagement.Services;
using Directory = System.IO.Directory;
using File = System.IO.File;

namespace InTouch.FilesManagement.Services.FileSystem;

/// <summary>
/// What FileSystemController offers its callers.
/// </summary>
public interface IFileSystemController
{
    void EnsureFilePathExistsAndCreate(FileInfo fileInfo);
    void EnsureFolderExistsAndCreate(DirectoryInfo directoryInfo);
    void Create(string path, byte[] bytes);
    bool DirectoryExists(string directoryPath);
    void CreateDirectory(string directoryPath);
    bool DeleteDirectory(string path, bool disableLog = false);
    bool MoveDirectory(string path, string destPath);
    void DeleteFile(string path);
    bool FileExists(string path);
    string GetFileVersion(string path);
    bool CopyFile(string from, string to);
    FileInfo[] GetFilesFromDirectory(DirectoryInfo path, string searchPattern, SearchOption searchOption = SearchOption.AllDirectories);
    DirectoryInfo[] GetDirectories(DirectoryInfo path, string searchPattern = "*", SearchOption searchOption = SearchOption.AllDirectories);
    bool IsDirectoryEmpty(string path);
    T ReadAllTextFromFile<T>(string filePath);
    T ReadAllTextEncodedFromFile<T>(string filePath);
    void WriteAllTextToFile(string path, object content);
    void WriteAllTextEncodedToFile(string path, object content);
    byte[] ReadBytes(string path);
    IEnumerable<(string name, string relativePath)> ParseFilesFullPath(DirectoryInfo basePath, FileInfo[] files);
    IEnumerable<string> UsersDesktops();
    IEnumerable<DirectoryInfo> UsersRootFolder();
    void GrantReadAndExecuteToEveryone(string linkPath);
}
