using System.ComponentModel;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the dialog manager.
    /// </summary>
    public interface IDialogManager : INotifyPropertyChanged, System.IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether the dialog is Open or not.
        /// </summary>
        public bool IsDialogOpen { get; }

        /// <summary>
        /// Gets the dialog ViewModel of the currently Opened Dialog.
        /// </summary>
        public IDeactivate OpenDialog { get; }

        /// <summary>
        /// Asynchronously shows a Dialog.
        /// </summary>
        public Task ShowDialogAsync(IDeactivate newDialog);

        /// <summary>
        /// Asynchronously shows a Dialog.
        /// </summary>
        public Task ShowDialogAsync<TDialog>() where TDialog : IDeactivate;

        /// <summary>
        /// Closes the current passed Dialog.
        /// </summary>
        public void CloseDialog(IDeactivate dialogToClose);
    }
}
