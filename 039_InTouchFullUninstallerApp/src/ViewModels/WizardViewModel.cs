/*
 * Hosts the uninstall wizard: it builds the page sequence from the session and exposes navigation
 * as commands. All navigation goes through SelectPage, which detaches and deactivates the outgoing
 * page, then subscribes to and activates the incoming one. Pages can also drive navigation by
 * raising GoNext or Close, which run the matching command on the UI thread.
 */
using InTouch.Client.Clients.Catalog;
using InTouch.FullUninstallerApp.Components;
using InTouch.FullUninstallerApp.Services;
using InTouch.IPC.Publisher.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ILogger = Velnonor.Logging.ILogger;

namespace InTouch.FullUninstallerApp.ViewModels
{
    public class WizardViewModel : PropertyChangedBase, IWizard
    {
        private IWizardPage _currentPage;

        public List<IWizardPage> Pages { get; }

        public IWizardPage CurrentPage
        {
            get => _currentPage;
            set
            {
                _currentPage = value;
                // A null name tells WPF that every property changed, refreshing all wizard
                // bindings, including those that reach into the new page.
                NotifyOfPropertyChange(null);
                NotifyOfPropertyChange(nameof(CurrentPageIndex));
            }
        }

        /// <summary>
        /// Gives -1 with no pages or no current page, otherwise the position in Pages, e.g. 1 while
        /// the uninstall page of the three-page flow is shown.
        /// </summary>
        public int CurrentPageIndex => Pages.Any() && CurrentPage != null ? Pages.IndexOf(CurrentPage) : -1;

        public RelayCommand<object> GoNext { get; }
        public RelayCommand<object> GoPrevious { get; }
        public RelayCommand<object> Exit { get; }
        public RelayCommand<object> Restart { get; }

        public WizardViewModel(ITranslationService translator, IUninstallSession uninstallSession, ICatalogClient inTouchCatalogClient, ILogger logger, IMessagePublisher messagePublisher)
        {
            GoNext = new RelayCommand<object>(GoNextCommandHandler, CanGoNext);
            GoPrevious = new RelayCommand<object>(GoPreviousCommandHandler, CanGoPrevious);
            Exit = new RelayCommand<object>(ExitCommandHandler);
            Restart = new RelayCommand<object>(RestartCommandHandler, CanRestart);

            // Quiet mode runs only the uninstall page, so there is no confirmation or result step,
            // and the GoNext command is never executable.
            Pages = uninstallSession.QuietMode ? new List<IWizardPage>
            {
                new UninstallViewModel(translator, uninstallSession, messagePublisher, logger),
            }
            :
            new List<IWizardPage>
            {
                new UninstallConfirmationViewModel(translator, inTouchCatalogClient),
                new UninstallViewModel(translator, uninstallSession, messagePublisher, logger),
                new UninstallResultViewModel(translator, uninstallSession),
            };

            SelectPage(0);
        }

        private void ExitCommandHandler(object obj)
        {
            // The page gets its close callback before shutdown; an exception from Shutdown is
            // written to the console and rethrown.
            CurrentPage?.OnClose();
            try
            {
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        private bool CanRestart(object obj)
        {
            return CurrentPage != null && CurrentPageIndex > 0 && CurrentPage.CanRestart;
        }

        private void RestartCommandHandler(object obj)
        {
            // Restart always returns to the first page and does nothing when already there or when
            // no page is current.
            if (CurrentPageIndex == -1 || CurrentPageIndex == 0)
            {
                return;
            }

            // Goes through SelectPage so the old page is detached and the first page is activated.
            SelectPage(0);
        }

        private bool CanGoPrevious(object obj)
        {
            return CurrentPage != null && CurrentPageIndex > 0 && CurrentPage.CanGoPrevious;
        }

        private void GoPreviousCommandHandler(object obj)
        {
            if (CurrentPageIndex == -1 || CurrentPageIndex == 0)
            {
                return;
            }

            SelectPage(CurrentPageIndex - 1);
        }

        private bool CanGoNext(object obj)
        {
            // A next page must exist (index 2 of 3 pages fails against Pages.Count - 1) and the
            // current page must allow it.
            return CurrentPage != null && CurrentPageIndex != -1 && CurrentPageIndex < Pages.Count - 1 && CurrentPage.CanGoNext;
        }

        private void GoNextCommandHandler(object obj)
        {
            // ignore this command when user cannot go next
            if (CurrentPageIndex == -1 || CurrentPageIndex >= Pages.Count - 1)
            {
                return;
            }

            SelectPage(CurrentPageIndex + 1);
        }

        private void SelectPage(int pageIndex)
        {
            // Unsubscribe current page from all events
            if (CurrentPage != null)
            {
                // Detaching first keeps a page that is no longer current from driving navigation
                // through late events.
                CurrentPage.GoNext -= HandleGoNextEvent;
                CurrentPage.Close -= HandleCloseEvent;
                CurrentPage.OnDeactivate();
            }

            // set new page to view
            CurrentPage = Pages[pageIndex];

            // Subscribe new page to all events
            if (CurrentPage != null)
            {
                CurrentPage.GoNext += HandleGoNextEvent;
                CurrentPage.Close += HandleCloseEvent;
                CurrentPage.OnActivate();
            }
        }

        private void HandleCloseEvent(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the command synchronously on the UI thread, whatever thread
            // the page raised Close from.
            Application.Current.Dispatcher.Invoke(delegate { Exit.Execute(null); });
        }

        private void HandleGoNextEvent(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                GoNext.Execute(null);
                // Makes WPF re-query every command's CanExecute so button states match the newly
                // selected page.
                RefreshUiBindings();
            });
        }

        private static void RefreshUiBindings()
        {
#pragma warning disable CA1416
            Application.Current.Dispatcher?.Invoke(CommandManager.InvalidateRequerySuggested);
#pragma warning restore CA1416
        }
    }
}
