/*
 * Drives an ordered list of wizard pages: it starts the first page, moves forward or back one page
 * on command and calls Start on each page it enters. Pages that navigate themselves raise an event
 * when their work ends; the wizard then advances on success, or records which reboot page applies
 * and jumps to the last page. Stepping back from the first page, and restart, are passed outward
 * through GoToPrevious, and cancel goes to the install session's cancellation source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using InTouch.IPC.Publisher.Messaging;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Win32Registry;
using InTouch.Bootstrap.WPF;

namespace InTouch.Bootstrap.Components.Wizard
{
    internal class PagedWizard : PropertyChangedBase, IWizard
    {
        public List<IWizardPage> Pages { get; }

        public RelayCommand<object> GoNext { get; private set; }

        public RelayCommand<object> GoPrevious { get; private set; }

        public RelayCommand<object> Cancel { get; private set; }

        public RelayCommand<object> Exit { get; private set; }

        public RelayCommand<object> Restart { get; private set; }

        private readonly IInstallSession _installSession;

        private IWizardPage _currentPage;

        public IWizardPage CurrentPage
        {
            get => _currentPage;
            private set
            {
                _currentPage = value;
                NotifyOfPropertyChange(nameof(CurrentPageIndex));
                NotifyOfPropertyChange();
            }
        }

        public int CurrentPageIndex => Pages.IndexOf(CurrentPage);

        public void CancelSession()
        {
            _installSession.CancellationSource.Cancel();
        }

        public event EventHandler GoToPrevious;

        /// <summary>
        /// Auto and manual navigation are wired before RunFromStart, so the first page is started
        /// only after its handlers exist; an empty page list makes First throw.
        /// </summary>
        public PagedWizard(IEnumerable<IWizardPage> pages, IInstallSession installSession)
        {
            _installSession = installSession;
            Pages = pages.ToList();

            AttachAutoNavigation(_installSession);
            AttachManualNavigation(_installSession);
            RunFromStart();
        }

        private void RunFromStart()
        {
            CurrentPage = Pages.First();
            CurrentPage.Start();
        }

        private void AttachManualNavigation(IInstallSession installSession)
        {
            GoNext = new RelayCommand<object>(
                _ =>
                {
                    // The page's own GoNext runs first, while it is still the current page.
                    CurrentPage.GoNext();

                    // Self-navigating pages are advanced by their GoNextEvent handler, not here.
                    if (CurrentPage is IWizardAutoNavigationPage) return;

                        NavigateToNext();
                },
                _ => CurrentPage.CanGoNext
            );

            GoPrevious = new RelayCommand<object>(
                _ =>
                {
                    CurrentPage.GoPrevious();
                    NavigateToPrevious();
                },
                _ => CurrentPage.CanGoPrevious
            );

            Cancel = new RelayCommand<object>(
                _ => installSession.CancellationSource.Cancel(),
                _ => CurrentPage.CanCancel
            );

            Exit = new RelayCommand<object>(
                _ => Application.Current.Shutdown(),
                _ => CurrentPage.CanExit
            );

            Restart = new RelayCommand<object>(
                _ =>
                {
                    CurrentPage.Restart();
                    // Restart does not change pages here; after the page's own Restart the owner
                    // is told through GoToPrevious.
                    GoToPrevious?.Invoke(this, EventArgs.Empty);
                },
                _ => CurrentPage.CanRestart
            );
        }

        /// <summary>
        /// int.MaxValue marks the last page; e.g. with 3 pages, index 0 gives 1 and index 2 gives
        /// the sentinel, for which NextPage returns the last page itself.
        /// </summary>
        private int NextPageIdx
        {
            get { return CurrentPageIndex != Pages.Count - 1 ? CurrentPageIndex + 1 : int.MaxValue; }
        }

        private IWizardPage NextPage => NextPageIdx != int.MaxValue ? Pages[NextPageIdx] : Pages.Last();

        private void NavigateToNext()
        {
            // On the last page NextPage is the current page, so this returns without restarting
            // it.
            if (ReferenceEquals(CurrentPage, NextPage)) return;

            if (CurrentPageIndex < Pages.Count - 1)
            {
                CurrentPage = NextPage;
                CurrentPage.Start();
            }
        }

        private void NavigateToLast()
        {
            CurrentPage = Pages.Last();
            CurrentPage.Start();
        }

        private int PreviousPageIdx => CurrentPageIndex != 0 ? CurrentPageIndex - 1 : int.MinValue;

        private IWizardPage PreviousPage => PreviousPageIdx != int.MinValue ? Pages[PreviousPageIdx] : Pages.First();

        /// <summary>
        /// Moves back one page and starts it; from the first page it stays put and raises
        /// GoToPrevious for the owner instead.
        /// </summary>
        private void NavigateToPrevious()
        {
            if (CurrentPageIndex > 0)
            {
                CurrentPage = PreviousPage;
                CurrentPage.Start();
                return;
            }

            GoToPrevious?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Subscribes once, at construction, to each page that implements
        /// IWizardAutoNavigationPage; only pages present in the list at that moment get a handler.
        /// </summary>
        private void AttachAutoNavigation(IInstallSession installSession)
        {
            Pages
                .Select(page => page as IWizardAutoNavigationPage)
                .Where(page => page != null)
                .ToList()
                .ForEach(wizardPage =>
                {
                    wizardPage.GoNextEvent += (_, __) =>
                    {
                        // Only Succeeded continues to the next page; any other finish status
                        // records the reboot page and jumps straight to the last page.
                        switch (installSession.FinishStatusAndExtraParameters.Item1)
                        {
                            case SetupFinishStatus.Succeeded:
                                NavigateToNext();
                                break;
                            default:
                                {
                                    SetPageRequiringRebootIfNecessary(installSession);
                                    NavigateToLast();
                                    break;
                                }
                        }

                        RefreshUiBindings();
                    };
                });

            // Asks WPF to re-evaluate every command's CanExecute on the UI thread, since a page
            // change alters which buttons are enabled.
            static void RefreshUiBindings()
            {
                Application.Current.Dispatcher?.Invoke(CommandManager.InvalidateRequerySuggested);
            }

            // Maps the two reboot-needed statuses to their page and anything else to None,
            // overwriting any earlier value.
            static void SetPageRequiringRebootIfNecessary(IInstallSession installSession)
            {
                var pageRequiringReboot = installSession.FinishStatusAndExtraParameters.Item1 switch
                {
                    SetupFinishStatus.WindowsUpdatesRequiresRebootToContinue => PageRequiringReboot.WindowsUpdates,
                    SetupFinishStatus.PrerequisitesRequiresRebootToContinue => PageRequiringReboot.Prerequisites,
                    _ => PageRequiringReboot.None
                };

                installSession.PageRequiringReboot = pageRequiringReboot;
            }
        }
    }
}
