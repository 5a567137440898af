/*
 * Installs the driver from an installer embedded in this assembly and controls the service named
 * by HaspServiceName. Install extracts the installer into a fresh temp subdirectory and reads both
 * the installed version from the registry and the installer's file version. It runs the installer,
 * up to three times, only when the registry value is missing, unreadable or older. StopService and
 * RestartService each give the service a 10-second budget and turn every failure into a false
 * result.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;

namespace Velnonor.Licensing.HASPDriverDeploy.Utils
{
    internal class HaspDriverInstaller
    {
        private const string HaspInstallerResourceName = "VELNONOR.Licensing.HASPDriverDeploy.Package.haspdinst.exe";
        private const string HaspInstallerFileName = "haspdinst.exe";
        /// <summary>
        /// Registry path and value name read under HKEY_LOCAL_MACHINE to find the installed driver
        /// version.
        /// </summary>
        private const string RegistryHaspInstallerSubKey = @"SOFTWARE\Aladdin Knowledge Systems\HASP\Driver\Installer";
        private const string RegistryValueKey = "DrvPkgVersion";
        private const string InstallArguments = "-i -fi -kp -fss -nomsg";
        private const string HaspServiceName = "hasplms";

        /// <summary>
        /// Returns true when no install was needed or an attempt succeeded. The finally block
        /// removes the extracted installer and its directory on every path. An early return after a
        /// failed extraction skips the closing log line.
        /// </summary>
        public static bool Install()
        {
            var result = false;
            string installerDirectory = null;
            string installerFilePath = null;

            FileLogger.WriteInfo($"HASP Driver install started.");
            try
            {
                installerDirectory = Directory.CreateTempSubdirectory("HASPDriverDeploy_").FullName;
                installerFilePath = Path.Combine(installerDirectory, HaspInstallerFileName);

                if (!ExtractResource(installerFilePath))
                {
                    return false;
                }

                var thisInstallerVersionString = FileVersionInfo.GetVersionInfo(installerFilePath).FileVersion;

                // Short-circuit: when the local version is current, InstallHaspDriver is not
                // called and the result is true.
                result = !IsHaspDriverInstallRequired(thisInstallerVersionString) || InstallHaspDriver(installerFilePath, thisInstallerVersionString);
            }
            catch (Exception ex)
            {
                FileLogger.WriteError($"Error details, {ex.GetType().Name}: {ex.Message}.");
            }
            finally
            {
                if (installerFilePath != null)
                {
                    Extractor.DeleteFile(installerFilePath);
                }

                if (installerDirectory != null)
                {
                    try
                    {
                        Directory.Delete(installerDirectory, true);
                    }
                    catch (Exception ex)
                    {
                        FileLogger.WriteError($"Unable to remove folder {installerDirectory}. {ex.GetType().Name} {ex.Message}");
                    }
                }
            }

            FileLogger.WriteInfo($"HASP Driver install ended with result [{result}].");
            return result;
        }

        /// <summary>
        /// Stops the service if it is not already stopped, then starts it, sharing one 10-second
        /// budget between both waits. Example: if stopping takes 3000 ms, the start wait gets 7000
        /// ms. A wait that runs out throws and is reported as false. The status query also throws,
        /// giving false, when no service by that name exists.
        /// </summary>
        public static bool RestartService()
        {
            var hasp = new ServiceController(HaspServiceName);
            var timeout = TimeSpan.FromMilliseconds(10000);

            try
            {
                var startTick = Environment.TickCount;
                if (hasp.Status != ServiceControllerStatus.Stopped)
                {
                    hasp.Stop();
                    hasp.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                }

                var stopTick = Environment.TickCount;
                timeout = TimeSpan.FromMilliseconds(10000 - (stopTick - startTick));
                hasp.Start();
                hasp.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception ex)
            {
                FileLogger.WriteError($"{HaspServiceName} service could not be restarted. Error details, {ex.GetType().Name}: {ex.Message}.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same stop step as RestartService with its own 10-second wait; an already
        /// stopped service returns true at once.
        /// </summary>
        public static bool StopService()
        {
            var hasp = new ServiceController(HaspServiceName);
            var timeout = TimeSpan.FromMilliseconds(10000);

            try
            {
                var startTick = Environment.TickCount;
                if (hasp.Status != ServiceControllerStatus.Stopped)
                {
                    hasp.Stop();
                    hasp.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                }
            }
            catch (Exception ex)
            {
                FileLogger.WriteError($"{HaspServiceName} service could not be stopped. Error details, {ex.GetType().Name}: {ex.Message}.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The parameter is the destination file path, not a resource name; the embedded installer
        /// resource is fixed.
        /// </summary>
        private static bool ExtractResource(string resourceName)
        {
            Extractor.DeleteFile(resourceName);
            return Extractor.ExtractResource(HaspInstallerResourceName, resourceName) == 0;
        }

        /// <summary>
        /// Install is required when no version is recorded, when either string cannot be parsed by
        /// Version (including a null file version), or when the installer version is strictly
        /// greater. Versions are compared per numeric component: an installer at 7.100 against a
        /// local 7.90 compares 100 with 90, so it counts as newer.
        /// </summary>
        private static bool IsHaspDriverInstallRequired(string thisInstallerVersionString)
        {
            var is_install_required = true;
            var local_hasp_version_string = GetHaspInstalledVersion();

            if (string.IsNullOrEmpty(local_hasp_version_string))
            {
                FileLogger.WriteInfo("No HASP driver installed version detected.");
                return is_install_required;
            }

            try
            {
                var local_version = new Version(local_hasp_version_string);
                var installer_version = new Version(thisInstallerVersionString);
                FileLogger.WriteInfo($"Versions for ({HaspInstallerResourceName})");
                FileLogger.WriteInfo($"Local HASP driver version: {local_version}");
                FileLogger.WriteInfo($"Installer HASP driver version: {installer_version}");

                if (installer_version.CompareTo(local_version) > 0)
                {
                    FileLogger.WriteInfo($"Local HASP driver version is older than installer version.");
                }
                else
                {
                    FileLogger.WriteInfo($"Local HASP driver file version is equal or newer than installer version.");
                    is_install_required = false;
                }
            }
            catch (Exception ex)
            {
                FileLogger.WriteError($"Unable to compare with version {local_hasp_version_string}. Faulty installation detected, reinstalling.");
                FileLogger.WriteError($"Error details, {ex.GetType().Name}: {ex.Message}.");
            }

            return is_install_required;
        }

        /// <summary>
        /// Returns the registry value as a string, or empty when the key or value is missing or
        /// cannot be read; empty makes IsHaspDriverInstallRequired choose to install. The subkey is
        /// opened with write access requested, and if that is refused the exception is logged and
        /// the result stays empty.
        /// </summary>
        private static string GetHaspInstalledVersion()
        {
            var result_string = string.Empty;
            RegistryKey installedWascoreKey = null;

            try
            {
                installedWascoreKey = Registry.LocalMachine.OpenSubKey(RegistryHaspInstallerSubKey, true);
            }
            catch (Exception ex)
            {
                FileLogger.WriteError($"Unable to get registry key for installed version of the HASP driver: {ex.GetType().Name}: {ex.Message}");
            }

            try
            {
                var result = installedWascoreKey?.GetValue(RegistryValueKey);
                if (result != null)
                {
                    result_string = result.ToString();
                }
            }
            catch (Exception ex)
            {
                FileLogger.WriteError($"Unable to get registry key value for installed version of the HASP driver: {ex.GetType().Name}: {ex.Message}. Resuming installation.");
            }

            return result_string;
        }

        /// <summary>
        /// Runs the installer up to three times with no pause between attempts, stopping at the
        /// first exit code 0. The post-increment numbers the attempts 1, 2 and 3 in the log.
        /// </summary>
        private static bool InstallHaspDriver(string resourceName, string thisInstallerVersionString)
        {
            var result = false;
            var count = 0;

            while (result == false && count++ < 3)
            {
                FileLogger.WriteInfo($"HaspDriver install attempt {count}.");
                var install_result = RunInstallWithArguments(resourceName, InstallArguments);

                if (install_result != 0)
                {
                    FileLogger.WriteError($"Unable to install HASP driver. Code: {install_result}.");
                }
                else
                {
                    FileLogger.WriteInfo($"HASP driver {thisInstallerVersionString} installed.");
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Starts the installer through the shell with the runas verb, which requests elevation;
        /// with shell execute, the working directory is where the bare file name is found. It
        /// blocks with no timeout until the installer exits and returns its exit code. It returns
        /// -1 if starting or waiting throws, for instance when elevation is declined.
        /// </summary>
        private static int RunInstallWithArguments(string filepath, string args)
        {
            try
            {
                var info = new ProcessStartInfo(Path.GetFileName(filepath), args)
                {
                    WorkingDirectory = Path.GetDirectoryName(filepath),
                    UseShellExecute = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas"
                };

                var p = Process.Start(info);
                p.WaitForExit();

                return p.ExitCode;
            }
            catch (Exception ex)
            {
                FileLogger.WriteError($"HASP driver installation failed: {ex.GetType().Name}: {ex.Message}.");
                return -1;
            }
        }
    }
}
