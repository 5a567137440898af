/*
 * Runs the uninstall as a fixed sequence: stop matching processes, delete matching services,
 * remove registry keys, delete firewall rules, delete shortcuts, notify the shell, then delete
 * folders. Each of the first four stages ends the run at its first failure and returns its
 * UninstallExitCodes value, and later stages are then not attempted. Progress goes to a
 * caller-supplied callback, by default a colored console writer. Every return is preceded by a
 * final message and a two-second pause.
 */
using InTouch.Uninstall.Lib.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace InTouch.Uninstall.Lib
{
	public class UninstallExecutor
	{
		public static UninstallExitCodes Uninstall()
		{
			return Uninstall(DefaultProgressReporter);
		}

		public static UninstallExitCodes Uninstall(Action<UninstallProgressMessage> progressReporter)
		{
			// Services are listed before any process is killed, and the later loop works on this
			// snapshot.
			var installedServices = WindowsServiceManager.GetInstalledServices(InTouchEnvironment.AppsRepositoryFolder).ToList();

			// Stop InTouch Running Processes
			foreach (var _ in ProcessManager.OrderProcesses(GetAllRunningProcesses()).Where(r => !ProcessManager.KillProcessById(r.Pid)))
			{
				// KillProcessById runs lazily inside Where, so processes are killed parent first
				// until the first one that cannot be stopped; the body then returns at once and
				// the remaining processes are left alone.
				return WriteMessageAndReturnResult(progressReporter,
				                                   1,
				                                   5,
				                                   $"Failed to stop running process {_.Name}: {_.Path}",
				                                   UninstallExitCodes.FailedToStopRunningProcesses);
			}

			progressReporter(new UninstallProgressMessage(1, 6, true, "Stopped all processes"));

			foreach (var _ in installedServices.Where(s => !WindowsServiceManager.UninstallService(s.Name)))
			{
				// The same first-failure pattern applies here: services are deleted in list order
				// until sc fails for one.
				return WriteMessageAndReturnResult(progressReporter,
				                                   2,
				                                   5,
				                                   $"Failed to uninstall service {_.Name}: {_.Path}",
				                                   UninstallExitCodes.FailedToUninstallServices);
			}

			progressReporter(new UninstallProgressMessage(2, 6, true, "Removed all Services"));

			var appsFolder = new DirectoryInfo(InTouchEnvironment.AppsRepositoryFolder);

			// Application names are the names of the direct subfolders of the Applications folder;
			// with no such folder the list is empty and only the area key removal can fail.
			var apps = appsFolder.Exists
				?
				appsFolder.GetDirectories().Select(folder => Path.GetFileName(folder.FullName)).ToList()
				: new List<string>();

			// Each Any stops at the first failing app, and || skips the removals after a failure.
			if (apps.Any(app => !RegistryManager.RemoveProgramIdsRegistryKey(app)) ||
				apps.Any(app => !RegistryManager.RemoveUninstallRegistryKey(app)) ||
				!RegistryManager.RemoveInTouchAreaOnRegistry())
			{
				return WriteMessageAndReturnResult(progressReporter,
				                                   3,
				                                   5,
				                                   "Failed to remove Registry Keys",
				                                   UninstallExitCodes.FailedToRemoveRegistryKeys);
			}

			progressReporter(new UninstallProgressMessage(3, 6, true, "Removed all Registry Keys"));

			// Rule names are matched against the same application names.
			if (!FirewallRulesManager.DeleteAllRules(apps))
			{
				return WriteMessageAndReturnResult(progressReporter,
				                                   3,
				                                   5,
				                                   "Failed to remove Firewall Rules",
				                                   UninstallExitCodes.FailedToRemoveFirewallRules);
			}

			progressReporter(new UninstallProgressMessage(4, 6, true, "Removed all Firewall Rules"));

			// Users Desktops
			var usersDesktopShortCutsFullPaths = new List<string>();
			// All four shortcut locations are scanned before any file is deleted, and each scan
			// keeps only links whose target lies under the Applications folder.
			foreach (var userDesktop in FileSystemManager.UsersDesktops())
			{
				var shortCutsFullPaths = ShortCutsManager.GetAllShortCuts(userDesktop, InTouchEnvironment.AppsRepositoryFolder).ToList();
				usersDesktopShortCutsFullPaths.AddRange(shortCutsFullPaths);
			}

			// Common Desktop
			var commonDesktopShortCutsFullPaths = new List<string>();
			var commonDesktop = new DirectoryInfo(InTouchEnvironment.CommonDesktop);
			if (commonDesktop.Exists)
			{
				commonDesktopShortCutsFullPaths = ShortCutsManager.GetAllShortCuts(commonDesktop.FullName, InTouchEnvironment.AppsRepositoryFolder).ToList();
			}

			// Start Menu Folder
			var startMenuShortCutsFullPaths = ShortCutsManager.GetAllShortCuts(InTouchEnvironment.StartMenuRootFolder, InTouchEnvironment.AppsRepositoryFolder).ToList();

			// Taskbar Shortcuts
			var taskbarShortCutsFullPaths =
				ShortCutsManager.GetAllShortCuts(InTouchEnvironment.TaskBarPinnedFolder, InTouchEnvironment.AppsRepositoryFolder).ToList();

			taskbarShortCutsFullPaths.ForEach(File.Delete);

			usersDesktopShortCutsFullPaths.ForEach(File.Delete);
			commonDesktopShortCutsFullPaths.ForEach(File.Delete);

			startMenuShortCutsFullPaths.ForEach(File.Delete);

			progressReporter(new UninstallProgressMessage(5, 6, true, "Removed all ShortCuts"));

			// Sent after the shortcuts and class keys are gone, so the shell picks up the changed
			// associations.
			RegistryManager.NotifyDesktop();

			var isInTouchProgramFilesDeleted = FileSystemManager.DeleteFolder(new DirectoryInfo(InTouchEnvironment.InTouchProgramFilesFolder));
			var isInTouchRootDeleted = FileSystemManager.DeleteFolder(new DirectoryInfo(InTouchEnvironment.RootFolder));
			// The results for the settings file and the old cache folder are ignored; only the two
			// folders above decide between Success and FailedToDeleteFiles.
			FileSystemManager.DeleteFile(InTouchEnvironment.SettingsFilePath);
			FileSystemManager.DeleteFolder(new DirectoryInfo(InTouchEnvironment.FlowOldCacheFolder));

			if (isInTouchProgramFilesDeleted && isInTouchRootDeleted)
			{
				return WriteMessageAndReturnResult(progressReporter, 6, 6, "Deleted all folders", UninstallExitCodes.Success);
			}

			// Lists only the folders that remain, each quoted and joined by commas, for example
			// 'C:\Program Files\VELNONOR Technologies'.
			var notDeletedMessage = string.Join(",",
			                                    (from notDeleted in new[] { isInTouchProgramFilesDeleted ? string.Empty : InTouchEnvironment.InTouchProgramFilesFolder, isInTouchRootDeleted ? string.Empty : InTouchEnvironment.RootFolder }
			                                     where !string.IsNullOrEmpty(notDeleted)
			                                     select $"'{notDeleted}'").ToArray());

			return WriteMessageAndReturnResult(progressReporter,
			                                   6,
			                                   6,
			                                   $"Failed to delete folders: {notDeletedMessage}",
			                                   UninstallExitCodes.FailedToDeleteFiles);
		}

		private static List<RunningProcess> GetAllRunningProcesses()
		{
			// Collects processes under either the Applications folder or the vendor Program Files
			// folder.
			var processesFromEvriRix = ProcessManager.GetRunningProcesses(InTouchEnvironment.AppsRepositoryFolder);
			var processesFromVelnonorProgramFiles = ProcessManager.GetRunningProcesses(InTouchEnvironment.InTouchProgramFilesFolder);

			return processesFromEvriRix.Concat(processesFromVelnonorProgramFiles).ToList();
		}

		private static UninstallExitCodes WriteMessageAndReturnResult(Action<UninstallProgressMessage> progressReporter,
		                                                              int step,
		                                                              int total,
		                                                              string message,
		                                                              UninstallExitCodes result)
		{
			// The success flag comes from the result, so only UninstallExitCodes.Success is
			// reported as successful; the sleep then blocks the caller for two seconds.
			progressReporter(new UninstallProgressMessage(step, total, result == UninstallExitCodes.Success, message));
			Thread.Sleep(2000);

			return result;
		}

		internal static void DefaultProgressReporter(UninstallProgressMessage progressMessage)
		{
			// Prints, for example, "3/6 Removed all Registry Keys" in green, or in red when
			// Success is false, then restores the console color.
			Console.ForegroundColor = progressMessage.Success ? ConsoleColor.Green : ConsoleColor.Red;
			Console.WriteLine($"{progressMessage.CompletedStep}/{progressMessage.Total} {progressMessage.Message}");
			Console.ResetColor();
		}
	}
}
