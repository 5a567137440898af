using System.ComponentModel;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the busy indicator service.
    /// </summary>
    public interface IBusyIndicatorService : INotifyPropertyChanged, System.IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether the busy indicator is visible or not.
        /// </summary>
        public bool IsBusyIndicatorVisible { get; }

        /// <summary>
        /// Asynchronously shows the busy indicator.
        /// </summary>
        public Task ShowBusyIndicatorAsync();

        /// <summary>
        /// Asynchronously hides the busy indicator.
        /// </summary>
        public Task HideBusyIndicatorAsync();

        /// <summary>
        /// Shows the busy indicator.
        /// </summary>
        public void ShowBusyIndicator();

        /// <summary>
        /// Hides the busy indicator.
        /// </summary>
        public void HideBusyIndicator();
    }
}
