using Caliburn.Micro;
using GarroDex.Presentation.Core.Interfaces;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the navigation service.
    /// </summary>
    public interface INavigationService : IDeactivate
    {
        /// <summary>
        /// Gets a value indicating whether the NavigationStack has more than one TechGenieViewModel.
        /// </summary>
        public bool HasPreviousItems { get; }

        /// <summary>
        /// Navigates the view with the specified type.
        /// </summary>
        /// <typeparam name="T">View model type.</typeparam>
        /// <returns>The view model instance.</returns>
        public T NavigateTo<T>() where T : IDialog;

        /// <summary>
        /// Navigates the view.
        /// </summary>
        public bool NavigateTo(IDialog newViewModel);

        /// <summary>
        /// Closes the specified dialog.
        /// </summary>
        public void CloseDialog(IDialog newViewModel);

        /// <summary>
        /// Navigates back to the previous view.
        /// </summary>
        public void GoBack();
    }
}
