/*
 * Registers the licensing database with dependency injection and prepares its SQLite file,
 * app.data, under LicensingFolder.RootFolder. AddLicensingContext first moves files from an older
 * subfolder, then makes sure the file exists and is writable, and only then registers a singleton
 * context factory. CheckAppContextPath is public because RepositoryBase calls it again before
 * retrying a failed SQLite operation. Errors during the access checks are logged and turned into a
 * false result, not thrown.
 */
using System.Security.AccessControl;
using System.Security.Principal;

using Velnonor.Licensing.Logging;

using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

using Serilog;
using Log = Velnonor.Licensing.Logging.Log;

namespace Velnonor.Licensing.Persistence
{
    public static class LicensingContextExtensions
    {
        public static IServiceCollection AddLicensingContext(this IServiceCollection services)
        {
            // This has to run before CheckAppContextPath. That method creates an empty app.data
            // when none exists, and MoveOldDatabase returns early once the file exists, so running
            // them in the other order would skip the move.
            MoveOldDatabase();
            // The boolean result is ignored, so registration goes ahead even if the checks fail;
            // the failures are only logged.
            CheckAppContextPath();

            // ReadWriteCreate lets SQLite create the file if it is missing. With pooling off, each
            // connection releases the file when it is disposed.
            var builder = new SqliteConnectionStringBuilder()
            {
                DataSource = AppContextPath,
                Mode = SqliteOpenMode.ReadWriteCreate,
                Cache = SqliteCacheMode.Shared,
                Pooling = false
            };

            var connectionString = builder.ToString();

            // The factory is a singleton, and repositories ask it for their own context instances.
            return services.AddDbContextFactory<LicensingContext>(
                (options) =>
                {
                    options.UseSqlite(connectionString);
                },
                ServiceLifetime.Singleton);
        }

        public static string AppContextPath => Path.Combine(LicensingFolder.RootFolder, "app.data");

        public static bool CheckAppContextPath()
        {
            // The && short-circuits: if CheckDatabaseAccess fails, the read-only bit is not
            // touched and false is returned.
            return CheckDatabaseAccess() && EnsureFileReadOnlyAccessAttributeIs(AppContextPath, false);
        }

        internal static bool CheckDatabaseAccess()
        {
            Log.For(typeof(LicensingContextExtensions)).Debug("Checking Database access.");

            try
            {
                // creates an empty database if unexistant
                if (!File.Exists(AppContextPath))
                {
                    Log.For(typeof(LicensingContextExtensions)).Information("Creating database.");
                    // SQLite treats a zero-length file as an empty database, which the migration
                    // in RepositoryBase then fills.
                    File.WriteAllBytes(AppContextPath, []);
                }

                var identity = WindowsIdentity.GetCurrent();
                // ACL entries are added only when the process runs as LocalSystem. Under any other
                // identity the file's permissions are left as they are.
                if (identity.IsSystem)
                {
                    // add full access for Authenticated Users
                    TrySetAccessForSid(identity, WellKnownSidType.AuthenticatedUserSid);
                    // LocalSystem also gets an explicit full-control rule, in addition to
                    // Authenticated Users.
                    TrySetAccessForSid(identity, WellKnownSidType.LocalSystemSid);
                }

                // Returns true even if a rule could not be added, because TrySetAccessForSid
                // catches and logs its own errors.
                return true;
            }
            catch (Exception err)
            {
                Log.For(typeof(LicensingContextExtensions)).Here().Error(err, "Error while checking Licensing data folder");
            }

            return false;
        }

        /// <summary>
        /// Reads the file's full ACL, appends an allow rule granting FullControl to the given
        /// well-known SID, and writes the ACL back. Any exception is logged and swallowed.
        /// </summary>
        private static void TrySetAccessForSid(WindowsIdentity identity, WellKnownSidType sid)
        {
            try
            {
                var fi = new FileInfo(AppContextPath);
                var ac = fi.GetAccessControl(AccessControlSections.All);
                var authRules = ac.GetAccessRules(true, true, typeof(SecurityIdentifier));
                ac.AddAccessRule(
                    new FileSystemAccessRule(
                        new SecurityIdentifier(sid, null),
                        FileSystemRights.FullControl,
                        InheritanceFlags.None,
                        PropagationFlags.NoPropagateInherit,
                        AccessControlType.Allow));
                fi.SetAccessControl(ac);
                Log.For(typeof(LicensingContextExtensions)).Debug("Setting folder access control for {sid}", sid);
            }
            catch (Exception err)
            {
                Log.For(typeof(LicensingContextExtensions)).Here().Error(err, "Error while setting write access to Licensing database");
            }
        }

        /// <summary>
        /// Returns true at the first allow rule whose identity is in the user's groups and which
        /// grants every requested bit. For example, asking for Read|Write against a FullControl
        /// rule passes, because the masked value equals the request. Any exception gives false.
        /// </summary>
        private static bool HasAccess(WindowsIdentity identity, AuthorizationRuleCollection rules, FileSystemRights access)
        {
            try
            {
                foreach (FileSystemAccessRule rule in rules)
                {
                    if (identity.Groups.Contains(rule.IdentityReference)
                     && (access & rule.FileSystemRights) == access
                     && rule.AccessControlType == AccessControlType.Allow)
                    {
                        return true;
                    }
                }
            }
            catch (Exception err)
            {
                Log.For(typeof(LicensingContextExtensions)).Here().Error(err, "Error while checking access");
            }

            return false;
        }

        /// <summary>
        /// Runs only when app.data is absent. It moves the top-level files of the "Licensing
        /// Manager" subfolder into the root folder under their original names.
        /// </summary>
        private static void MoveOldDatabase()
        {
            if (File.Exists(AppContextPath))
            {
                return;
            }

            var previousAppData = Path.Combine(LicensingFolder.RootFolder, "Licensing Manager");
            MoveFilesAndRemoveFolder(previousAppData, LicensingFolder.RootFolder);
        }

        /// <summary>
        /// This is a mitigation to deal with external sources that try to switch the readonly bit on the database file
        /// </summary>
        private static bool EnsureFileReadOnlyAccessAttributeIs(string path, bool isReadonly)
        {
            try
            {
                // A missing file counts as success because there is no attribute to change.
                if (!File.Exists(path))
                {
                    return true;
                }

                var fi = new FileInfo(path);
                if (fi.IsReadOnly != isReadonly)
                {
                    fi.IsReadOnly = isReadonly;
                    Log.For(typeof(LicensingContextExtensions)).Information("{file} readonly bit has been set to {value}", path, isReadonly);
                }

                // Reports whether the attribute now matches the requested value.
                return fi.IsReadOnly == isReadonly;
            }
            catch (Exception err)
            {
                Log.For(typeof(LicensingFolder)).Here().Error(err, "There was an error setting the file IsReadOnly property to {readonly}.", isReadonly);
            }

            return false;
        }

        /// <summary>
        /// Only top-level files are moved, and nothing here catches exceptions. A name clash in
        /// File.Move, or a folder left non-empty for the non-recursive Directory.Delete, throws out
        /// of AddLicensingContext.
        /// </summary>
        private static void MoveFilesAndRemoveFolder(string oldPath, string newPath)
        {
            if (Directory.Exists(oldPath))
            {
                var files = Directory.GetFiles(oldPath);
                foreach (var file in files)
                {
                    File.Move(file, Path.Combine(newPath, Path.GetFileName(file)));
                }

                Directory.Delete(oldPath);
            }
        }
    }
}
