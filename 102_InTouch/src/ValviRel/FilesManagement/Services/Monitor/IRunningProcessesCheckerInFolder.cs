using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace InTouch.FilesManagement.Services.Monitor;

/// <summary>
/// What FolderRunningProcessesChecker offers its callers.
/// </summary>
public interface IRunningProcessesCheckerInFolder
{
    bool IsAnyProcessRunning(string folderPath, ICollection<string> exclusions);
}
