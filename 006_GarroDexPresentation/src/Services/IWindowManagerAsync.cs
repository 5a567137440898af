using System.Threading.Tasks;
using Caliburn.Micro;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Exposes the Caliburn.Micro IWindowManager interface adding Async methods
    /// </summary>
    public interface IWindowManagerAsync : IWindowManager
    {
        /// <summary>
        /// Asynchronously shows the given dialog.
        /// </summary>
        public Task ShowDialogAsync(IDeactivate newDialog);

        /// <summary>
        /// Asynchronously shows a dialog of the specified type.
        /// </summary>
        /// <typeparam name="TDialog">View model type.</typeparam>
        public Task ShowDialogAsync<TDialog>() where TDialog : IDeactivate;
    }
}
