/*
 * Controls Windows services by name through ServiceController. GetServiceControllerInstance turns
 * a missing service into null, which Stop counts as success and Restart and IsInstalledAndRunning
 * count as failure. Restart calls Stop, then opens a fresh controller and starts the service. Stop
 * and Restart close and dispose their controllers in finally blocks.
 */
using Velnonor.Logging;
using System;
using System.ServiceProcess;

namespace InTouch.Bootstrap.Services
{
    internal class ServiceManager : IServiceManager
    {
        public ILogger Logger { get; }

        public ServiceManager(ILogger logger)
        {
            Logger = logger;
        }

        public bool Restart(string name)
        {
            // Stop opens and disposes its own controller, so a new one is fetched below. A service
            // that doesn't exist passes Stop but fails here.
            if (!Stop(name))
            {
                return false;
            }

            var service = GetServiceControllerInstance(name);
            if (service is null)
            {
                Logger.Error("Failed to restart service " + name + ", service not found");
                return false;

            }

            try
            {
                // Start the service and wait until its running.
                service.Start();
                // If 60 seconds pass before the service is Running, WaitForStatus throws and the
                // catch turns that into false.
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unexpected error while trying to restart service " + name);
                return false;
            }
            finally
            {
                service.Close();
                service.Dispose();
            }

            return true;
        }

        /// <summary>
        ///     Tries to stop a Windows service by <see cref="name" />
        /// </summary>
        /// <returns>If the service doesn't exist or is not running, it always succeeds. When stopping the service fails, it returns false.</returns>
        public bool Stop(string name)
        {
            var service = GetServiceControllerInstance(name);

            if (service is null)
            {
                Logger.Debug("Service " + name + " not found");
                return true;
            }

            // Stop the service and wait until its stopped.

            Logger.Debug($"Service {name} is {service.Status}");

            // Only Running triggers a stop. Stopped, Paused or a pending state returns true with
            // no action.
            if (service.Status != ServiceControllerStatus.Running)
            {
                return true;
            }

            try
            {
                service.Stop();
                // A stop that takes longer than 30 seconds throws here, and the method returns
                // false.
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                Logger.Debug($"Service {name} final status {service.Status}");
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unexpected error while trying to stop service " + name);
                return false;
            }
            finally
            {
                service.Close();
                service.Dispose();
            }

            return true;

        }

        public bool IsInstalledAndRunning(string name)
        {
            var service = GetServiceControllerInstance(name);

            if (service is null)
            {
                return false;
            }

            // Example: a service in StartPending or Paused reports false.
            return service.Status == ServiceControllerStatus.Running;
        }

        // If the service does not exist it throws an, exception so we return null
        private static ServiceController GetServiceControllerInstance(string serviceName)
        {
            try
            {
                var service = new ServiceController(serviceName);
                // An empty display name is also treated as a missing service.
                return string.IsNullOrEmpty(service.DisplayName) ? null : service;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
