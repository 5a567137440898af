/*
 * Works out, once at type initialization, every machine path the uninstaller touches. These are
 * the vendor folders under common application data and Program Files, the product root and its
 * Applications subfolder, the settings file and an older cache folder. It also covers the shortcut
 * locations on desktops, in the Start menu and in the pinned taskbar folder. Most values come from
 * Environment special folders, so they resolve for the account that runs the process.
 */
using System;
using System.IO;

namespace InTouch.Uninstall.Lib
{
	internal static class InTouchEnvironment
	{
		private const string SettingsFile = "global.settings";
		private const string VelnonorAlias = "VELNONOR Technologies";
		private const string InTouchServiceDescriptionShortName = "InTouch";
		private static readonly string CommonApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
		private static readonly string VelnonorFolder = Path.Combine(CommonApplicationDataPath, "VELNONOR Technologies");
		private static readonly string AppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		/// <summary>
		/// This is a fixed drive and folder, not a special folder; FileSystemManager lists its
		/// direct children as profile roots.
		/// </summary>
		public static readonly DirectoryInfo UsersFolder = new DirectoryInfo(@"C:\Users");
		/// <summary>
		/// Joined to each profile root to form that profile's desktop path.
		/// </summary>
		public static readonly string Desktop = "Desktop";
		public static readonly string CommonDesktop = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
		private static readonly string ProgramsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
		public static string StartMenuRootFolder = Path.Combine(ProgramsPath, "VELNONOR Technologies");
		/// <summary>
		/// Common application data plus the vendor folder plus this name, for example
		/// C:\ProgramData\VELNONOR Technologies\InTouch.
		/// </summary>
		public static string RootFolder = Path.Combine(VelnonorFolder, InTouchServiceDescriptionShortName);
		/// <summary>
		/// Each direct subfolder name here is treated as one application name, and this path is the
		/// prefix used to match processes, services and shortcut targets.
		/// </summary>
		public static string AppsRepositoryFolder = Path.Combine(RootFolder, "Applications");
		/// <summary>
		/// This comes from ApplicationData, so it covers only the pinned items of the account
		/// running the uninstall.
		/// </summary>
		public static string TaskBarPinnedFolder = Path.Combine(AppDataFolder, @"Microsoft\Internet Explorer\Quick Launch\User Pinned");
		public static string InTouchProgramFilesFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), VelnonorAlias);
		public static string SettingsFilePath = Path.Combine(VelnonorFolder, SettingsFile);
		public static string FlowOldCacheFolder = Path.Combine(CommonApplicationDataPath, "InTouch.Service");
	}
}
