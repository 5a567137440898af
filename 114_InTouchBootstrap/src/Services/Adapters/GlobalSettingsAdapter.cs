/*
 * Stores and reads a culture LCID in a shared JSON settings file under the machine-wide common
 * application data folder, going through IFileSystemAdapter for every file access. The file is
 * handled as a string-to-object dictionary, so keys other than Culture survive when the file is
 * rewritten.
 */
namespace InTouch.Bootstrap.Services.Adapters;

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

public class GlobalSettingsAdapter : IGlobalSettingsAdapter
{
    private const string CultureKey = "Culture";
    private readonly string _globalSettingsPath;
    private readonly IFileSystemAdapter _fileSystemAdapter;

    public GlobalSettingsAdapter(IFileSystemAdapter fileSystemAdapter)
    {
        this._fileSystemAdapter = fileSystemAdapter;
        var globalFolderPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Northwind Metrology");

        this._globalSettingsPath = Path.Combine(
            globalFolderPath,
            "global.settings");
    }

    /// <summary>
    /// Works as a read-modify-write: existing settings are loaded, the Culture entry is set or
    /// added, and the whole dictionary is written back indented. When the file is missing, its
    /// folder is created first so that WriteFile can succeed.
    /// </summary>
    public void UpsertCultureInSettingsFile(int lcidValue)
    {
        Dictionary<string, object> globalSettingsDict = [];

        if (this._fileSystemAdapter.FileExists(this._globalSettingsPath))
        {
            globalSettingsDict =
                this._fileSystemAdapter.DeserializeFile<Dictionary<string, object>>(this._globalSettingsPath, false);
        }
        else
        {
            this._fileSystemAdapter.EnsureDirectoryExistsForFile(this._globalSettingsPath);
        }

        if (globalSettingsDict.ContainsKey(CultureKey))
        {
            globalSettingsDict[CultureKey] = lcidValue;
        }
        else
        {
            globalSettingsDict.Add(CultureKey, lcidValue);
        }

        this._fileSystemAdapter.WriteFile(this._globalSettingsPath, JsonConvert.SerializeObject(globalSettingsDict, Formatting.Indented));
    }

    public int ReadCultureFromSettingsOrDefaultTo(int defaultValueIfSettingsInexistent)
    {
        var fileExists = this._fileSystemAdapter.FileExists(this._globalSettingsPath);

        if (fileExists)
        {
            var globalSettingsDict =
                this._fileSystemAdapter.DeserializeFile<Dictionary<string, object>>(this._globalSettingsPath, false);
            var hasCultureKey = globalSettingsDict.ContainsKey(CultureKey);

            if (hasCultureKey)
            {
                // Json.NET stores numbers read into object as boxed values such as long, so
                // Convert.ToInt32 is used instead of a cast; a stored 1033 comes back as 1033.
                return Convert.ToInt32(globalSettingsDict[CultureKey]);
            }
        }

        return defaultValueIfSettingsInexistent;
    }
}
