/*
 * Wraps a host network adapter for the UI so it can be made the current adapter, receive Ethernet
 * devices by IP address, and list its networked devices as device view models. Each operation
 * shows the busy indicator, runs the adapter or configuration-manager call through AsyncTaskHelper
 * with a 15000 ms timeout, and hides the indicator in a finally block. Failures are logged and
 * turned into error prompts rather than thrown to the caller. Adapter must be set before
 * selection, device operations or equality are used, because those paths dereference it directly,
 * while the display properties fall back to empty strings.
 */
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GarroDex.Presentation.ViewModels.Arm
{
    public class EthernetAdapterViewModel : ISelectableNetworkAdapter, INetworkAdapter
    {
        private readonly IBusyIndicatorService _busyIndicatorService;
        private readonly IPromptManager _promptManager;
        private readonly INetworkConfigurationManager _networkConfigurationManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDeviceManager _deviceManager;
        private readonly ILogger _logger;

        public EthernetAdapterViewModel(IBusyIndicatorService busyIndicatorService,
            IPromptManager promptManager,
            INetworkConfigurationManager networkConfigurationManager,
            IEventAggregator eventAggregator,
            IDeviceManager deviceManager)
        {
            _busyIndicatorService = busyIndicatorService;
            _promptManager = promptManager;
            _networkConfigurationManager = networkConfigurationManager;
            _eventAggregator = eventAggregator;
            _deviceManager = deviceManager;

            // The logger context uses the runtime type, so a derived class logs under its own type
            // name.
            _logger = Log.ForContext(GetType());
        }

        #region --- Class Properties ---

        /// <summary>
        /// May be null; the display properties below return empty strings or false in that case.
        /// </summary>
        public INetworkConfigurationHostAdapter Adapter { get; set; }

        public string AdapterName
        {
            get
            {
                if (Adapter != null)
                {
                    return Adapter.AdapterName;
                }

                return string.Empty;
            }
        }

        public string AdapterDescription
        {
            get
            {
                if (Adapter != null)
                {
                    // The adapter's own description is inserted into a localized resource format
                    // string.
                    return string.Format(Properties.Resources.EthernetNetworkAdapterDescription, Adapter.AdapterDescription);
                }

                return string.Empty;
            }
        }

        public string MacAddress
        {
            get
            {
                if (Adapter != null)
                {
                    return Adapter.MACAddress;
                }

                return string.Empty;
            }
        }

        public bool IsCurrentAdapter
        {
            get
            {
                return Adapter != null && Adapter.IsCurrentAdapter;
            }
        }

        #endregion

        public async Task<bool> SelectAdapter()
        {
            // An adapter that is already current returns success at once, with no busy indicator
            // and no call to the configuration manager.
            if (Adapter.IsCurrentAdapter)
            {
                return true;
            }

            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                // A false result means the manager declined to switch adapters; a call running
                // past 15000 ms surfaces as the TimeoutException handled below.
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() =>
                    {
                        return _networkConfigurationManager.SetCurrentHostAdapter(Adapter);
                    },
                    15000))
                {
                    _logger.Error("An error occurred while selecting the adapter.");
                    _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkDevicesManagement_ErrorOnSelectedAdapter, PromptCategory.Error));
                    return false;
                }
            }
            catch (TimeoutException exc)
            {
                // Timeouts are logged with the exception but shown to the user with the same
                // generic message as a false result.
                _logger.Error(exc, "An error occurred while selecting the adapter.");
                _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkDevicesManagement_ErrorOnSelectedAdapter, PromptCategory.Error));
                return false;
            }
            catch (Exception e)
            {
                // Any other exception is not logged; its own message is shown in the prompt.
                _promptManager.ShowPrompt(new Prompt(e.Message, PromptCategory.Error));
                return false;
            }
            finally
            {
                // Runs on every path, including the early returns inside try and catch, so the
                // indicator never stays visible.
                _busyIndicatorService.HideBusyIndicator();
            }

            return true;
        }

        #region --- Device Management Helpers ---

        /// <summary>
        /// Always true, so this view model never disables adding an Ethernet device.
        /// </summary>
        public bool CanAddEthernetDevice
        {
            get
            {
                return true;
            }
        }

        public async Task AddEthernetDevice(string ipAddress)
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                // A false result or a failure is reported only through logging and a prompt; the
                // method still completes normally, so callers cannot tell success from failure.
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() =>
                {
                    return Adapter.AddEthernetDevice(ipAddress);
                }, 15000))
                {
                    _logger.Error("An error occurred while adding network device with IP Address {IPAddress}.", ipAddress);
                    _promptManager.ShowPrompt(new Prompt(string.Format(Properties.Resources.MessageBox_DevicesManagement_ErrorAddingNetworkDevice, ipAddress), PromptCategory.Error));
                }
            }
            catch (Exception exc)
            {
                _logger.Error(exc, "An error occurred while adding network device with IP Address {IPAddress}.", ipAddress);
                _promptManager.ShowPrompt(new Prompt(string.Format(Properties.Resources.MessageBox_DevicesManagement_ErrorAddingNetworkDevice, ipAddress), PromptCategory.Error));
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        public async Task<IEnumerable<INetworkDevice>> GetDevicesList()
        {
            _busyIndicatorService.ShowBusyIndicator();

            try
            {
                _logger.Information("Refresh Devices");
    
                // get full list of devices
                // includes USB and Ethernet devices
                List<Tuple<string, GarroDexConnectionType>> listOfAllConnectedDevices = await _deviceManager.GetDevicesList();

                // A timeout or failure here throws and lands in the catch below, which returns an
                // empty list instead of partial results.
                var networkConfigurationNetworkDevices = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() =>
                {
                    return Adapter.GetNetworkedDevicesList();
                }, 15000);

                if (networkConfigurationNetworkDevices.EthernetDevices.Any())
                {
                    // Select is deferred, so the device view models are built when the caller
                    // enumerates the result, after the busy indicator has been hidden. Each device
                    // takes its connection type from the full device list by matching serial
                    // numbers; for example, serial A1 listed with Ethernet gets Ethernet, and a
                    // serial absent from that list gets null.
                    return networkConfigurationNetworkDevices.EthernetDevices.Select(x => new EthernetDeviceViewModel(
                        x,
                        _eventAggregator,
                        _busyIndicatorService,
                        _promptManager,
                        Adapter,
                        // take the connection type from the full list of connected devices
                        listOfAllConnectedDevices.FirstOrDefault(y => y.Item1.Equals(x.SerialNumber))?.Item2
                        ));
                }
                else
                {
                    // Returns an empty array rather than null, so callers can enumerate the result
                    // without checking.
                    return new EthernetDeviceViewModel[] { };
                }
            }
            catch (Exception exc)
            {
                _logger.Error(exc, "An error occurred while loading network devices.");
                _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_DevicesManagement_ErrorLoadingNetworkDevices, PromptCategory.Error));
                return new EthernetDeviceViewModel[] { };
            }
            finally
            {
                _busyIndicatorService.HideBusyIndicator();
            }
        }

        #endregion

        public override bool Equals(object obj)
        {
            // The pattern test fails for null and for any other type, so both return false before
            // Adapter is touched on the other instance.
            if(obj is EthernetAdapterViewModel other == false)
            {
                return false;
            }

            // Two view models are equal when MAC address, description and interface type all
            // match; the same MAC and description with a different interface type compares
            // unequal.
            return this.Adapter.MACAddress == other.Adapter.MACAddress && this.Adapter.AdapterDescription == other.Adapter.AdapterDescription && Adapter.NetworkInterfaceType == other.Adapter.NetworkInterfaceType;
        }

        public static bool operator ==(EthernetAdapterViewModel a, EthernetAdapterViewModel b)
        {
            // Also covers the case where both operands are null.
            if(ReferenceEquals(a, b))
            {
                return true;
            }

            // Exactly one null operand yields false before Equals is called on it.
            if (a is null || b is null)
            {
                return false;
            }

            return a.Equals(b);
        }

        /// <summary>
        /// Defined through == so the two operators cannot disagree.
        /// </summary>
        public static bool operator !=(EthernetAdapterViewModel a, EthernetAdapterViewModel b) => !(a == b);
    }
}
