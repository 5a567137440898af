using Caliburn.Micro;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;

namespace GarroDex.Presentation.ViewModels.Arm
{
    /// <summary>
    /// Base of the rows of the network devices list: the device's identity and whether the row is
    /// selected.
    /// </summary>
    public abstract class NetworkBaseDeviceViewModel : PropertyChangedBase, INetworkDevice
    {
        protected readonly IEventAggregator _eventAggregator;
        protected readonly IBusyIndicatorService _busyIndicatorService;
        protected readonly IPromptManager _promptManager;
        private bool _isDeviceSelected;

        protected NetworkBaseDeviceViewModel(IEventAggregator eventAggregator, IBusyIndicatorService busyIndicatorService, IPromptManager promptManager)
        {
            _eventAggregator = eventAggregator;
            _busyIndicatorService = busyIndicatorService;
            _promptManager = promptManager;
        }

        public abstract int ConnectionId { get; }

        public abstract string SerialNumber { get; }

        public abstract bool IsRegistryDefined { get; }

        public bool IsDeviceSelected
        {
            get { return _isDeviceSelected; }
            protected set { Set(ref _isDeviceSelected, value); }
        }

        public virtual void UpdateIsDeviceSelect(bool isSelected)
        {
            IsDeviceSelected = isSelected;
        }

        /// <summary>
        /// An empty name tells bindings that every property changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            NotifyOfPropertyChange(propertyName);
        }
    }
}
