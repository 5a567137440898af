/*
 * Offers the COM ports that are free for a new Bluetooth arm and saves the chosen one.
 * RefreshAvailablePorts fills AvailablePorts and picks SelectedPort, and TryToConnectToComPort
 * then appends a connection on that port to the saved list. Every read and write of the network
 * configuration goes through AsyncTaskHelper with a 15 s limit, and failures are logged rather
 * than thrown; only TryToConnectToComPort prompts the user.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Serilog;

namespace GarroDex.Presentation.ViewModels.Arm
{
    /// <summary>
    /// The row of the Bluetooth devices list that sets up an arm on a COM port no saved
    /// connection uses yet: the free ports are offered, and the chosen one is saved as a new
    /// Bluetooth connection.
    /// </summary>
    public class BluetoothDevicePortSelectorViewModel : NetworkBaseDeviceViewModel, IBluetoothPortSelector
    {
        private readonly INetworkConfigurationManager _networkConfigurationManager;
        private readonly GarroDexInterfaceFactory _garroDexInterfaceFactory;
        private readonly ILogger _logger;
        private string _selectedPort;

        public BluetoothDevicePortSelectorViewModel(IEventAggregator eventAggregator, IBusyIndicatorService busyIndicatorService,
            IPromptManager promptManager, INetworkConfigurationManager networkConfigurationManager,
            GarroDexInterfaceFactory garroDexInterfaceFactory) : base(eventAggregator, busyIndicatorService, promptManager)
        {
            _networkConfigurationManager = networkConfigurationManager;
            _garroDexInterfaceFactory = garroDexInterfaceFactory;
            _logger = Log.ForContext<BluetoothDevicePortSelectorViewModel>();
        }

        /// <summary>
        /// This row stands for no saved connection yet, so it has no connection id, serial number
        /// or registry entry.
        /// </summary>
        public override int ConnectionId => -1;

        public override string SerialNumber => string.Empty;

        public override bool IsRegistryDefined => false;

        public ObservableCollection<string> AvailablePorts { get; } = new ObservableCollection<string>();

        public string SelectedPort
        {
            get => _selectedPort;
            set => Set(ref _selectedPort, value);
        }

        /// <summary>
        /// The serial ports of this computer that no paired device and no saved connection uses;
        /// true when there is at least one.
        /// </summary>
        public async Task<bool> RefreshAvailablePorts()
        {
            try
            {
                // A null answer from any of the three lists counts as empty.
                var ports = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationManager.GetSerialPortList(), 15 * 1000) ?? new string[0];
                var saved = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationManager.GetSavedBluetoothConnections(), 15 * 1000) ?? new INetworkConfigurationBluetoothDevice[0];
                var paired = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationManager.GetBluetoothDeviceList(), 15 * 1000) ?? new INetworkConfigurationBluetoothDevice[0];
                // Ports of both saved and paired devices count as used: with ports COM3, COM4 and
                // COM5, COM4 saved and COM5 paired, only COM3 is offered.
                var used = saved.Concat(paired).Select(x => x.COMPort).ToList();

                AvailablePorts.Clear();
                foreach (var port in ports.Where(x => !used.Contains(x)))
                {
                    AvailablePorts.Add(port);
                }

                // Keeps the user's choice while it is still free; otherwise takes the first free
                // port, or null when none is left.
                if (!AvailablePorts.Contains(SelectedPort))
                {
                    SelectedPort = AvailablePorts.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred while listing the serial ports.");
                // On failure nothing is offered, so the method returns false.
                AvailablePorts.Clear();
            }

            return AvailablePorts.Any();
        }

        /// <summary>
        /// Saves a Bluetooth connection on the chosen port (each call limited to 15 s).
        /// </summary>
        public async Task<bool> TryToConnectToComPort()
        {
            // Nothing is saved without a chosen port, and no prompt is shown.
            if (string.IsNullOrEmpty(SelectedPort))
            {
                return false;
            }

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                // The saved list is read again here and the new connection appended to it, so the
                // write below replaces the whole list with the old entries plus this one.
                var connections = (await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationManager.GetSavedBluetoothConnections(), 15 * 1000)
                                   ?? new INetworkConfigurationBluetoothDevice[0]).ToList();
                // Only COMPort is set on the new connection; its other members keep what the
                // factory gives them.
                var connection = _garroDexInterfaceFactory.CreateINetworkConfigurationBluetoothDevice();
                connection.COMPort = SelectedPort;
                connections.Add(connection);

                // A false result from the write falls through to the error prompt, just as an
                // exception does.
                if (await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationManager.SetSavedBluetoothConnections(connections.ToArray()), 15 * 1000))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred while saving the Bluetooth connection on {Port}.", SelectedPort);
            }
            finally
            {
                // Runs before the prompt below, so the busy indicator is already hidden when the
                // error is shown.
                _busyIndicatorService.HideBusyIndicator();
            }

            _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_DevicesManagement_ErrorLoadingBluetoothDevices, PromptCategory.Error));
            return false;
        }
    }
}
