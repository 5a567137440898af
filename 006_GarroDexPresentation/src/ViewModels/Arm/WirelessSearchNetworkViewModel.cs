/*
 * Dialog view model that lists the Wi-Fi networks a USB-connected device reports and lets the user
 * join one, rejoin one or go back. StartConfiguration supplies the device, and activation triggers
 * a scan whose results fill WirelessAvailableNetworks, marking the entry whose SSID matches
 * PreviousSelectedNetworkSSID. The selection drives the Can guards that Caliburn.Micro uses to
 * enable the connect and reconnect buttons. Open networks are joined here using
 * NetworkConfiguration. Secured networks and the return button instead publish a message through
 * the event aggregator. Every device call is limited to 15 seconds, with the busy indicator shown
 * around it and failures shown as prompts.
 */
namespace GarroDex.Presentation.ViewModels.Arm
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Caliburn.Micro;

    using Core.ViewModels;
    using Core.Collections;

    using DataModels.Arm;
    using DataModels.Prompts;

    using GarroDex.Interfaces;

    using Helpers;

    using Interfaces;

    using Messages;

    using Properties;

    using Serilog;

    using Services;

    public class WirelessSearchNetworkViewModel : DialogViewModelBase, IWirelessSearchNetwork
    {
        private readonly IPromptManager _promptManager;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Set only by StartConfiguration; the scan, reconnect and open-network connect paths all
        /// call through it.
        /// </summary>
        private INetworkConfigurationUsbDevice _device = null;
        private NetworkDataModel _selectedNetwork = null;
        private RangeObservableCollection<NetworkDataModel> _wirelessAvailableNetworks;

        private readonly ILogger _logger;

        public WirelessSearchNetworkViewModel(
            IPromptManager promptManager,
            IBusyIndicatorService busyIndicatorService,
            IEventAggregator eventAggregator)
        {
            this._promptManager = promptManager;
            this._busyIndicatorService = busyIndicatorService;
            this._eventAggregator = eventAggregator;
            this._logger = Log.ForContext(this.GetType());

            this.WirelessAvailableNetworks = new RangeObservableCollection<NetworkDataModel>();
        }

        public RangeObservableCollection<NetworkDataModel> WirelessAvailableNetworks
        {
            get
            {
                return _wirelessAvailableNetworks;
            }

            private set
            {
                _wirelessAvailableNetworks = value;

                NotifyOfPropertyChange(() => WirelessAvailableNetworks);
            }
        }

        public NetworkDataModel SelectedNetwork
        {
            get
            {
                return _selectedNetwork;
            }

            set
            {
                // Equal assignments are skipped to avoid redundant notifications. A real change
                // also re-notifies both button guards, because their values depend on the
                // selection.
                if (Equals(value, _selectedNetwork))
                {
                    return;
                }

                _selectedNetwork = value;

                NotifyOfPropertyChange(() => SelectedNetwork);
                NotifyOfPropertyChange(() => CanConnectToNetworkBtn);
                NotifyOfPropertyChange(() => CanReconnectToNetworkBtn);
            }
        }
        public string PreviousSelectedNetworkSSID { get; set; }
        public NetworkConfigurationModel NetworkConfiguration { get; set; }
        public INetworkConfigurationUsbDevice Device
        {
            get
            {
                return _device;
            }
        }

        /// <summary>
        /// Should be called before the dialog activates, because OnActivate starts a scan through
        /// this device.
        /// </summary>
        public void StartConfiguration(INetworkConfigurationUsbDevice device)
        {
            this._device = device;
        }

        public async void ReturnToNetworkConfigurationBtn()
        {
            await this._eventAggregator.PublishOnUIThreadAsync(new WirelessConfigurationMoveToConfigurationMessage());
        }

        /// <summary>
        /// Caliburn.Micro pairs this guard with ConnectToNetworkBtn, so that method runs only when
        /// a network is selected.
        /// </summary>
        public bool CanConnectToNetworkBtn
        {
            get
            {
                return this.SelectedNetwork != null;
            }
        }

        /// <summary>
        /// A null or empty SSID ends with an error prompt. An Open network is connected here with
        /// no password. Any other security type only publishes
        /// WirelessConfigurationMoveToAuthenticationMessage and does nothing more here.
        /// </summary>
        public async Task ConnectToNetworkBtn()
        {
            if (string.IsNullOrEmpty(this.SelectedNetwork.Name))
            {
                _logger.Error("Network connection failed. Invalid SSID.");
                this._promptManager.ShowPrompt(
                    new Prompt(Resources.MessageBox_NetworkConfigurationFailedToConnectToNetworkWithInvalidSsid,
                        PromptCategory.Error));
                return;
            }

            if (this.SelectedNetwork.SecurityProtocol == SecurityType.Open)
            {
                await ConnectToNetworkWithoutAuthentication();
            }
            else
            {
                await this._eventAggregator.PublishOnUIThreadAsync(new WirelessConfigurationMoveToAuthenticationMessage());
            }
        }

        /// <summary>
        /// Reconnect is offered only when the selected entry is the one the scan flagged as
        /// matching PreviousSelectedNetworkSSID.
        /// </summary>
        public bool CanReconnectToNetworkBtn
        {
            get
            {
                return this.SelectedNetwork != null && this.SelectedNetwork.IsSelected;
            }
        }

        /// <summary>
        /// A false result from the helper and an exception both end in the same failure prompt.
        /// Only success shows the success prompt and closes the dialog. The finally block hides the
        /// busy indicator on every path, including the early return.
        /// </summary>
        public async Task ReconnectToNetworkBtn()
        {
            this._busyIndicatorService.ShowBusyIndicator();

            try
            {
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => this._device.WiFiClientModeReconnect(), 15000))
                {
                    _logger.Error("Failed to reconnect to Network.");
                    this._promptManager.ShowPrompt(
                        new Prompt(Resources.MessageBox_NetworkConfigurationFailedToReconnectToNetwork,
                            PromptCategory.Error));
                    return;
                }

                this._promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkConfigurationReconnectToNetworkSucceed, PromptCategory.Success));

                base.Close();
            }
            catch (Exception e)
            {
                this._logger.Error(e, "Failed to reconnect to Network.");
                this._promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkConfigurationFailedToReconnectToNetwork, PromptCategory.Error));
            }
            finally
            {
                this._busyIndicatorService.HideBusyIndicator();
            }
        }

        public void CancelBtn()
        {
            base.Close();
        }

        public async Task RefreshBtn()
        {
            await RefreshNetworks();
        }

        /// <summary>
        /// This override is async void so it can await the refresh; RefreshNetworks catches its own
        /// failures inside its try block.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();

            await RefreshNetworks();
        }

        /// <summary>
        /// The scan must succeed before results are fetched. A false scan result shows the refresh
        /// error and leaves the current list untouched, because the return comes before the
        /// collection is refilled.
        /// </summary>
        private async Task RefreshNetworks()
        {
            this._busyIndicatorService.ShowBusyIndicator();

            try
            {
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => this._device.ScanForWiFiNetworks(), 15000))
                {
                    _logger.Error("An error occurred while refreshing the network list.");
                    this._promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkConfigurationErrorOnRefreshNetworkList, PromptCategory.Error));
                    return;
                }

                var wiFiNetworks = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => this._device.GetWiFiNetworkScanResults(), 15000);
                var networks = new List<NetworkDataModel>();

                foreach (var wiFiNetwork in wiFiNetworks)
                {
                    // When PreviousSelectedNetworkSSID is null, string.Equals returns false, so no
                    // entry is marked as selected.
                    var network = new NetworkDataModel()
                    {
                        IsSelected = wiFiNetwork.SSID.Equals(this.PreviousSelectedNetworkSSID),
                        Rssi = wiFiNetwork.RSSI,
                        Name = wiFiNetwork.SSID,
                        SecurityProtocol = wiFiNetwork.Encryption
                    };

                    networks.Add(network);
                }

                this.WirelessAvailableNetworks.ClearAndAddRange(networks);

                // The rebuilt list holds new objects, so the selection is looked up again by name.
                // If the selected network is no longer reported, FirstOrDefault gives null, which
                // clears the selection and disables both buttons. For example, with A selected and
                // a rescan returning only B, SelectedNetwork becomes null.
                if (this.SelectedNetwork != null)
                {
                    this.SelectedNetwork =
                        this.WirelessAvailableNetworks.FirstOrDefault(x => x.Name.Equals(this.SelectedNetwork.Name));
                }
            }
            catch (Exception e)
            {
                this._logger.Error(e, "An error occurred while refreshing the network list.");
                this._promptManager.ShowPrompt(
                    new Prompt(Resources.MessageBox_NetworkConfigurationErrorOnRefreshNetworkList,
                        PromptCategory.Error));
            }
            finally
            {
                this._busyIndicatorService.HideBusyIndicator();
            }
        }

        /// <summary>
        /// Passes an empty password, the selected security type, a DHCP flag that is true only when
        /// IpConfig is Dhcp, and the IP and subnet mask from NetworkConfiguration, which the caller
        /// must have assigned. A false result or an exception gives the connect failure prompt;
        /// success shows the success prompt and closes the dialog.
        /// </summary>
        private async Task ConnectToNetworkWithoutAuthentication()
        {
            this._busyIndicatorService.ShowBusyIndicator();

            try
            {
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => this._device.WiFiClientModeConnect(
                        this.SelectedNetwork.Name,
                        string.Empty,
                        this.SelectedNetwork.SecurityProtocol,
                        NetworkConfiguration.IpConfig == IpConfigType.Dhcp,
                        NetworkConfiguration.Ip,
                        NetworkConfiguration.SubnetMask), 15000))
                {
                    _logger.Error("Invalid fields.");
                    this._promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkConfigurationFailedToConnectToNetwork, PromptCategory.Error));
                    return;
                }

                this._promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkConfigurationConnectToNetworkSucceed, PromptCategory.Success));

                base.Close();
            }
            catch (Exception e)
            {
                this._logger.Error(e, "Invalid fields.");
                this._promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkConfigurationFailedToConnectToNetwork, PromptCategory.Error));
            }
            finally
            {
                this._busyIndicatorService.HideBusyIndicator();
            }
        }
    }
}
