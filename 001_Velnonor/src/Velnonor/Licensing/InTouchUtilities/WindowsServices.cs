/*
 * Starts the licensing Windows service, either directly through a ServiceController or by
 * launching a proxy executable kept in an InTouchProxy folder beside this assembly. Each method
 * returns true only when it confirms success: a running status for the direct path, a zero exit
 * code within the timeout for the proxy path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;

namespace Velnonor.Licensing.InTouchUtilities
{
    public class WindowsServices
    {
        internal const string LicensingServiceName = "licensing.service";

        private static readonly TimeSpan _timeout = TimeSpan.FromSeconds(5d);

        public static bool StartLicensingService()
        {
            var sc = new ServiceController(LicensingServiceName);
            try
            {
                sc.Start();
                // Waits at most 2 seconds; a timeout or a failed start, such as when the service
                // is already running, falls through to the status check below.
                sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(2));
            }
            catch
            {
                // Ignore exceptions. Controller status will be checked at the end.
            }

            // Discards cached values so the comparison reads the service's current status.
            sc.Refresh();

            return sc.Status == ServiceControllerStatus.Running;
        }

        public static bool StartLicensingServiceAsAdmin()
        {
            var proxyFile = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(typeof(WindowsServices)).Location),
                @"InTouchProxy\Velnonor.Licensing.InTouchProxy.exe"));
            // Produces the argument string "--command sc".
            var arguments = string.Join(" ", new[]
                {
                    $"--command", $"sc"
                });
            var processInfo = new ProcessStartInfo()
            {
                FileName = proxyFile.FullName,
                Arguments = arguments,
                Verb = "runas",
                CreateNoWindow = true,
                UseShellExecute = false
            };

            var process = new Process
            {
                StartInfo = processInfo,
                EnableRaisingEvents = true
            };
            process.Start();

            // Waits up to _timeout, 5000 ms; ExitCode is read only when the proxy exited in time,
            // and any nonzero code counts as failure.
            var exited = process.WaitForExit((int)_timeout.TotalMilliseconds) &&
                         process.ExitCode == 0;
            return exited;
        }
    }
}
