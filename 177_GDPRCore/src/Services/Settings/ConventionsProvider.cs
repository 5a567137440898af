/*
 * Locates the shared settings file, global.settings, in a VELNONOR Technologies folder under the
 * common application-data folder.
 */
using System;
using System.IO;

namespace GDPR.Core.Services.Settings
{
    internal class ConventionsProvider : IConventionsProvider
    {
        private static string ProgramDataFolder => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        private const string SettingsFile = "global.settings";
        private const string VELNONORFolder = "VELNONOR Technologies";

        /// <summary>
        /// A fresh FileInfo on each access, so Exists reflects the disk at that moment.
        /// </summary>
        public FileInfo Settings => new FileInfo(Path.Combine(ProgramDataFolder, VELNONORFolder, SettingsFile));
    }
}
