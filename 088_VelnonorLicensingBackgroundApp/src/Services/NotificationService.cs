/*
 * Turns licensing monitor events, repository events and a daily timer into stored notifications,
 * license model updates and mediator requests. Start subscribes the handlers and prunes old
 * notifications and checks for expiring products at once, then repeats both every 24 hours. Stop
 * removes the subscriptions and stops the timer, and Dispose calls Stop before releasing the timer
 * and the cache subscriptions. Each container handler first sends an
 * UpdateLicensesListModelRequest so the license model is current, then writes one notification per
 * container through a new notification repository. New notifications reach the UI through the
 * static NotificationCreated event, forwarded as an AddNotificationRequest.
 */
using Velnonor.Licensing.BackgroundApp.Comparers;
using Velnonor.Licensing.BackgroundApp.Notifications;
using Velnonor.Licensing.Core.Mediator;
using Velnonor.Licensing.Core.Mediator.Requests;
using Velnonor.Licensing.Core.Monitor;
using Velnonor.Licensing.Core.Notifications;
using Velnonor.Licensing.Core.RealtimeCache;
using Velnonor.Licensing.Logging;
using Velnonor.Licensing.Persistence.Repositories;
using Velnonor.Licensing.UI.Helpers;
using Velnonor.Licensing.UI.Models;
using VELNONOR.Rx.Extensions;

using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Timers;

namespace Velnonor.Licensing.BackgroundApp.Services;
internal class NotificationService : IDisposable
{
    private readonly IMediator _mediator;
    private readonly IRepositoryFactory _repositoryFactory;
    private readonly ILicensingMonitor _monitor;
    private readonly IRealTimeCache _licensesCache;
    /// <summary>
    /// Created by Start; Stop and Dispose use it.
    /// </summary>
    private System.Timers.Timer? _notificationTimer;
    /// <summary>
    /// Collects every cache-state subscription made by ExpiringLicensesNotifications; they are
    /// released only in Dispose.
    /// </summary>
    private readonly CompositeDisposable _disposables = [];

    public NotificationService(IMediator mediator, IRepositoryFactory repositoryFactory, ILicensingMonitor monitor, IRealTimeCache licensesCache)
    {
        _mediator = mediator;
        _repositoryFactory = repositoryFactory;
        _monitor = monitor;
        _licensesCache = licensesCache;
    }

    public void Start()
    {
        // NotificationCreated is static on the repository interface, so this handler hears
        // notifications from every repository instance until Stop removes it.
        INotificationRepository.NotificationCreated += OnNotificationCreated;
        _monitor.OnServiceStateChanged += OnServiceStateChanged;
        _monitor.OnContainerAdded += OnContainerAdded;
        _monitor.OnContainerRemoved += OnContainerRemoved;
        _monitor.OnContainerChanged += OnContainerChanged;

        // Schedule past notification pruning on Start, so the events aren't missed if a user does this manually.
        PruneNotifications(sender: null, e: null);

        // Schedule past notification pruning to occur every 24 hours;
        _notificationTimer = new Timer(TimeSpan.FromHours(24).TotalMilliseconds)
        {
            AutoReset = true,
        };

        // Both handlers run on each tick; the interval is 86,400,000 ms, AutoReset repeats it, and
        // Elapsed is raised on a thread-pool thread.
        _notificationTimer.Elapsed += PruneNotifications;
        _notificationTimer.Elapsed += ExpiringLicensesNotifications;
        _notificationTimer.Start();

        // Check for expiring licenses on start.
        ExpiringLicensesNotifications(null, null);
    }

    public void Stop()
    {
        _notificationTimer.Stop();

        // Removes the same delegates Start added; removing a handler that was never added does
        // nothing.
        INotificationRepository.NotificationCreated -= OnNotificationCreated;
        _monitor.OnServiceStateChanged -= OnServiceStateChanged;
        _monitor.OnContainerAdded -= OnContainerAdded;
        _monitor.OnContainerRemoved -= OnContainerRemoved;
        _monitor.OnContainerChanged -= OnContainerChanged;
    }

    private void OnNotificationCreated(object? sender, Notification e)
    {
        _mediator.Send(new AddNotificationRequest() { Notification = e });
    }

    private void PruneNotifications(object? sender, ElapsedEventArgs? e)
    {
        // The repository returns the ids it pruned, so the matching entries can be dropped from
        // the UI as well.
        var ids = _repositoryFactory.CreateNotificationRepository()
                                    .PruneNotifications();
        _mediator.Send(new RemoveUiNotificationsRequest { Ids = ids });
    }

    private void ExpiringLicensesNotifications(object? sender, ElapsedEventArgs? e)
    {
        // CacheState is observed rather than read once, so the check waits for Initialized and
        // runs again on each later Initialized value; each call adds one more subscription.
        _licensesCache.CacheState.Subscribe(state =>
        {
            if(state == CacheState.Initialized)
            {
                UpdateLicensesNotification(_licensesCache);
            }

        }).AddToDisposables(_disposables);
    }

