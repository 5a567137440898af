/*
 * Reads and writes the GDPR section of a shared JSON settings file. That section is stored under
 * the top-level key "gdpr", next to other keys that are kept intact. The constructor makes sure
 * the file exists, creating it as "{}" and granting access to everyone. Each read opens the file
 * fresh. Each update re-reads the whole file, replaces only the gdpr entry and rewrites the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using GDPR.Core.Services.Domain;
using Newtonsoft.Json;
using System.Text;
using System.Security.Principal;

namespace GDPR.Core.Services.Settings
{
    internal class SettingsRepository : ISettingsRepository
    {
        private readonly IConventionsProvider _conventions;
        private const string GDPRKey = "gdpr";

        public bool TryUpdateSetting(string app, string user, bool choice)
        {
            // A blank user or app throws ArgumentException before any file access, and user is
            // checked first. A failed write returns false instead of throwing.
            if (string.IsNullOrWhiteSpace(user))
                throw new ArgumentException("User is mandatory and can't be null or empty", nameof(user));
            if (string.IsNullOrWhiteSpace(app))
                throw new ArgumentException("App is mandatory and can't be null or empty", nameof(app));

            var gdpr = this.ReadSettings();
            gdpr.UpdateGDPRSetting(app, user, choice);
            return TryUpdateGDPR(gdpr);
        }

        public GDPRSettings ReadSettings()
        {
            var global = this.ReadGlobalSettings();
            if (!global.ContainsKey(GDPRKey))
                return new GDPRSettings();

            // The stored value comes back as a generic JSON object, so it is serialized again and
            // deserialized into GDPRSettings.
            return JsonConvert.DeserializeObject<GDPRSettings>(JsonConvert.SerializeObject(global[GDPRKey]));
        }

        public SettingsRepository(IConventionsProvider conventions)
        {
            _conventions = conventions;
            EnsureSettingsFile();
        }

        private void EnsureSettingsFile()
        {
            if (_conventions.Settings.Exists)
                return;

            if (_conventions.Settings.Directory == null)
                throw new InvalidOperationException("GlobalSettingsFile path is invalid " + _conventions.Settings.FullName);

            try
            {
                _conventions.Settings.Directory.Create();
                // CreateNew fails if the file appeared after the Exists check, and the IOException
                // handler below accepts that case.
                var fileStream = new FileStream(_conventions.Settings.FullName, FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite);
                var buffer = Encoding.UTF8.GetBytes("{}");
                fileStream.Write(buffer, 0, buffer.Length);
                fileStream.Flush(true);
                fileStream.Close();
                GrantFullAccessToAllUsers(_conventions.Settings);
            }
            catch (IOException)
            {
                // The exception is swallowed only when the file now exists, for example because
                // another process created it first. Otherwise it propagates.
                if (!File.Exists(_conventions.Settings.FullName))
                    throw;
            }
            catch (PlatformNotSupportedException)
            {
                // File ACLs are Windows-only; elsewhere the file keeps its folder's permissions.
            }
        }

        private static void GrantFullAccessToAllUsers(FileInfo fileInfo)
        {
            var fileSecurity = fileInfo.GetAccessControl();
            // The rule allows Read and Write to the world SID (Everyone) on this file alone, with
            // no inheritance.
            fileSecurity.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, domainSid: null),
                FileSystemRights.Read | FileSystemRights.Write, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow));
            fileInfo.SetAccessControl(fileSecurity);
        }

        public void Dispose()
        {
        }

        private Dictionary<string, object> ReadGlobalSettings()
        {
            if (!File.Exists(_conventions.Settings.FullName))
                throw new FileNotFoundException("", _conventions.Settings.FullName);

            // FileShare.ReadWrite lets the read proceed while other handles hold the file open for
            // writing.
            using (var stream = new FileStream(_conventions.Settings.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                var jsonString = reader.ReadToEnd();
                reader.Close();
                stream.Close();
                // A file holding the JSON literal null gives null here, which is replaced by an
                // empty dictionary.
                return JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonString) ?? new Dictionary<string, object>();
            }
        }

        private bool TryUpdateGDPR(GDPRSettings updatedGDPR)
        {
            try
            {
                // Re-reading keeps any other top-level keys written since the last read, so only
                // the gdpr entry changes.
                var all = this.ReadGlobalSettings();
                if (all.ContainsKey(GDPRKey))
                    all[GDPRKey] = updatedGDPR;
                else
                    all.Add(GDPRKey, updatedGDPR);

                var toWrite = JsonConvert.SerializeObject(all, Formatting.Indented);
                File.WriteAllText(_conventions.Settings.FullName, toWrite);
            }
            catch
            {
                // Any failure, including a missing file or a write error, reports false instead of
                // throwing.
                return false;
            }
            return true;
        }
    }
}
