using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Management;
using Velnonor.Logging;
using InTouch.Conventions;

namespace InTouch.FilesManagement.Services.Monitor;

/// <summary>
/// What PathBasedProcessMonitor offers its callers.
/// </summary>
public interface IMonitorAProcess
{
    bool IsAnyProcessRunning(IDictionary<string, IEnumerable<string>> processesByFolder);
    IEnumerable<int> GetAllRunningProcesses(string name);
    string GetProcessPath(int pid);
}
