/*
 * Manages the single connection to the device manager that the factory creates. Connect is
 * serialized by a one-slot semaphore. It calls Connect through the timeout helper and throws
 * unless the result is FRC_Ok. It then polls the device count before setting the connected flag.
 * Disconnect uses a shorter limit. Dispose uses a synchronous disconnect, and every path reads and
 * writes the same IsConnectedToDeviceManager flag.
 */
namespace GarroDex.Presentation.Services
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;

    using GarroDex.Interfaces;
    using GarroDex.Presentation.Helpers;
    using GarroDex.Presentation.Properties;

    using Serilog;

    [ExcludeFromCodeCoverage]
    public sealed class AtlServiceManager : IAtlServiceManager
    {
        /// <summary>
        /// Initial count of one lets only one connect run at a time. The flag check after the wait
        /// lets later callers return once an earlier caller has connected.
        /// </summary>
        private readonly SemaphoreSlim _connectionManagerSyncRoot = new SemaphoreSlim(1);
        private readonly ILogger _logger;

        private bool _disposed;

        public AtlServiceManager(GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            this.DeviceManager = garroDexInterfaceFactory.CreateIGarroDexManager();
            this._logger = Log.ForContext<AtlServiceManager>();
        }

        public IGarroDexManager DeviceManager { get; private set; }

        public bool IsConnectedToDeviceManager { get; private set; }

        public async Task ConnectToDeviceManagerAsync()
        {
            try
            {
                await this._connectionManagerSyncRoot.WaitAsync();
                if (this.IsConnectedToDeviceManager)
                {
                    return;
                }

                // Starts with no result, so if the helper never calls the result callback (for example
                // on timeout), the check below fails the connect.
                VelnonorReturnCode? connectToDeviceManagerResult = null;
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                    () => this.DeviceManager.Connect(),
                    taskResult => { connectToDeviceManagerResult = taskResult; },
                    60000);
                if (connectToDeviceManagerResult != VelnonorReturnCode.FRC_Ok)
                {
                    // Casting to int? means a null result (the callback never ran) prints an empty
                    // error code rather than a number.
                    this._logger.Error(
                        $"Failed to connect to ATL Server. Error Code: {(int?)connectToDeviceManagerResult}.");
                    throw new Exception(
                        string.Format(
                            Resources.ConnectToDevice_AtlServerUnavailable,
                            (int?)connectToDeviceManagerResult));
                }

                // Polls up to 20 times, one second apart, so the wait is about 20 seconds at most.
                // If no device appears, the loop simply ends and the connection is still marked as
                // made.
                for (var retryCount = 0; retryCount != 20; retryCount++)
                {
                    if (this.DeviceManager.GetGarroDexCount() != 0)
                    {
                        break;
                    }

                    await Task.Delay(1000);
                }

                this.IsConnectedToDeviceManager = true;
            }
            finally
            {
                this._connectionManagerSyncRoot.Release();
            }
        }

        /// <summary>
        /// Returns true when already disconnected. Otherwise the flag is cleared only when the
        /// helper's callback stores true. If the callback never runs, operationResult stays false,
        /// the flag stays set, and false is returned.
        /// </summary>
        public async Task<bool> DisconnectFromDeviceManagerAsync()
        {
            if (!this.IsConnectedToDeviceManager)
            {
                return true;
            }

            bool operationResult = false;
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => this.DeviceManager.Disconnect(), taskResult => { operationResult = taskResult; }, 15000);

            if (operationResult)
            {
                this.IsConnectedToDeviceManager = false;
            }

            return operationResult;
        }

        /// <summary>
        /// Blocking counterpart used by Dispose. When Disconnect returns false, the flag is left
        /// set.
        /// </summary>
        private void DisconnectFromDeviceManager()
        {
            if (!this.IsConnectedToDeviceManager)
            {
                return;
            }

            if (this.DeviceManager.Disconnect())
            {
                this.IsConnectedToDeviceManager = false;
            }
        }

        /// <summary>
        /// A repeated call returns early. DeviceManager is set to null even when the disconnect
        /// reports failure.
        /// </summary>
        public void Dispose()
        {
            if (this._disposed)
            {
                return;
            }

            this._disposed = true;
            if (this.DeviceManager != null)
            {
                this.DisconnectFromDeviceManager();
            }

            this.DeviceManager = null;
        }
    }
}
