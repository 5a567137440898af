/*
 * Builds the list of Bluetooth entries for device management from three sources: a port-selector
 * entry, the devices the configuration manager reports now, and saved connections whose COM port
 * is not among those devices. Each reported device is matched by serial number against the device
 * manager's connected list to learn which connection type it is attached over. A busy indicator
 * stays up for the whole refresh. On any exception the error is logged, a prompt is shown and the
 * entries gathered so far are returned.
 */
using Autofac;
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Services;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.ViewModels.Arm
{
    public class BluetoothAdapterViewModel : INetworkAdapter
    {
        #region Properties & Attributes

        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IPromptManager _promptManager;
        private readonly INetworkConfigurationManager _networkConfigurationManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDeviceManager _deviceManager;
        private readonly IBluetoothPortSelector _devicePortSelector;
        private readonly ILogger _logger;

        #endregion

        #region Constructor

        public BluetoothAdapterViewModel(IBusyIndicatorService busyIndicatorService,
            IPromptManager promptManager, INetworkConfigurationManager networkConfigurationManager,
            IEventAggregator eventAggregator, IViewModelsFactory viewModelsFactory, IDeviceManager deviceManager)
        {
            _busyIndicatorService = busyIndicatorService;
            _promptManager = promptManager;
            _networkConfigurationManager = networkConfigurationManager;
            _eventAggregator = eventAggregator;
            _deviceManager = deviceManager;
            _logger = Log.ForContext<BluetoothAdapterViewModel>();
            // A single selector instance is kept for the adapter's lifetime and reused on every
            // refresh. GetDevicesList also casts it to INetworkDevice, and that cast throws unless
            // the factory's instance implements both interfaces.
            _devicePortSelector = viewModelsFactory.GetInstance<BluetoothDevicePortSelectorViewModel, IBluetoothPortSelector>();

        }

        #endregion

        #region Public methods

        public string AdapterDescription => GarroDex.Presentation.Properties.Resources.BluetoothNetworkAdapterDescription;

        public async Task<IEnumerable<INetworkDevice>> GetDevicesList()
        {
            List<INetworkDevice> returnDevicesList = new List<INetworkDevice>();

            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information("Refresh Devices");

                // The selector entry goes first in the list, and only when refreshing finds ports
                // to offer.
                if (await _devicePortSelector.RefreshAvailablePorts())
                {
                    returnDevicesList.Add((INetworkDevice)_devicePortSelector);
                }

                var listOfAllConnectedDevices = await _deviceManager.GetDevicesList();

                // 15 * 1000 is a 15000 ms limit for reading the saved connections.
                var portsConfigList = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() =>
                          _networkConfigurationManager.GetSavedBluetoothConnections(), 15 * 1000);

                var devicePortsList = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _networkConfigurationManager.GetBluetoothDeviceList(), 15 * 1000);

                // Each tuple from the device manager pairs a serial number (Item1) with a
                // connection type (Item2). A device with no matching serial gets null, so it shows
                // as not connected.
                returnDevicesList.AddRange(devicePortsList.Select(x => new BluetoothDeviceViewModel(x, _eventAggregator,
                           _networkConfigurationManager, _busyIndicatorService, _promptManager, listOfAllConnectedDevices.FirstOrDefault(y => y.Item1.Equals(x.SerialNumber))?.Item2)));

                var connectedDevicesPorts = devicePortsList.Select(x => x.COMPort).ToList();

                // Saved entries are added only for ports not already covered. For example, with
                // saved COM5 and COM7 and a live list holding COM5, only COM7 is added, and it
                // gets no connection type.
                foreach (var device in portsConfigList.Where(x => !connectedDevicesPorts.Contains(x.COMPort)))
                {
                    returnDevicesList.Add(new BluetoothDeviceViewModel(device, _eventAggregator,
                           _networkConfigurationManager, _busyIndicatorService, _promptManager));
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred while loading Bluetooth devices.");
                _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_DevicesManagement_ErrorLoadingBluetoothDevices, PromptCategory.Error));
                // The entries built before the failure are returned, so the list can be partial.
                return returnDevicesList;
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            return returnDevicesList;
        }
        #endregion
    }
}
