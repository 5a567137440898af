using System;
using System.Collections.Generic;
using System.IO;
using YamlDotNet.Serialization;

namespace GarviTor.Zeb.FileHandling
{
    /// <summary>
    /// Reads the video timing from a capture's diagnostics file (diagnostics.txt), where each line
    /// is a YAML message whose "status" entries carry "kv" lists of keys and values; the video
    /// keys are those of the video time file with a "video_" prefix.
    /// </summary>
    public static class DiagnosticsFileHandler
    {
        private const string s_KeyPrefix = "video_";

        public static bool GetVideoTimes(string diagnosticsFilePath, out double startTime, out double averageFrameDuration, out string errorMessage)
        {
            startTime = 0;
            averageFrameDuration = 0;
            var values = new Dictionary<string, string>();
            var deserializer = new DeserializerBuilder().IgnoreUnmatchedProperties().Build();
            try
            {
                foreach (var line in File.ReadLines(diagnosticsFilePath))
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue;
                    var message = deserializer.Deserialize<Dictionary<string, object>>(line);
                    if (message == null || !message.TryGetValue("status", out var statuses) || !(statuses is List<object> statusList))
                        continue;
                    foreach (var status in statusList)
                    {
                        if (!(status is Dictionary<object, object> statusValues) || !statusValues.TryGetValue("kv", out var kv) || !(kv is List<object> kvList))
                            continue;
                        // Keys and values alternate; the last of a key in the file wins.
                        for (int i = 0; i + 1 < kvList.Count; i += 2)
                        {
                            var key = kvList[i]?.ToString();
                            if (key != null && key.StartsWith(s_KeyPrefix))
                                values[key.Substring(s_KeyPrefix.Length)] = kvList[i + 1]?.ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errorMessage = $"Cannot read diagnostics file {diagnosticsFilePath}: {e.Message}";
                return false;
            }

            return HorizonVideoYamlHandler.VideoTimes(values, diagnosticsFilePath, out startTime, out averageFrameDuration, out errorMessage);
        }
    }
}
