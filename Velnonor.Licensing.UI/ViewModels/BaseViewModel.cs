using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using Velnonor.Licensing.Service.Library.AppToServer;

namespace Velnonor.Licensing.UI.ViewModels
{
    /// <summary>
    /// Data context of a window the window manager opens for a client of the licensing service.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid WindowId { get; set; }

        public Guid ClientId { get; set; }

        public LicensingAppToServerAPI.LicensingAppToServerAPIClient AppToServerClient { get; set; }

        /// <summary>
        /// Set once the window is closed.
        /// </summary>
        public ManualResetEvent WindowClosedEvent { get; } = new(false);

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
