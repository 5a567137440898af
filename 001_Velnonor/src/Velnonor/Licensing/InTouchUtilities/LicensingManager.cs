/*
 * Locates, detects and launches the Licensing Manager desktop application through one shared
 * instance. GetPath asks the InTouch information client for the application folder, Start launches
 * the executable found there, and IsRunning scans process names. EnsureIsRunning combines them: it
 * starts the application hidden when no matching process is found, then polls a caller-supplied
 * readiness check until it succeeds or the timeout passes. Exceptions are logged and reported as
 * false or an empty path rather than thrown.
 */
using Velnonor.Licensing.Logging;
using InTouch.Configurations.Client.Clients.Information;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Velnonor.Licensing.InTouchUtilities
{
    public interface ILicensingManager
    {
        string GetPath();

        bool IsRunning();

        bool Start(bool hidden);

        bool EnsureIsRunning(TimeSpan timeout, Func<TimeSpan, bool> checkAction);
    }

    internal class LicensingManager : ILicensingManager
    {
        /// <summary>
        /// Compared with Process.ProcessName, which leaves out the .exe extension; the name with
        /// extension is used only to build the file path.
        /// </summary>
        private const string ExecutableName = "Velnonor Licensing Manager";
        private const string ExecutableNameWithExtension = ExecutableName + ".exe";

        /// <summary>
        /// Created eagerly; the private constructor makes GetInstance the only way to obtain it.
        /// </summary>
        private static readonly LicensingManager _instance = new LicensingManager();

        private LicensingManager() { }

        public static ILicensingManager GetInstance() => _instance;

        public string GetPath()
        {
            var client = ConfigHelper.Get.GenerateInformationClient();

            if (client == null)
            {
                return string.Empty;
            }
            try
            {
                var folderName = client.GetApplicationFolderPath("Licensing Manager");
                // A null or empty folder gives an empty path, which Start treats as not installed.
                var path = !string.IsNullOrEmpty(folderName) ? Path.Combine(folderName, ExecutableNameWithExtension) : "";

                Log.For(this).Debug("Licensing Manager path: \"{path}\"", path);
                return path;
            }
            catch (Exception ex)
            {
                Log.For(this).Here(ex).Error(ex, string.Empty);
            }
            return string.Empty;
        }

        public bool IsRunning()
        {
            try
            {
                var processes = Process.GetProcesses();
                foreach (var p in processes)
                {
                    // The first process with a matching name decides the result; later processes
                    // are not examined.
                    if (p.ProcessName.Equals(ExecutableName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var running = p.Responding && !p.HasExited;
                        Log.For(this).Debug("Licensing Manager is running: {running}", running);
                        return running;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.For(this).Here(ex).Error(ex, string.Empty);
            }
            return false;
        }

        public bool Start(bool hidden)
        {
            try
            {
                var path = GetPath();
                if (string.IsNullOrEmpty(path))
                {
                    Log.For(this).Debug("Licensing Manager not installed");
                    return false;
                }
                // The working directory is set to the executable's own folder, and hidden adds a
                // -hideWindow argument.
                Process.Start(startInfo: new ProcessStartInfo
                {
                    WorkingDirectory = Path.GetDirectoryName(path),
                    FileName = path,
                    Arguments = hidden ? " -hideWindow" : ""
                });

                return true;
            }
            catch (Exception e)
            {
                Log.For(this).Debug($"ERROR: {e.Message}");
            }
            return false;
        }

        public bool EnsureIsRunning(TimeSpan timeout, Func<TimeSpan, bool> checkAction)
        {
            try
            {
                // A failed start is only logged; WaitUntilIsReady checks the process list again
                // and returns false if it is still not found.
                if (!IsRunning())
                {
                    var started = this.Start(hidden: true);
                    Log.For(this).Debug($"Licensing Manager started? [{started}]");
                }

                return WaitUntilIsReady(timeout, checkAction);
            }
            catch (Exception e)
            {
                Log.For(this).Debug($"ERROR: {e.Message}");
            }
            return false;
        }

        private bool WaitUntilIsReady(TimeSpan timeout, Func<TimeSpan, bool> checkAction)
        {
            // Returns false at once when no matching process exists, so the readiness check is
            // never called.
            if (!IsRunning())
            {
                return false;
            }

            var deadline = DateTime.UtcNow + timeout;
            // The poll interval is a tenth of the timeout: 5 s gives 500 ms pauses, about ten
            // checks before the deadline. A zero timeout makes the deadline already reached, so
            // the check never runs and the result is false.
            var gap = TimeSpan.FromMilliseconds(timeout.TotalMilliseconds / 10);

            try
            {
                var ready = false;
                while (!ready && DateTime.UtcNow < deadline)
                {
                    // Each call receives the full timeout, not the time remaining; an exception
                    // from the check ends polling and returns false.
                    ready = checkAction.Invoke(timeout);
                    if (!ready)
                    {
                        Thread.Sleep(gap);
                    }
                }

                return ready;
            }
            catch (Exception e)
            {
                Log.For(this).Debug(e.Message);
            }
            return false;
        }
    }
}
