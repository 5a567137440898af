/*
 * Holds the main window's state and wires it to the mediator. Navigation and notification requests
 * may arrive on any thread, so they pass through the dispatcher onto the UI thread before they
 * touch Page or Notifications. The toggle commands send panel requests back through the same
 * mediator. ReloadNotifications rebuilds the list from the repository and, unlike the handlers,
 * runs on the calling thread.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velnonor.Licensing.Core.Mediator;
using Velnonor.Licensing.Core.Mediator.Requests;
using Velnonor.Licensing.Core.Notifications;
using Velnonor.Licensing.Persistence.Repositories;
using Velnonor.Licensing.UI.Helpers;
using Velnonor.Licensing.UI.Models;

namespace Velnonor.Licensing.UI.ViewModels
{
    /// <summary>
    /// Main window: the current page, the licences and the stored notifications.
    /// </summary>
    public class MainWindowViewModel : BaseViewModel
    {
        private readonly IRepositoryFactory _repositoryFactory;
        private readonly IMainThreadDispatcher _dispatcher;
        private AppPage _page;

        public MainWindowViewModel(IRepositoryFactory repositoryFactory, IMediator mediator, IMainThreadDispatcher dispatcher, LicensesViewModel licenses)
        {
            _repositoryFactory = repositoryFactory;
            _dispatcher = dispatcher;
            Licenses = licenses;

            mediator.RegisterHandler<NavigationRequest>(r => _dispatcher.RunAsync(() => Page = r.Page));
            // Inserting at index 0 keeps the newest-first order that ReloadNotifications sets up,
            // as long as arriving notifications are newer than the stored ones.
            mediator.RegisterHandler<AddNotificationRequest>(r => _dispatcher.RunAsync(() => Notifications.Insert(0, r.Notification)));
            mediator.RegisterHandler<RemoveUiNotificationsRequest>(r => _dispatcher.RunAsync(() =>
            {
                // ToList takes a snapshot of the matches first, because removing items while
                // enumerating the collection itself would throw.
                foreach (var notification in Notifications.Where(n => r.Ids.Contains(n.Id)).ToList())
                {
                    Notifications.Remove(notification);
                }
            }));

            ToggleNotificationsCommand = new RelayCommand(() => mediator.Send(new PanelRequest { Panel = MainWindowPanels.Notifications, Operation = PanelOperation.Toggle }));
            ToggleSettingsCommand = new RelayCommand(() => mediator.Send(new PanelRequest { Panel = MainWindowPanels.Settings, Operation = PanelOperation.Toggle }));
        }

        public AppPage Page
        {
            get => _page;
            set => Set(ref _page, value);
        }

        public LicensesViewModel Licenses { get; }

        /// <summary>Newest first.</summary>
        public ObservableCollection<Notification> Notifications { get; } = [];

        public ICommand ToggleNotificationsCommand { get; }

        public ICommand ToggleSettingsCommand { get; }

        /// <summary>
        /// Edits Notifications directly rather than through the dispatcher, so call it from the UI
        /// thread.
        /// </summary>
        public void ReloadNotifications()
        {
            Notifications.Clear();
            // Sorted by Date, newest first; for example, entries from days 1, 3 and 2 load as 3,
            // 2, 1.
            foreach (var notification in _repositoryFactory.CreateNotificationRepository().GetAll().OrderByDescending(n => n.Date))
            {
                Notifications.Add(notification);
            }
        }
    }
}
