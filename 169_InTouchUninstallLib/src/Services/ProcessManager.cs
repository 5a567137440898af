/*
 * Finds running processes by executable path through WMI, orders them parents first, kills them
 * one at a time, and runs helper programs synchronously. UninstallExecutor passes the
 * GetRunningProcesses result through OrderProcesses into KillProcessById. WindowsServiceManager
 * uses NewProcess.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace InTouch.Uninstall.Lib.Services
{
	internal class ProcessManager
	{
		internal static bool KillProcessById(int pid)
		{
			try
			{
				var process = Process.GetProcesses().FirstOrDefault(pr => pr.Id == pid);
				// A process that is gone or has already exited counts as stopped; any exception,
				// for example from Kill, returns false.
				if (process == null || process.HasExited)
				{
					return true;
				}

				process.Kill();
				process.WaitForExit();

				return true;
			}
			catch
			{
				return false;
			}
		}

		internal static IEnumerable<RunningProcess> OrderProcesses(ICollection<RunningProcess> processes)
		{
			// Roots are processes whose parent is not in the list. Example: A(10, parent 1), B(20,
			// parent 10) and C(30, parent 20) give A, then B, then C, with each pass adding the
			// children of those already ordered.
			var orderedProcesses = processes.Where(process => processes.All(p => p.Pid != process.ParentPid)).ToList();
			processes = processes.Except(orderedProcesses).ToList();

			while (processes.Count > 0)
			{
				var nextProcesses = processes.Where(process => orderedProcesses.Any(p => p.Pid == process.ParentPid)).ToList();
				// Processes whose parents form a cycle are never reached from a root: they go last.
				if (nextProcesses.Count == 0)
				{
					orderedProcesses.AddRange(processes);
					break;
				}

				orderedProcesses.AddRange(nextProcesses);
				processes = processes.Except(orderedProcesses).ToList();
			}

			return orderedProcesses;
		}

		internal static IEnumerable<RunningProcess> GetRunningProcesses(string path)
		{
			var processes = new List<RunningProcess>();
			// The doubled-backslash form is also matched, so C:\A becomes C:\\A; both checks are
			// case-sensitive substring tests.
			var safePath = path.Replace("\\", "\\\\");

			var searcher = new ManagementObjectSearcher(
			                                            new ObjectQuery("SELECT Name, ProcessId, ParentProcessId , ExecutablePath FROM Win32_Process"));
			var objects = searcher.Get();
			foreach (var o in objects)
			{
				// A null ExecutablePath becomes empty, so such a process never matches.
				var executablePath = o["ExecutablePath"] as string ?? string.Empty;
				if (!executablePath.Contains(path) && !executablePath.Contains(safePath))
				{
					continue;
				}

				var processName = o["Name"] as string;
				var processPid = Convert.ToInt32(o["ProcessId"]);
				var processParentPid = Convert.ToInt32(o["ParentProcessId"]);

				processes.Add(new RunningProcess(processName, processPid, processParentPid, executablePath));
			}

			return processes;
		}

		internal static int NewProcess(string path, string arguments, string workingDirectory)
		{
			try
			{
				var processStartInfo = new ProcessStartInfo { FileName = path, Arguments = arguments };
				if (!string.IsNullOrEmpty(workingDirectory))
				{
					processStartInfo.WorkingDirectory = workingDirectory;
				}

				// Process.Start can return null; throwing here routes that case to the -1 result.
				using var myProcess = Process.Start(processStartInfo);
				if (myProcess == null)
				{
					throw new InvalidOperationException();
				}

				myProcess.WaitForExit();
				// Waits with no timeout; -1 stands for any failure to start or wait.
				return myProcess.ExitCode;
			}
			catch
			{
				return -1;
			}
		}
	}
}
