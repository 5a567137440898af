/*
 * Adapter view model for USB-attached devices. It queries the network configuration manager for
 * USB devices with a timeout and wraps each one in a device view model, showing the busy indicator
 * while it works. Any failure is logged and shown as a prompt, and the caller gets an empty
 * sequence instead of an exception.
 */
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarroDex.Presentation.ViewModels.Arm
{
    public class UsbAdapterViewModel : INetworkAdapter
    {
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IPromptManager _promptManager;
        private readonly INetworkConfigurationManager _networkConfigurationManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger _logger;

        public UsbAdapterViewModel(
            IBusyIndicatorService busyIndicatorService,
            IPromptManager promptManager,
            INetworkConfigurationManager networkConfigurationManager,
            IEventAggregator eventAggregator)
        {
            _busyIndicatorService = busyIndicatorService;
            _promptManager = promptManager;
            _networkConfigurationManager = networkConfigurationManager;
            _eventAggregator = eventAggregator;
            _logger = Log.ForContext(GetType());
        }

        public string AdapterDescription => Resources.UsbNetworkAdapterDescription;

        /// <summary>
        /// The returned sequence is built lazily by Select, so device view models are created when
        /// the caller enumerates it; RefreshAllDevices does this right away with ToList.
        /// </summary>
        public async Task<IEnumerable<INetworkDevice>> GetDevicesList()
        {
            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                _logger.Information("Refresh Devices");
                // The call is wrapped in the timeout helper with a value of 15000, so a stalled
                // query becomes an exception handled below.
                INetworkConfigurationUsbDevice[] nConfigDevices = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(
                     () => _networkConfigurationManager.GetUsbDeviceList(), 15000);

                return nConfigDevices.Select(x => new UsbDeviceViewModel(x, _eventAggregator, _busyIndicatorService, _promptManager));
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred while loading USB devices.");
                _promptManager.ShowPrompt(new DataModels.Prompts.Prompt(Resources.MessageBox_DevicesManagement_ErrorLoadingUsbDevices, PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }

            // Reached only after the catch block, so the error path yields an empty sequence
            // rather than null.
            return new INetworkDevice[] { };
        }
    }
}
