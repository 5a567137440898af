using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using GarviTor.WPF.Dialogues;
using GarviTor.WPF.Styles;

namespace GarviTor.WPF
{
    /// <summary>
    /// Application base of the GarviTor desktop apps: loads the selected skin on start and writes any
    /// unhandled exception to a log in the app's folder before telling the user.
    /// </summary>
    public class GarviTorApp : Application
    {
        /// <summary>
        /// Names and titles of the running app
        /// </summary>
        public GarviTorWindowsAppInfo AppInfo { get; }

        public GarviTorApp(GarviTorWindowsAppInfo appInfo)
        {
            AppInfo = appInfo;
            DispatcherUnhandledException += OnDispatcherUnhandledException;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The skin is chosen in the derived constructor, so it is loaded here.
            Resources.MergedDictionaries.Add(new SkinResourceDictionary());
            base.OnStartup(e);
        }

        /// <summary>
        /// Folder of the app's files and exception logs
        /// </summary>
        public string ApplicationFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GarviTor",
            AppInfo?.ApplicationFolderPaths ?? "");

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var logPath = WriteExceptionLog(e.Exception);
            ApplicationDialogueService.AppDialogues.ShowInformationDialogue(
                "An unexpected error occurred: " + e.Exception.Message +
                (logPath == null ? "" : Environment.NewLine + "Details written to " + logPath),
                AppInfo?.DialogueTitle ?? "", DialogueServices.MessageType.Error);
            e.Handled = true;
            Shutdown(1);
        }

        /// <summary>
        /// Writes the exception to a time-stamped log file; returns its path, or null if it can't be written.
        /// </summary>
        private string WriteExceptionLog(Exception exception)
        {
            try
            {
                Directory.CreateDirectory(ApplicationFolder);
                var path = Path.Combine(ApplicationFolder,
                    $"{AppInfo?.ExceptionLogPrefix} exception {DateTime.Now:yyyy-MM-dd HH-mm-ss}.log");
                File.WriteAllText(path, exception.ToString());
                return path;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
