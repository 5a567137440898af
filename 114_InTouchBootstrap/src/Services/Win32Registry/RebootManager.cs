/*
 * Records that setup must resume after a reboot and detects whether that reboot is still pending.
 * ScheduleReboot writes the chosen language, mode, apps, page and consent result to
 * RebootSettings.json in the temp folder. It also registers the setup executable, with its cache
 * and scheduled-time arguments, as a RunOnce value in the logged-in user's hive. IsExpectingReboot
 * takes the scheduled time from its argument or parses it back out of that value, and compares it
 * with the last boot time. IsPreviousUninstallExpectingReboot checks a separate RunOnce value in
 * the hive of the process's own user.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.Arguments;
using InTouch.Bootstrap.Services.InstallSession;
using Velnonor.Logging;
using GDPR.Ux;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace InTouch.Bootstrap.Services.Win32Registry
{
    internal class RebootManager:IRebootManager
    {
        private readonly IFileSystemAdapter _fileSystemAdapter;
        private readonly ILogger _logger;
        private readonly string _tempFolder;

        /// <summary>
        /// This subkey path is opened under whichever user hive is chosen. The two names that
        /// follow are value names inside it.
        /// </summary>
        private const string RunOnceSubKey = @"Software\Microsoft\Windows\CurrentVersion\RunOnce";
        private const string SetupRebootSubKey = @"InTouch Setup";
        private const string UninstallRebootSubKey = @"InTouch Uninstall Tool";

        /// <summary>
        /// A non-default time is checked directly. Otherwise the time is parsed from the registered
        /// command. If that command has no scheduled-time switch, the result is default, which
        /// never counts as rebooted, so the reboot is still reported as expected.
        /// </summary>
        public bool IsExpectingReboot(DateTimeOffset scheduledAt)
        {
            if (scheduledAt != default)
                return !RebootAlreadyHappened(scheduledAt);

            using var currentUser = GetCurrentLoggedInUserRoot();
            var rebootKey = FindRebootRegistry(currentUser, SetupRebootSubKey);

            return IsRebootRegistered(rebootKey) && !RebootAlreadyHappened(RebootScheduleFrom(rebootKey));
        }

        public bool IsPreviousUninstallExpectingReboot
        {
            get
            {
                // Unlike setup, this reads the hive of the process's own user, not the hive of the
                // logged-in user.
                using var currentUser = GetCurrentUserRoot();

                return IsRebootRegistered(FindRebootRegistry(currentUser, UninstallRebootSubKey));
            }
        }

        public void ScheduleReboot(int languageLcid, SetupMode mode, IReadOnlyCollection<string> selectedApps,
            int rebootPage, bool quiet, GDPRResult gdprOption)
        {
            var location = new FileInfo(GetSetupLocation()).FullName;

            using var currentUser = GetCurrentLoggedInUserRoot();
            var foundRebootKey = FindRebootRegistry(currentUser, SetupRebootSubKey);
            // The scheduled time is the current UTC time printed to the second. An existing value
            // is therefore normally different and gets replaced. It is kept only when
            // re-registered within the same second with the same path, cache and quiet flag.
            var runOncePathAndArgs = BuildRunOncePathAndArgs(location, _tempFolder, DateTimeOffset.UtcNow, quiet);
            var rebootDetails = new RebootDetails
            {
                Language = languageLcid,
                RebootPage = rebootPage,
                Mode = mode,
                SelectedApps = selectedApps,
                GDPR = gdprOption
            };

            // The result of clearing is ignored, and StoreRebootSettings logs failures instead of
            // throwing. The RunOnce value is therefore registered even when the settings file
            // could not be written.
            ClearRebootSettings();
            StoreRebootSettings(rebootDetails);

            if (IsRebootRegistered(foundRebootKey))
            {
                if (IsRebootRegisteredCorrectly(foundRebootKey, runOncePathAndArgs))
                    return;

                // RegisterReboot writes the value after this delete, so the stale command is
                // replaced rather than left alongside the new one.
                DeleteCurrentRegistration(currentUser);
            }

            RegisterReboot(currentUser, runOncePathAndArgs);
        }

        public RebootDetails TryLoadRebootSettings()
        {
            var filePath = Path.Combine(_tempFolder, "RebootSettings.json");

            // Returns null when the settings file is absent.
            return _fileSystemAdapter.FileExists(filePath)
                ? _fileSystemAdapter.DeserializeFile<RebootDetails>(filePath, false)
                : null;
        }

        public bool ClearRebootSettings()
        {
            var filePath = Path.Combine(_tempFolder, "RebootSettings.json");

            // Returns true when there was nothing to delete or when the delete succeeded.
            return !_fileSystemAdapter.FileExists(filePath) || _fileSystemAdapter.TryDeleteFile(filePath);
        }

        public RebootManager(IFileSystemAdapter fileSystemAdapter, ILogger logger, string tempFolder)
        {
            _fileSystemAdapter = fileSystemAdapter;
            _logger = logger;
            _tempFolder = tempFolder;
        }

        /// <summary>
        /// Builds the command in this order: the quoted executable path, the optional quiet switch,
        /// the quoted cache folder, and the quoted scheduled time in invariant format. The time
        /// comes last, and RebootScheduleFrom relies on this: it splits on that switch and parses
        /// what follows.
        /// </summary>
        internal static string BuildRunOncePathAndArgs(string location, string cache, DateTimeOffset scheduledAt, bool quiet)
        {
            var quietText = quiet ? $@" -{SetupArguments.GetShortName("Quiet")}" : "";

            return $@"""{location}""{quietText} -{SetupArguments.GetShortName("Cache")} ""{cache}""" +
                   $@" -{SetupArguments.GetShortName("ScheduledAt")} ""{scheduledAt.ToString(CultureInfo.InvariantCulture)}""";
        }

        /// <summary>
        /// The default value is never treated as a reboot. Any other time counts as rebooted once
        /// the machine started after that time.
        /// </summary>
        private static Func<DateTimeOffset, bool> RebootAlreadyHappened =>
            scheduledAt => scheduledAt != default && LastReboot > scheduledAt;

        /// <summary>
        /// Estimates the boot time as now minus the milliseconds since system start. For example,
        /// one hour of uptime puts the last boot one hour before now.
        /// </summary>
        private static DateTimeOffset LastReboot =>
            DateTimeOffset.UtcNow.Subtract(TimeSpan.FromMilliseconds(Environment.TickCount64, 0));

        /// <summary>
        /// Exactly two parts means the switch appeared once. The second part, with spaces and
        /// quotes trimmed, is then parsed. Any other count gives default, while a malformed time
        /// makes Parse throw.
        /// </summary>
        private static DateTimeOffset RebootScheduleFrom(string rebootKey)
        {
            var scheduledAt = rebootKey
                .Split(new[] { $"-{SetupArguments.GetShortName("ScheduledAt")}" }, StringSplitOptions.None);

            return scheduledAt.Length != 2
                ? default
                : DateTimeOffset.Parse(scheduledAt[1].Trim(' ', '\"'), CultureInfo.InvariantCulture);
        }

        private static void RegisterReboot(RegistryKey currentUser, string runOncePathAndArgs)
        {
            // If RunOnce cannot be opened, nothing is written.
            using var runOnce = currentUser.OpenSubKey(RunOnceSubKey, true);
            runOnce?.SetValue(SetupRebootSubKey, runOncePathAndArgs, RegistryValueKind.String);
        }

        private static string GetSetupLocation()
        {
            // MainModule.FileName is an absolute path, so Path.Combine returns it unchanged. If
            // the name is missing, the result is just the current directory.
            return Path.Combine(Environment.CurrentDirectory, Process.GetCurrentProcess().MainModule?.FileName ?? "");
        }

        private static RegistryKey GetCurrentUserRoot()
        {
            return RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
        }

        /// <summary>
        /// Looks up the user signed in to the computer, which can differ from the process's
        /// account. It opens that user's hive under HKEY_USERS by SID. If the user name is empty or
        /// any step throws, it falls back to the process's own hive.
        /// </summary>
        private RegistryKey GetCurrentLoggedInUserRoot()
        {
            try
            {
                var user = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem")
                    .Get()
                    .OfType<System.Management.ManagementObject>()
                    .FirstOrDefault()?["UserName"] as string;

                if (string.IsNullOrWhiteSpace(user))
                {
                    _logger.Warn("Failed to detect logged in user");

                    return GetCurrentUserRoot();
                }

                _logger.Debug($@"Logged in as {user}");
                var account = new System.Security.Principal.NTAccount(user);
                var userId = account.Translate(typeof(System.Security.Principal.SecurityIdentifier)).Value;

                return RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64)
                    .OpenSubKey(userId, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            catch (Exception e)
            {
                _logger.Error($"Failed to detect logged in user: {e.Message}");

                return GetCurrentUserRoot();
            }
        }

        /// <summary>
        /// Opening RunOnce here may create it. The method returns null when the value is absent. It
        /// returns an empty string when registry access throws, and IsRebootRegistered treats that
        /// as registered.
        /// </summary>
        private string FindRebootRegistry(RegistryKey currentUser, string rebootKey)
        {
            try
            {
                using var runOnce = EnsureRunOnceExists(currentUser);

                return runOnce.GetValue(rebootKey) as string;
            }
            catch (Exception e)
            {
                _logger.Error($"Failed to find reboot registry: {e.Message}");

                return string.Empty;
            }
        }

        private static RegistryKey EnsureRunOnceExists(RegistryKey currentUser)
        {
            // The key is opened for writing and created if missing, so even a read creates RunOnce
            // as a side effect.
            return currentUser.OpenSubKey(RunOnceSubKey, true) ?? currentUser.CreateSubKey(RunOnceSubKey);
        }

        /// <summary>
        /// Only null means absent; an empty string counts as present.
        /// </summary>
        private static bool IsRebootRegistered(string rebootKey) => rebootKey != null;

        /// <summary>
        /// Uses an exact, case-sensitive comparison of the whole command string.
        /// </summary>
        private static bool IsRebootRegisteredCorrectly(string rebootKey, string runOncePathAndArgs) => rebootKey == runOncePathAndArgs;

        private static void DeleteCurrentRegistration(RegistryKey currentUser)
        {
            using var runOnce = currentUser.OpenSubKey(RunOnceSubKey, true);
            // DeleteValue without a flag throws ArgumentException if the value is already gone.
            runOnce?.DeleteValue(SetupRebootSubKey);
        }

        private void StoreRebootSettings(RebootDetails rebootDetails)
        {
            var filePath = Path.Combine(_tempFolder, "RebootSettings.json");
            try
            {
                _fileSystemAdapter.WriteFile(filePath, JsonConvert.SerializeObject(rebootDetails, Formatting.Indented));
            }
            catch (Exception exception)
            {
                _logger.Error(exception, $"Failed to store reboot setting on {filePath}");
            }
        }
    }
}
