/*
 * Decides whether any executable inside a folder tree is currently running. The file system
 * controller lists every .exe under the folder and its subfolders, and files whose full path ends
 * with any exclusion are dropped. The remaining file names are grouped by their containing
 * directory, and that map goes to the process monitor, which makes the decision. A folder that
 * does not exist counts as nothing running.
 */
namespace InTouch.FilesManagement.Services.Monitor
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using FileSystem;

    internal class FolderRunningProcessesChecker : IRunningProcessesCheckerInFolder
    {
        private readonly IFileSystemController _fileSystemController;
        private readonly IMonitorAProcess _processMonitor;

        public bool IsAnyProcessRunning(string folderPath, ICollection<string> exclusions)
        {
            FileInfo[] processExecutables;

            try
            {
                var folder = new DirectoryInfo(folderPath);
            
                // The exclusion test is a plain suffix match on the full path, so the exclusion
                // "Updater.exe" drops both C:\App\Updater.exe and C:\App\MyUpdater.exe.
                processExecutables = _fileSystemController.GetFilesFromDirectory(folder, "*.exe", SearchOption.AllDirectories)
                    .Where(processesExe => !exclusions.Any(e => processesExe.FullName.EndsWith(e))).ToArray();
            }
            catch (DirectoryNotFoundException)
            {
                // A missing folder means no executables, so the result is false rather than an
                // exception.
                return false;
            }

            // For example, C:\App\a.exe and C:\App\b.exe become one entry, C:\App → [a.exe,
            // b.exe].
            var processesExecutables = processExecutables
                .GroupBy(p => p.DirectoryName, p => p.Name, (key, items) => new 
                    {
                        key = key!, 
                        items
                    })
                .ToDictionary(g => g.key, g => g.items);
            
            return _processMonitor.IsAnyProcessRunning(processesExecutables);
        }

        public FolderRunningProcessesChecker(IFileSystemController fileSystemController, IMonitorAProcess processMonitor)
        {
            _fileSystemController = fileSystemController;
            _processMonitor = processMonitor;
        }
    }
}