    private void UpdateLicensesNotification(IRealTimeCache licensesCache)
    {
        var repo = _repositoryFactory.CreateNotificationRepository();

        // Convert the database entity to a viewmodel so we can access the featurename easily.
        foreach (var license in licensesCache.Licenses.Items.Select(lic => lic.ToViewModel()))
        {
            foreach (var product in license.Products)
            {
                // Products without an expiration date never produce a notification.
                if (product.ExpirationDate != null)
                {
                    var expirationDate = product.ExpirationDate.Value;
                    var now = DateTime.Now;

                    //compare the expiration date to the current date
                    if (expirationDate <= now)
                    {
                        // Expired when the date is at or before the current local time.
                        NotificationDetailsExpiration details = NotificationFactory.GetNotificationExpiredDetails(license, product.Id);
                        repo.CreateProductExpiration(NotificationType.ProductExpired, product.Name, expirationDate, product.Id, license.Id, details);
                    }
                    else if (expirationDate <= now.AddDays(30))
                    {
                        // Example: a product ending 10 days from now falls in the 30-day window
                        // and gets ProductIsAboutToExpire, while one ending in 31 days gets
                        // nothing yet; both branches build their details with the same
                        // expired-details helper.
                        NotificationDetailsExpiration details = NotificationFactory.GetNotificationExpiredDetails(license, product.Id);
                        repo.CreateProductExpiration(NotificationType.ProductIsAboutToExpire, product.Name, expirationDate, product.Id, license.Id, details);
                    }
                }
            }
        }
    }

    private void OnServiceStateChanged(object? sender, ServiceStatus serviceStatus)
    {
        var repo = _repositoryFactory.CreateNotificationRepository();
        // Records the new liveness with the current time and no extra detail.
        repo.CreateDriverStatus(serviceStatus.DriverStatus.Alive, DateTime.Now, null);

        // Only true counts as alive; any other value is logged as Dead and routes to the
        // FeatureUnlocker page.
        string stateString = serviceStatus.DriverStatus.Alive == true ? "Alive" : "Dead";

        Log.For(this).Debug("Driver status changed to [{status}]", stateString);

        // If the driver monitor goes dead navigate to the appropriate page
        _mediator.Send(new NavigationRequest()
        {
            Page = serviceStatus.DriverStatus.Alive == true ? AppPage.Home : AppPage.FeatureUnlocker,
        });
    }

    private void OnContainerAdded(object? sender, LicensingChangeArgs e)
    {
        // Update the model before anything else
        _mediator.Send(new UpdateLicensesListModelRequest()
        {
            Licenses = e.Containers.ToList()
        });

        // One repository per event, reused for every container in it.
        var repo = _repositoryFactory.CreateNotificationRepository();
        foreach (var license in e.Containers)
        {
            INotificationDetails details = NotificationFactory.GetLicenseAddedNotificationDetails(license);
            // Each added container gets its own notification and a homepage highlight by its id.
            repo.CreateLicense(NotificationType.LicenseAdded, license.Id, DateTime.Now, details);

            // Update the highlight text on homepage.
            _mediator.Send(new HighlightRequest()
            {
                ElementToHighlight = license.Id,
                HighlightMethod = HighlightMethod.Licenseadded
            });
        }
    }

    private void OnContainerRemoved(object? sender, LicensingChangeArgs e)
    {
        // Update the model first
        _mediator.Send(new UpdateLicensesListModelRequest()
        {
            Licenses = e.Containers.ToList(),
            Remove = true,
        });

        // Removed containers get a notification but no highlight.
        var repo = _repositoryFactory.CreateNotificationRepository();
        foreach (var license in e.Containers)
        {
            INotificationDetails details = NotificationFactory.GetLicenseRemovedNotificationDetails(license);
            repo.CreateLicense(NotificationType.LicenseRemoved, license.Id, DateTime.Now, details);
        }
    }

    private void OnContainerChanged(object? sender, LicensingUpdateChangeArgs e)
    {
        // Update the model first
        _mediator.Send(new UpdateLicensesListModelRequest()
        {
            Licenses = e.Containers.Select(x => x.Current).ToList(),
        });

        var repo = _repositoryFactory.CreateNotificationRepository();
        foreach (var pairs in e.Containers)
        {
            // A pair counts as changed only when this comparer finds previous and current
            // different, so an update it treats as equal still refreshes the model above but adds
            // no notification or highlight.
            var comparer = new LicenseModelUpdateEqualityComparer();
            var changes = comparer.Equals(pairs.Previous, pairs.Current) == false;
            if (changes)
            {
                INotificationDetails details = NotificationFactory.GetLicenseChangedNotificationDetails(pairs);
                // The notification and highlight use the current container's id.
                repo.CreateLicense(NotificationType.LicenseChanged, pairs.Current.Id, DateTime.Now, details);

                // Update the highlight text on homepage.
                _mediator.Send(new HighlightRequest()
                {
                    ElementToHighlight = pairs.Current.Id,
                    HighlightMethod = HighlightMethod.Licenseadded
                });
            }
        }
    }

    public void Dispose()
    {
        // Stop runs first so no event handler or timer tick starts while the timer and
        // subscriptions are being released.
        Stop();
        this._notificationTimer.Dispose();
        _disposables?.Dispose();
    }
}
