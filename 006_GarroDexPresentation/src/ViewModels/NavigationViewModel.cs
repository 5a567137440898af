using System.Collections.Generic;
using Caliburn.Micro;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Services;

namespace GarroDex.Presentation.ViewModels
{
    /// <summary>
    /// The stack of screens the shell shows: navigating to a screen puts it on top and shows it,
    /// going back (or closing the top screen) shows the one below again.
    /// </summary>
    public class NavigationViewModel : Conductor<IDialog>, INavigationService
    {
        private readonly IViewModelsFactory _viewModelsFactory;
        private readonly Stack<IDialog> _previousItems = new Stack<IDialog>();

        public NavigationViewModel(IViewModelsFactory viewModelsFactory)
        {
            _viewModelsFactory = viewModelsFactory;
        }

        public bool HasPreviousItems => _previousItems.Count > 0;

        public T NavigateTo<T>() where T : IDialog
        {
            var viewModel = _viewModelsFactory.GetInstance<T>();
            NavigateTo(viewModel);
            return viewModel;
        }

        /// <summary>
        /// The current screen stays below the new one, deactivated but open.
        /// </summary>
        public bool NavigateTo(IDialog newViewModel)
        {
            if (newViewModel == null || ReferenceEquals(newViewModel, ActiveItem))
            {
                return false;
            }

            if (ActiveItem != null)
            {
                _previousItems.Push(ActiveItem);
                ScreenExtensions.TryDeactivate(ActiveItem, false);
            }

            ChangeActiveItem(newViewModel);
            NotifyOfPropertyChange(nameof(HasPreviousItems));
            return true;
        }

        public void CloseDialog(IDialog newViewModel)
        {
            DeactivateItem(newViewModel, true);
        }

        public void GoBack()
        {
            if (ActiveItem != null)
            {
                DeactivateItem(ActiveItem, true);
            }
        }

        /// <summary>
        /// Closing the top screen shows the one below it; a closed screen is disposed.
        /// </summary>
        public override void DeactivateItem(IDialog item, bool close)
        {
            var wasActive = item != null && ReferenceEquals(item, ActiveItem);
            base.DeactivateItem(item, close);
            if (!close || !wasActive || ActiveItem != null)
            {
                return;
            }

            item.Dispose();
            if (_previousItems.Count > 0)
            {
                ChangeActiveItem(_previousItems.Pop());
            }
            else
            {
                // Nothing is left to show: the navigation closes, and with it the shell.
                ((IDeactivate)this).Deactivate(true);
            }

            NotifyOfPropertyChange(nameof(HasPreviousItems));
        }
    }
}
