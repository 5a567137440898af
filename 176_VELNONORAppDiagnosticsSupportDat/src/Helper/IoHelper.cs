/*
 * Wraps file and folder operations so that deletes are retried up to five times, logging each
 * failure at debug level. It also creates folders, and on Windows grants broad modify rights on
 * folders that CreateFolderWithPermissions sets up.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using Velnonor.Logging;

namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.Helper
{
    [ExcludeFromCodeCoverage]
    public static class IoHelper
    {
        public static bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public static void DeleteFile(string filePath)
        {
            PerformAction(() =>
            {
                if (FileExists(filePath)) File.Delete(filePath);
            });
        }

        public static void CreateFile(string filePath)
        {
            DeleteFile(filePath);
            // The existing target is deleted first because File.Move throws when the destination
            // exists. GetTempFileName supplies an empty file that is then moved into place.
            File.Move(Path.GetTempFileName(), filePath);
        }

        public static bool FolderExists(string folderPath)
        {
            return Directory.Exists(folderPath);
        }

        public static void DeleteFolderAndContents(string folderPath)
        {
            if (FolderExists(folderPath))
            {
                var directory = new DirectoryInfo(folderPath);
                foreach (var file in directory.EnumerateFiles())
                {
                    PerformAction(() => DeleteFile(file.FullName));
                }

                foreach (var childDirectory in directory.EnumerateDirectories())
                {
                    // Subfolders are emptied and removed before this folder because DeleteFolder
                    // calls the non-recursive Directory.Delete, which fails on a folder that still
                    // has contents.
                    DeleteFolderAndContents(childDirectory.FullName);
                }

                PerformAction(() => DeleteFolder(folderPath));
            }
        }

        public static void CreateFolder(string folderPath)
        {
            if (!FolderExists(folderPath)) Directory.CreateDirectory(folderPath);
        }

        public static void CreateFolderWithPermissions(string folderPath)
        {
            CreateFolder(folderPath);
            // Folder ACLs are Windows-only; elsewhere the folder keeps its parent's permissions.
            if (!OperatingSystem.IsWindows()) return;
            //Other sections created the folder but we tried to save logs on it and we have exceptions
            //so we are adding Everyone Writing Permission after the folder created.
            var directoryInfo = new DirectoryInfo(folderPath);
            var directorySecurity = directoryInfo.GetAccessControl();
            var allWritingToUsers = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

            // ContainerInherit plus ObjectInherit with no propagation flags applies the rule to
            // this folder, its subfolders and its files, including ones created later.
            directorySecurity.AddAccessRule
            (
                new FileSystemAccessRule(allWritingToUsers,
                    FileSystemRights.Modify | FileSystemRights.Synchronize,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow));

            // The added rule takes effect only once the modified security is written back to the
            // folder.
            directoryInfo.SetAccessControl(directorySecurity);
        }

        private static void DeleteFolder(string folderPath)
        {
            PerformAction(() =>
            {
                if (FolderExists(folderPath)) Directory.Delete(folderPath);
            });
        }

        /// <summary>
        /// Makes five attempts with a one-second pause before every attempt after the first, so an
        /// action that keeps failing is abandoned after about four seconds of waiting.
        /// </summary>
        private static void PerformAction(Action operation)
        {
            RetryOnException(5, TimeSpan.FromSeconds(1), operation);
        }

        private static void RetryOnException(int maxAttemptCount, TimeSpan delay, Action operation)
        {
            for (var currentAttempt = 0; currentAttempt < maxAttemptCount; currentAttempt++)
            {
                try
                {
                    if (currentAttempt > 0) Task.Delay(delay).Wait();
                    operation();
                }
                catch (Exception e)
                {
                    // After the fifth failure the loop simply ends, so no exception reaches the
                    // caller.
                    Log.For(typeof(IoHelper)).Debug(e.Message);
                    continue;
                }

                // Reached only when operation returned normally, which stops further attempts.
                break;
            }
        }
    }
}
