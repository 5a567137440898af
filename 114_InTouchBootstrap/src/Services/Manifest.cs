/*
 * Defines the JSON shape of the installer manifest and reads it with Newtonsoft.Json. The manifest
 * holds a version, a channel, prerequisites with their install and registry-check settings, and a
 * bundle map. Payload is the parsed form of one bundle entry, and Converter supplies the shared
 * serializer settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace InTouch.Bootstrap.Services;

public class InstallerManifest
{
    [JsonProperty("version")]
    public string? Version { get; set; }

    /// <summary>
    /// DefaultValue together with Populate fills in "Stable" during deserialization when the
    /// channel property is absent.
    /// </summary>
    [DefaultValue("Stable")]
    [JsonProperty("channel", DefaultValueHandling = DefaultValueHandling.Populate)]
    public string Channel { get; set; } = "Stable";

    [JsonProperty("prerequisites")]
    public Prerequisite[] Prerequisites { get; set; } = Array.Empty<Prerequisite>();

    [JsonProperty("bundles")]
    public Dictionary<string, IEnumerable<string>> Bundles { get; set; } = new();

    /// <summary>
    /// Makes the same first-key choice as BundleManager; null when no bundles are defined.
    /// </summary>
    [JsonIgnore]
    internal string? BundleName => Bundles.Keys.FirstOrDefault();

    /// <summary>
    /// Returns null when the text is the JSON literal null; malformed JSON throws from JsonConvert.
    /// </summary>
    public static InstallerManifest? FromJson(string json) =>
        JsonConvert.DeserializeObject<InstallerManifest>(json, Converter.Settings);
}

public class Prerequisite
{
    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("type")]
    public long Type { get; set; }

    [JsonProperty("description")]
    public string? Description { get; set; }

    [JsonProperty("version")]
    public string? Version { get; set; }

    [JsonProperty("repohash")]
    public string? Repohash { get; set; }

    [JsonProperty("url")]
    public Uri? Url { get; set; }

    [JsonProperty("filename")]
    public string? Filename { get; set; }

    [JsonProperty("sha1")]
    public string? SHA1 { get; set; }

    [JsonProperty("filesize")]
    public long Filesize { get; set; }

    [JsonProperty("args")]
    public string? Args { get; set; }

    [JsonProperty("requiresElevatedPrivileges")]
    public bool RequiresElevatedPrivileges { get; set; }

    /// <summary>
    /// Empty by default, so a manifest that omits these lists gives no codes instead of null.
    /// </summary>
    [JsonProperty("acceptableExitCodes")]
    public long[] AcceptableExitCodes { get; set; } = Array.Empty<long>();

    [JsonProperty("restartExitCodes")]
    public long[] RestartExitCodes { get; set; } = Array.Empty<long>();

    /// <summary>
    /// 360000 ms, six minutes, applies when the manifest leaves the field out.
    /// </summary>
    [JsonProperty("expectedInstallTimeInMs")]
    public int ExpectedInstallTimeInMs { get; set; } = 360000;

    [JsonProperty("registryValidationType")]
    public RegistryValidationType RegistryValidationType { get; set; }

    [JsonProperty("registryPath")]
    public string? RegistryPath { get; set; }

    [JsonProperty("registryKey")]
    public string? RegistryKey { get; set; }

    [JsonProperty("registryKeyValue")]
    public string? RegistryKeyValue { get; set; }
}

public class Payload
{
    internal string AppName { get; set; } = "";

    internal string Channel { get; set; } = "Stable";

    internal string? Version { get; set; }
}

internal static class Converter
{
    /// <summary>
    /// Metadata properties such as "$type" are ignored, and DateParseHandling None keeps date-like
    /// strings as plain strings; the ISO converter assumes UTC when it converts a date.
    /// </summary>
    public static readonly JsonSerializerSettings Settings = new()
    {
        MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
        DateParseHandling = DateParseHandling.None,
        Converters =
        {
            new IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal }
        },
    };
}
