/*
 * Terminates Windows processes: one pid, a pid with all its descendants, every process whose
 * executable path contains a given path, or every process whose path ends with a given name.
 * Matches are found through WMI Win32_Process queries and ordered parents before children by
 * OrderProcesses. KillProcess then ends them one at a time and waits for each to exit. Each public
 * method returns true when nothing matched, and otherwise true only if each kill attempt
 * succeeded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Diagnostics;
namespace InTouch.Bootstrap.Services
{
    public class ProcessManager : IProcessManager
    {
        public bool KillProcessById(int pid, bool entireProcessTree = false)
        {
            if (!entireProcessTree)
                return KillProcess(pid);

            // Descendants are collected and ordered before anything is killed. The root is then
            // killed first, ahead of all of them.
            var childProcesses = OrderProcesses(GetChildProcesses(pid));

            // If the root cannot be killed, no descendant is attempted and the result is false.
            if (KillProcess(pid))
            {
                // All stops at the first false. Processes after a failed kill are never attempted,
                // because Select is evaluated lazily.
                return childProcesses
                    .Select(childProcess => KillProcess(childProcess.Pid))
                    .All(terminatedWithSuccess => terminatedWithSuccess);
            }

            return false;
        }

        public bool KillAllRunningProcessesOnPath(string path)
        {
            var runningProcesses = GetRunningProcessesOnPath(path);

            if (!runningProcesses.Any())
            {
                return true;
            }

            // Same short-circuit as above: ordering puts parents first, and the first failed kill
            // stops the rest.
            return OrderProcesses(runningProcesses)
                .Select(process => KillProcess(process.Pid))
                .All(r => r);
        }

        public bool KillAllRunningProcessesByName(string name)
        {
            var runningProcesses = GetRunningProcessesByName(name);

            if (!runningProcesses.Any())
            {
                return true;
            }

            return OrderProcesses(runningProcesses)
                .Select(process => KillProcess(process.Pid))
                .All(r => r);
        }

        /// <summary>
        /// Returns true when the pid is not running or has already exited. Any exception from
        /// lookup, Kill or WaitForExit gives false. WaitForExit has no timeout, so this blocks
        /// until the process is gone.
        /// </summary>
        internal bool KillProcess(int pid)
        {
            try
            {
                var process = Process.GetProcesses().FirstOrDefault(pr => pr.Id == pid);

                if (process == null || process.HasExited)
                    return true;

                process.Kill();
                process.WaitForExit();
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal static List<RunningProcess> GetRunningProcessesOnPath(string path)
        {
            var processes = new List<RunningProcess>();
            const string query = "SELECT Name, ProcessId, ParentProcessId , ExecutablePath FROM Win32_Process";

            // Both the given path and a form with doubled backslashes are tested. Contains is an
            // ordinal, case-sensitive substring test, so C:\App also matches C:\AppOld\x.exe.
            var escapedPath = path.Replace(@"\", @"\\");

            var searcher = new ManagementObjectSearcher(new ObjectQuery(query));
            foreach (var managementObject in searcher.Get())
            {

                // A null ExecutablePath becomes an empty string, which never contains a non-empty
                // path, so such processes are skipped.
                var executablePath = (managementObject["ExecutablePath"] as string) ?? string.Empty;
                if (executablePath.Contains(path) || executablePath.Contains(escapedPath))
                {
                    var name = managementObject["Name"] as string;
                    var pid = System.Convert.ToInt32(managementObject["ProcessId"]);
                    var parentPid = System.Convert.ToInt32(managementObject["ParentProcessId"]);
                    processes.Add(new RunningProcess(name, pid, parentPid, executablePath));
                }
            }

            return processes;
        }

        /// <summary>
        /// Breadth-first walk of the process tree, one WMI query per visited pid. Example: root 10
        /// with children 20 and 21, where 20 has child 30, yields 20, 21, 30. seen starts with the
        /// root, so the root is excluded and a pid met twice is neither added nor queried again.
        /// </summary>
        private static ICollection<RunningProcess> GetChildProcesses(int pid)
        {
            var processes = new List<RunningProcess>();
            var pending = new Queue<int>();
            var seen = new HashSet<int> { pid };
            pending.Enqueue(pid);

            while (pending.Count > 0)
            {
                var currentPid = pending.Dequeue();
                var query =
                    $"SELECT Name, ProcessId, ParentProcessId , ExecutablePath FROM Win32_Process Where ParentProcessID={currentPid}";

                var searcher = new ManagementObjectSearcher(new ObjectQuery(query));
                foreach (var managementObject in searcher.Get())
                {
                    var name = managementObject["Name"] as string;
                    var processId = System.Convert.ToInt32(managementObject["ProcessId"]);
                    var parentPid = System.Convert.ToInt32(managementObject["ParentProcessId"]);
                    var executablePath = (managementObject["ExecutablePath"] as string) ?? string.Empty;
                    if (seen.Add(processId))
                    {
                        processes.Add(new RunningProcess(name, processId, parentPid, executablePath));
                        pending.Enqueue(processId);
                    }
                }
            }

            return processes;
        }

        /// <summary>
        /// Roots are processes whose parent is not in the set. Each pass then adds the children of
        /// processes already ordered, giving parents before children. Example: pids 10(parent 1),
        /// 20(parent 10), 30(parent 20) come out 10, 20, 30. Every process reachable from a root
        /// gets ordered; processes left over in a parent cycle are appended at the end.
        /// </summary>
        private static IEnumerable<RunningProcess> OrderProcesses(ICollection<RunningProcess> processes)
        {
            // For the list from GetChildProcesses the root pid is absent, so its direct children
            // become the roots here.
            var orderedProcesses = processes
                .Where(process => processes.All(p => p.Pid != process.ParentPid))
                .ToList();

            // Except uses reference equality, since RunningProcess does not override Equals. That
            // works because the same instances are reused throughout.
            processes = processes
                .Except(orderedProcesses)
                .ToList();

            while (processes.Count > 0)
            {
                var nextProcesses = processes
                    .Where(process => orderedProcesses.Any(p => p.Pid == process.ParentPid))
                    .ToList();

                if (nextProcesses.Count == 0)
                {
                    orderedProcesses.AddRange(processes);
                    break;
                }

                orderedProcesses.AddRange(nextProcesses);

                processes = processes
                    .Except(orderedProcesses)
                    .ToList();
            }

            return orderedProcesses;
        }

        private static ICollection<RunningProcess> GetRunningProcessesByName(string appProcessExecutableName)
        {
            var processes = new List<RunningProcess>();
            const string query = "SELECT Name, ProcessId, ParentProcessId , ExecutablePath FROM Win32_Process";

            var searcher = new ManagementObjectSearcher(new ObjectQuery(query));
            foreach (var managementObject in searcher.Get())
            {
                var executablePath = (managementObject["ExecutablePath"] as string) ?? string.Empty;
                // Suffix match is case-sensitive, so "app.exe" also matches a path ending in
                // "myapp.exe".
                if (executablePath.EndsWith(appProcessExecutableName))
                {
                    var name = managementObject["Name"] as string;
                    var pid = System.Convert.ToInt32(managementObject["ProcessId"]);
                    var parentPid = System.Convert.ToInt32(managementObject["ParentProcessId"]);
                    processes.Add(new RunningProcess(name, pid, parentPid, executablePath));
                }
            }

            return processes;
        }
    }

    /// <summary>
    /// Snapshot of one Win32_Process row taken at query time; it is not refreshed if the process
    /// changes or exits.
    /// </summary>
    internal class RunningProcess
    {
        public RunningProcess(string name, int pid, int parentPid, string path)
        {
            Name = name;
            Pid = pid;
            ParentPid = parentPid;
            Path = path;
        }

        public string Name { get; }
        public int Pid { get; }
        public int ParentPid { get; }
        public string Path { get; }
    }
}
