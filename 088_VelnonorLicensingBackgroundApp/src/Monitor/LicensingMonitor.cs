/*
 * Watches the licensing service from the background app and mirrors its licenses into a real-time
 * cache. A five-second timer drives each cycle: initialize the client once, send a heartbeat, then
 * ask for the server's running state. If that call fails, it tries to start the service, at most
 * five times until a call succeeds again. Each result becomes a ServiceStatus passed to
 * InvokeOnDriverStateChanged, which resets the cache when liveness or license initialization
 * flips, loads the license list into an uninitiated cache, and raises OnServiceStateChanged.
 * Mediator requests and container events feed additions, removals, status changes and update
 * results into the cache and the notification repository.
 */
using Velnonor.Licensing.Communications;
using Velnonor.Licensing.Core.Infrastructure;
using Velnonor.Licensing.Core.Mediator;
using Velnonor.Licensing.Core.Mediator.Requests;
using Velnonor.Licensing.Core.Monitor;
using Velnonor.Licensing.Core.Notifications;
using Velnonor.Licensing.Core.RealtimeCache;
using Velnonor.Licensing.InTouchUtilities;
using Velnonor.Licensing.Logging;
using Velnonor.Licensing.Persistence.Repositories;
using Velnonor.Licensing.Service.Library.AppToServer;
using Velnonor.Licensing.UI.Helpers;
using Velnonor.Licensing.UI.Models;
using Microsoft.Toolkit.Uwp.Notifications;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Velnonor.Licensing.BackgroundApp.Monitor
{
    internal class LicensingMonitor : ILicensingMonitor, IDisposable
    {
        /// <summary>
        /// Caps consecutive start attempts; the counter returns to zero after any running-state
        /// call that does not throw.
        /// </summary>
        internal const int MaxNumberOfTimesToTryToStartService = 5;
        /// <summary>
        /// Last accepted status; InvokeOnDriverStateChanged compares new statuses against it with
        /// Equals to skip repeats.
        /// </summary>
        private ServiceStatus _status;
        private int _numberOfTimesTriedToStartService;

        private readonly IRealTimeCachePublisher _realTimeCachePublisher;
        private readonly IRealTimeCache _realTimeCache;
        private readonly IRepositoryFactory _repositoryFactory;
        private readonly LicensingAppToServerAPI.LicensingAppToServerAPIClient _appServerToClient;
        private readonly Timer _monitorTimer;
        /// <summary>
        /// Stays false until Initialize reports success, so every tick retries initialization until
        /// then.
        /// </summary>
        private bool _isApiInitialized;

        public ServiceStatus ServiceStatus => _status;
        public EventHandler<LicensingChangeArgs> OnContainerAdded { get; set; }
        public EventHandler<LicensingChangeArgs> OnContainerRemoved { get; set; }
        public EventHandler<LicensingUpdateChangeArgs> OnContainerChanged { get; set; }
        public EventHandler<ServiceStatus> OnServiceStateChanged { get; set; }

        /// <summary>
        /// True while fewer than five starts have been tried; after five failed polls the counter
        /// is 5 and this becomes false.
        /// </summary>
        private bool HasNotExceededServiceStartTries => _numberOfTimesTriedToStartService < MaxNumberOfTimesToTryToStartService;

        public LicensingMonitor(IRepositoryFactory repositoryFactory, IRealTimeCachePublisher realTimeCachePublisher, IRealTimeCache realTimeCache, IMediator mediator)
        {
            // The interval is 5000 milliseconds.
            _monitorTimer = new Timer(TimeSpan.FromSeconds(5).TotalMilliseconds);
            _monitorTimer.Elapsed += MonitorTimerElapsed;
            // Begins with an empty driver status and zero tries; the first poll result is compared
            // against this.
            _status = new ServiceStatus(DriverStatus.EmptyDriverStatus, 0, HasNotExceededServiceStartTries);
            _appServerToClient = ClientFactory.CreateUiClient();

            _repositoryFactory = repositoryFactory;
            _realTimeCachePublisher = realTimeCachePublisher;
            _realTimeCache = realTimeCache;

            // Handlers are registered before the timer starts, so mediator traffic can reach the
            // cache from the first tick onward.
            mediator.RegisterHandler<LicenseStatusRequest>(OnLicenseUpdateStatusRequest);
            mediator.RegisterHandler<UpdateLicensesListModelRequest>(OnUpdateLicensesModelRequest);
            mediator.RegisterHandler<UpdateRequest>(OnUpdateRequest);
            mediator.RegisterHandler<LicenseUpdateFinishedRequest>(OnLicenseUpdateFinishedRequest);

            // Polling starts last, after every field the Elapsed handler reads has been assigned.
            _monitorTimer.Start();
        }

        /// <summary>
        /// Lets the first transition to alive update _status without raising OnServiceStateChanged.
        /// </summary>
        private Boolean _firstConnection = true;

        private void InitializeApi()
        {
            // Once initialized, later ticks skip the remote call entirely.
            if (_isApiInitialized)
            {
                return;
            }

            try
            {
                var response = _appServerToClient.Initialize(new InitializeRequest());
                if (response.Status)
                {
                    _isApiInitialized = true;
                    Log.For(this).Debug("Licensing Manager to Server initialization was successful");
                }
                else
                {
                    Log.For(this).Debug("Licensing Manager to Server initialization failed.");
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the next tick tries again.
                Log.For(this).Error(ex, string.Empty);
            }
        }

        private void MonitorTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping the timer for the cycle keeps ticks from overlapping. CheckServerAsync is
            // async void and returns at its first await, so a service start can still be running
            // after the timer restarts.
            _monitorTimer.Stop();

            InitializeApi();
            SubmitHeartBeatToServer();
            CheckServerAsync();

            _monitorTimer.Start();
        }

        /// <summary>
        /// Builds a DriverStatus from the running-state reply and always hands it to
        /// InvokeOnDriverStateChanged, whether the call succeeded or threw.
        /// </summary>
        private async void CheckServerAsync()
        {
            var isAlive = false;
            var statusCode = 0;
            var localizedDescription = string.Empty;
            var areLicensesInitialized = false;

            try
            {
                var serverRunningState = _appServerToClient.ServerRunningState(new ServerRunningStateRequest());
                isAlive = serverRunningState.Success;
                areLicensesInitialized = serverRunningState.AreLicensesInitialized;
                // Any reply, even one with Success false, counts as reaching the server and clears
                // the start-attempt count.
                Interlocked.Exchange(ref _numberOfTimesTriedToStartService, 0);
            }
            catch
            {
                // Any exception from the call is treated as the service being unreachable, with a
                // fixed code and description.
                isAlive = false;
                statusCode = 1001;
                localizedDescription = "VELNONOR Licensing Service is currently unavailable.";

                await TryToStartLicenseServerServiceAsync();
            }
            finally
            {
                // On the failure path this runs after the start attempt finishes, so the status
                // carries the incremented try count.
                InvokeOnDriverStateChanged(new DriverStatus(isAlive, statusCode, localizedDescription, areLicensesInitialized));
            }
        }

        private async Task TryToStartLicenseServerServiceAsync()
        {
            // Once the cap is reached, no start is attempted and the counter is left unchanged.
            if (!HasNotExceededServiceStartTries)
            {
                return;
            }

            _numberOfTimesTriedToStartService++;
            // Starting the Windows service runs on the thread pool, keeping the timer thread free
            // while it waits.
            await Task.Run(WindowsServices.StartLicensingService);
        }

        private void SubmitHeartBeatToServer()
        {
            try
            {
                var response = _appServerToClient.HeartBeat(new HeartBeatRequest());

                // A true status logs at Verbose and a false one at Debug, so failed heartbeats
                // stand out at a lower log level.
                Log.For(this).Write(response.Status ? LogEventLevel.Verbose : LogEventLevel.Debug,
                    "Server HeartBeat response was [{status}]",
                    response.Status);
            }
            catch (Exception ex)
            {
                Log.For(this).Error(ex, string.Empty);
            }
        }

        public async Task UpdateAsync(IEnumerable<LicenseModel> models)
        {
            // A null or empty list returns without calling the server.
            if (models == null || !models.Any())
            {
                return;
            }

            try
            {
                await UpdateLicenseList(models);
            }
            catch (Exception ex)
            {
                // Errors from the update call are logged and not rethrown.
                Log.For(this).Error(ex, string.Empty);
            }
        }

        private async Task<UpdateLicencesReply> UpdateLicenseList(IEnumerable<LicenseModel> listToUpdate)
        {
            var request = new UpdateLicencesRequest();
            // Each model is converted with ToApiObject into the request's container list.
            request.LicenseContainers.AddRange(listToUpdate.Select(l => l.ToApiObject()));

            return await _appServerToClient.UpdateLicencesAsync(request);
        }

        private async void OnUpdateRequest(UpdateRequest request)
        {
            Log.For(this).Debug("Update requested for license [{id}]", request.LicenseId);

            // Finds the license in the cache by Id; an Id not in the cache is ignored and nothing
            // is sent.
            var licenseModel = _realTimeCache.Licenses.Items.FirstOrDefault(l => l.Id == request.LicenseId);
            if (licenseModel != null)
            {
                await UpdateLicenseList(new List<LicenseModel> { licenseModel });
            }
        }

        private void OnUpdateLicensesModelRequest(UpdateLicensesListModelRequest request)
        {
            Log.For(this).Verbose("Licenses list update [{count}] [{remove}]", request.Licenses.Count, request.Remove);

            // The Remove flag picks the operation: removal by Id, or add-or-update with the full
            // models.
            if (request.Remove)
            {
                _realTimeCachePublisher.Remove(request.Licenses.Select(l => l.Id).ToList());
            }
            else
            {
                _realTimeCachePublisher.AddOrUpdate(request.Licenses.ToList());
            }
        }

        private void OnLicenseUpdateStatusRequest(LicenseStatusRequest request)
        {
            Log.For(this).Verbose("License [{id}] status update => [{status}]", request.LicenseId, request.Status);

            var licenseModel = _realTimeCache.Licenses.Items.FirstOrDefault(l => l.Id == request.LicenseId);
            // Publishes only when the status really changes, so repeated identical requests cause
            // no cache update.
            if (licenseModel != null && licenseModel.UpdateStatus != request.Status)
            {
                licenseModel.UpdateStatus = request.Status;
                _realTimeCachePublisher.AddOrUpdate(new List<LicenseModel> { licenseModel });
            }
        }

        private void OnLicenseUpdateFinishedRequest(LicenseUpdateFinishedRequest request)
        {
            Log.For(this).Verbose("License [{id}] update finished => [{result}]", request.LicenseId, request.UpdateResult);

            // A repository is created for every finished-update request.
            INotificationRepository notificationRepository = _repositoryFactory.CreateNotificationRepository();

            // Successful only logs; the other four listed results each create a matching
            // notification stamped with the local time, and any other value does nothing.
            switch (request.UpdateResult)
            {
                case LicenseUpdateResultStatus.Successful:
                    Log.For(this).Information("License {id} update successful.", request.LicenseId);
                    break;

                case LicenseUpdateResultStatus.NoUpdateAvailable:
                    notificationRepository.CreateLicense(NotificationType.LicenseUpToDate, request.LicenseId, DateTime.Now, null);
                    Log.For(this).Information("License {id} has no updates.", request.LicenseId);
                    break;

                case LicenseUpdateResultStatus.Error:
                    notificationRepository.CreateLicenseUpdateError(request.LicenseId, DateTime.Now, null);
                    Log.For(this).Information("License {id} update error.", request.LicenseId);
                    break;

                case LicenseUpdateResultStatus.NotSupported:
                    notificationRepository.CreateLicenseNotSupportedError(request.LicenseId, DateTime.Now, null);
                    Log.For(this).Information("License {id} update is not supported.", request.LicenseId);
                    break;

                case LicenseUpdateResultStatus.LicenseIsNotUpdatable:
                    notificationRepository.CreateLicenseRemoteNotUpdatableError(request.LicenseId, DateTime.Now, null);
                    Log.For(this).Information("License {id} is not updatable.", request.LicenseId);
                    break;
            }
        }

        public void InvokeOnContainerAdded(LicensingChangeArgs licensingChangeArgs)
        {
            Log.For(this).Debug("Licenses Added [{count}]", licensingChangeArgs.Containers.Count());
            // Subscribers are notified before the cache is updated.
            OnContainerAdded?.Invoke(this, licensingChangeArgs);

            _realTimeCachePublisher.AddOrUpdate(licensingChangeArgs.Containers.ToList());
        }

        public void InvokeOnContainerRemoved(LicensingChangeArgs licensingChangeArgs)
        {
            Log.For(this).Debug("Licenses Removed [{count}]", licensingChangeArgs.Containers.Count());
            OnContainerRemoved?.Invoke(this, licensingChangeArgs);

            _realTimeCachePublisher.Remove(licensingChangeArgs.Containers.Select(l => l.Id).ToList());
        }

        public void InvokeOnContainerChanged(LicensingUpdateChangeArgs licensingUpdateChangeArgs)
        {
            Log.For(this).Debug("Licenses Updated [{count}]", licensingUpdateChangeArgs.Containers.Count());
            OnContainerChanged?.Invoke(this, licensingUpdateChangeArgs);

            // For changed containers only the Current side of each change is published.
            _realTimeCachePublisher.AddOrUpdate(licensingUpdateChangeArgs.Containers.Select(c => c.Current).ToList());
        }

        public void InvokeOnDriverStateChanged(DriverStatus driverStatus)
        {
            // The try count and the cap flag are part of the status, so a change in either counts
            // as a new status.
            var newServiceStatus = new ServiceStatus(driverStatus, _numberOfTimesTriedToStartService, HasNotExceededServiceStartTries);
            // An equal status returns early: no cache reset, no initialization and no event.
            if (_status.Equals(newServiceStatus))
            {
                Log.For(this).Verbose("Driver status is unchanged");
                return;
            }

            Log.For(this).Debug("Driver state changed" 
                                + "\r\nIsAlive [{alive}] => [{nextAlive}]"
                                + "\r\nStatusCode [{statusCode}] => [{nextStatusCode}]"
                                + "\r\nLocalizedDescription [{desc}] => [{nextDesc}]"
                                + "\r\nAreLicensesInitialized [{init}] => [{nextInit}]",
                _status.DriverStatus.Alive, newServiceStatus.DriverStatus.Alive,
                _status.DriverStatus.StatusCode, newServiceStatus.DriverStatus.StatusCode,
                _status.DriverStatus.LocalizedDescription, newServiceStatus.DriverStatus.LocalizedDescription,
                _status.DriverStatus.AreLicensesInitialized, newServiceStatus.DriverStatus.AreLicensesInitialized);

            // If connection has been lost to the service or if the licensing container was not available we should remove all current licenses from cache
            if (_status.DriverStatus.Alive != newServiceStatus.DriverStatus.Alive
                || _status.DriverStatus.AreLicensesInitialized != newServiceStatus.DriverStatus.AreLicensesInitialized)
            {
                _realTimeCachePublisher.Reset();
            }

            // Loading starts only when the cache is uninitiated and the server is alive with its
            // licenses initialized; it runs in the background without being awaited.
            if (_realTimeCache.CurrentCacheState == CacheState.Uninitiated
                && newServiceStatus.DriverStatus.Alive
                && newServiceStatus.DriverStatus.AreLicensesInitialized)
            {
                Task.Run(InitializeLicenses);
            }

            // _status is replaced only after the comparisons above, which need the previous
            // values.
            _status = newServiceStatus;

            // The first time the service is seen alive, the event is suppressed; status changes
            // seen before that are still raised.
            if (_firstConnection && _status.DriverStatus.Alive)
            {
                _firstConnection = false;
                return;
            }

            OnServiceStateChanged?.Invoke(this, _status);
        }

        private async Task InitializeLicenses()
        {
            Log.For(this).Information("Licenses initialization started");

            try
            {
                var getLicensesReply = await _appServerToClient.GetLicensesListAsync(new GetLicensesListRequest());
                // A null reply leaves the cache untouched and still logs completion.
                if (getLicensesReply is null)
                {
                    Log.For(this).Debug("No valid response from service");
                    return;
                }

                Log.For(this).Debug("Response [{initialized}] with [{count}] licenses from service", 
                    getLicensesReply.AreLicensesInitialized, getLicensesReply.Licenses?.Count ?? 0);
                // Each license received is converted with ToDto before it is given to the cache.
                var licenses = getLicensesReply.Licenses.Select(x => x.ToDto()).ToList();

                Log.For(this).Debug("Cache initialization");
                _realTimeCachePublisher.Initialize(licenses);
                Log.For(this).Debug("Cache initialized");
            }
            catch (global::Grpc.Core.RpcException exception)
            {
                Log.For(this).Error("Error communicating with service while initializing the licenses");
                Log.For(this).Here(exception).Debug(exception, string.Empty);
            }
            catch (Exception exception)
            {
                Log.For(this).Here(exception).Error(exception, "Error initializing the licenses");
            }
            
            // Logged on every path that does not return early, including after a caught exception.
            Log.For(this).Information("Licenses initialization completed");
        }

        public void Dispose()
        {
            // Sends a shutdown request to the server through the same client.
            _appServerToClient.Shutdown(new ShutdownRequest());
            Log.For(this).Debug("Shutdown");
        }
    }
}
