/*
 * Finds running processes through WMI queries against Win32_Process, matching them either by the
 * folder their executable lies in or by process name or id. IsAnyProcessRunning uses the
 * folder-based query, and the name and id lookups build their own filtered queries. Processes
 * whose ExecutablePath comes back empty are left out of every result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Management;
using Velnonor.Logging;
using InTouch.Conventions;

namespace InTouch.FilesManagement.Services.Monitor
{
    [ExcludeFromCodeCoverage]
    internal class PathBasedProcessMonitor : IMonitorAProcess
    {
         public PathBasedProcessMonitor(ILogger logger)
         {
             _logger = logger;
         }

        public bool IsAnyProcessRunning(IDictionary<string, IEnumerable<string>> processesByFolder)
        {
            // Keys are folder prefixes for executable paths, and values hold the process names of
            // interest.
            var runningProcessesUnderAppFiles = GetExecutableProcessRunningOnPaths(processesByFolder.Keys.ToList());

            // The names of all folders are pooled, so a process under one folder matches a name
            // listed for any other folder; names compare case-sensitively.
            return runningProcessesUnderAppFiles.Any(p => processesByFolder.Values.SelectMany(x => x).Contains(p.processName));
        }

        // Auxiliary methods
        private static IEnumerable<(string processName, int processId)> GetExecutableProcessRunningOnPaths(IList<string> executablePaths)
        {
            using var searcher = new ManagementObjectSearcher("SELECT Name, ProcessId, ExecutablePath FROM Win32_Process");
            using var queryCollection = searcher.Get();

            // An empty query result returns at once with an empty array.
            if (queryCollection.Count <= 0)
            {
                return Array.Empty<ValueTuple<string, int>>();
            }

            // Results are copied into lists while the searcher and collection are still alive,
            // because both are disposed when the method returns.
            return queryCollection.Cast<ManagementObject>()
                .Select(process => new { process, processName = process["Name"] as string })
                .Select(ai => new { ai, processId = Convert.ToInt32(ai.process["ProcessId"]) })
                .Select(e => new { e, executablePath = e.ai.process["ExecutablePath"] as string})
                .Select(e => (e.e.ai.processName, e.e.processId, e.executablePath))
                .ToList()
                .Where(process => !string.IsNullOrEmpty(process.Item3))
                .Where(process => executablePaths.Any(executablePath => process.Item3.StartsWith(executablePath)))
                .Select(x => (x.Item1, x.Item2))
                .ToList();
        }

        /// <summary>
        ///     Get all running process by name considering the premise that there is no other pid with the same name as the pid that we are interested in.
        ///     In simple words, there should be only one processes per name.
        /// </summary>
        /// <param name="name">The name of the process.</param>
        /// <returns>Return the process` pids from the found processes.</returns>
        public IEnumerable<int> GetAllRunningProcesses(string name)
        {
           // The name goes into the query as an exact LIKE pattern, because withoutExtension stays
           // false.
           return GetProcessesExecutablePath(name).Select(processInfo => processInfo.processId);
        }

        /// <summary>
        ///     Gets the path of a running process filtering them by their pid.
        /// </summary>
        /// <param name="pid">The pid of the process.</param>
        public string GetProcessPath(int pid)
        {
            // An unknown pid or a process without a readable path yields an empty string rather
            // than null.
            using var searcher = new ManagementObjectSearcher($"SELECT ExecutablePath FROM Win32_Process WHERE ProcessId = {pid}");
            using var queryCollection = searcher.Get();

            return queryCollection.Cast<ManagementObject>()
                .Select(process => new { process, processExecutablePath = process["ExecutablePath"] as string })
                .Where(e => !string.IsNullOrWhiteSpace(e.processExecutablePath))
                .Select(e => e.processExecutablePath)
                .FirstOrDefault() ?? string.Empty;
        }

        private static IEnumerable<(string processExecutablePath, int processId)> GetProcessesExecutablePath(string processName, bool withoutExtension = false)
        {
            // Backslashes and single quotes are escaped so the name fits inside the quoted WQL
            // string.
            var escapedProcessName = processName?.Replace("\\", "\\\\").Replace("'", "\\'");
            // With withoutExtension set, a trailing % lets the name match any suffix, such as a
            // file extension.
            using var searcher = new ManagementObjectSearcher($"SELECT ExecutablePath, ProcessId FROM Win32_Process WHERE Name like '{escapedProcessName + (withoutExtension ? "%" : "")}'");
            using var queryCollection = searcher.Get();

            if (queryCollection.Count <= 0)
            {
                return Array.Empty<ValueTuple<string, int>>();
            }

            return queryCollection.Cast<ManagementObject>()
                .Select(process => new { process, processExecutablePath = process["ExecutablePath"] as string })
                .Where(e => !string.IsNullOrWhiteSpace(e.processExecutablePath))
                .Select(e => new { e, processId = Convert.ToInt32(e.process["ProcessId"]) })
                .Select(e => (e.e.processExecutablePath, e.processId)).ToList();
        }
        
        // Fields
        private readonly ILogger _logger;
    }
}
