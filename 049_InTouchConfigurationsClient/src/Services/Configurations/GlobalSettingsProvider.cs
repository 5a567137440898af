/*
 * Stores named settings in a single JSON object file at InTouchEnvironment.GlobalSettingsPath. The
 * constructor creates the file holding "{}" if it is absent, so later reads and writes find a
 * parseable object. Every read and write parses the whole file again under a per-instance lock,
 * and a write then replaces the whole file. Neither public method throws: failures are logged and
 * reported as false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace InTouch.Configurations.Client.Services.Configurations
{
    public interface IGlobalSettingsProvider
    {
        bool WriteSetting<T>(string name, T value);
        bool TryReadObjectSetting<T>(string name, out T value);
    }

    internal class GlobalSettingsProvider : IGlobalSettingsProvider
    {
        private readonly string _globalSettingsFilePath = InTouchEnvironment.GlobalSettingsPath;
        private readonly object _readWriteLocker = new object();
        private readonly ILogger _logger;

        /// <summary>
        /// The file is parsed on every access and nothing is cached, so a value changed on disk
        /// shows up on the next read.
        /// </summary>
        private object GlobalSettingsFile
        {
            get
            {
                var serializedFile = File.ReadAllText(_globalSettingsFilePath);
                return JsonConvert.DeserializeObject<IDictionary<string, object>>(serializedFile);
            }
        }

        public GlobalSettingsProvider(ILogger logger)
        {
            _logger = logger;
            EnsureGlobalSettingsFileExists();
        }

        public bool WriteSetting<T>(string name, T value)
        {
            // The lock keeps the read-modify-write of the whole file from interleaving with
            // another call on this same instance; other instances or processes are not covered by
            // it.
            lock (_readWriteLocker)
            {
                try
                {
                    // dynamic lets the dictionary indexer take any T, so WriteSetting("Culture",
                    // 1033) stores 1033 under "Culture" and then saves it along with every other
                    // setting.
                    dynamic file = GlobalSettingsFile;
                    file[name] = value;
                    SaveGlobalSettingsFile(file);
                }
#pragma warning disable CA1031 // Do not catch general exception types
                // This method does not raise an exception
                catch (Exception e)
                {
                    LogFormatters.LogInTouchClientError(_logger, nameof(GlobalSettingsProvider),
                        $"Unexpected error while writing setting {name} value {value}", e);
                    return false;
                }
                return true;
            }
        }
        public bool TryReadObjectSetting<T>(string name, out T value)
        {
            lock (_readWriteLocker)
            {
                // value is set before any exit, so every false return leaves default(T) in the out
                // parameter.
                value = default(T);
                try
                {
                    // ReSharper disable once SuspiciousTypeConversion.Global - Cast conditionally on success
                    if (GlobalSettingsFile is not IDictionary<string, object> file)
                        return false;
                    if (!file.ContainsKey(name))
                        return false;

                    object o = file[name];
                    // Nested JSON objects arrive as JObject and are deserialized again into T.
                    // Other values are unboxed directly, so T must match the type Newtonsoft
                    // produced: a stored 1033 comes back as a boxed long and reads fine as long,
                    // but reading it as int throws InvalidCastException, which is caught below and
                    // returns false.
                    value = o is JObject
                        ? JsonConvert.DeserializeObject<T>(o.ToString()!)!
                        : (T)file[name];
                }
#pragma warning disable CA1031 // Do not catch general exception types
                // This method does not raise an exception, even if the global settings file is not in expected format
                catch (Exception e)
                {
                    LogFormatters.LogInTouchClientError(_logger, nameof(GlobalSettingsProvider),
                        "Unexpected error while reading setting " + name + " value", e);
                    return false;
                }
                return true;
            }
        }

        private void EnsureGlobalSettingsFileExists()
        {
            var file = new FileInfo(_globalSettingsFilePath);
            // An existing file is kept as it is, whatever it contains.
            if (file.Exists) return;
            if (file.Directory == null)
            {
                throw new InvalidOperationException($"GlobalSettingsFile path is invalid {_globalSettingsFilePath}");
            }
            // Ensure InTouch folder exists
            file.Directory.Create();
            // Create file with default access-list
            file.Create().Close();
            // Grant Full Access to All Users (to make sure InTouch services can access it)
            try
            {
                // The file must already exist, created and closed above, before its access rules
                // can be read and changed.
                GrantFullAccessToAllUsers(file);
            }
            catch (PlatformNotSupportedException)
            {
                // File ACLs are Windows-only; elsewhere the file keeps its folder's permissions.
            }
            // Add an empty json object to the file to avoid parsing issues when file is empty
            File.WriteAllText(_globalSettingsFilePath, "{}");
        }

        /// <summary>
        /// Overwrites the whole file with indented JSON of the full dictionary.
        /// </summary>
        private void SaveGlobalSettingsFile(dynamic file)
        {
            File.WriteAllText(
                _globalSettingsFilePath,
                JsonConvert.SerializeObject(file, Newtonsoft.Json.Formatting.Indented));
        }
        private static void GrantFullAccessToAllUsers(FileInfo fileInfo)
        {
            var fileSecurity = fileInfo.GetAccessControl();
            // WorldSid is the Everyone group; no inheritance flags are set because a file has no
            // children.
            fileSecurity.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.FullControl, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow));
            fileInfo.SetAccessControl(fileSecurity);
        }
    }
}
