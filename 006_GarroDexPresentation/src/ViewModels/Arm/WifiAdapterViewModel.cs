/*
 * Wraps a Wi-Fi host adapter for the UI. Its name, description and MAC address fall back to empty
 * strings while no adapter is set. Apart from SelectAdapter's early return for an already-current
 * adapter, selecting the adapter, adding an Ethernet device by IP and listing Wi-Fi devices all
 * follow one pattern: show the busy indicator, run the call through AsyncTaskHelper with a 15000
 * ms limit, turn failures into error prompts, and hide the indicator in a finally block. These
 * operations and Equals read Adapter directly, so it must be assigned first.
 */
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarroDex.Presentation.ViewModels.Arm
{
  public class WifiAdapterViewModel : ISelectableNetworkAdapter, INetworkAdapter
  {
    #region private fields/properties.
    private readonly IBusyIndicatorService _busyIndicatorService;
    private readonly IPromptManager _promptManager;
    private readonly INetworkConfigurationManager _networkConfigurationManager;
    private readonly IEventAggregator _eventAggregator;
    private readonly IDeviceManager _deviceManager;
    private readonly Serilog.ILogger _logger;
    #endregion

    #region Constructor.
    public WifiAdapterViewModel(IBusyIndicatorService busyIndicatorService, IPromptManager promptManager, INetworkConfigurationManager networkConfigurationManager, IEventAggregator eventAggregator, IDeviceManager deviceManager)
    {
      _busyIndicatorService = busyIndicatorService;
      _promptManager = promptManager;
      _networkConfigurationManager = networkConfigurationManager;
      _eventAggregator = eventAggregator;
      _deviceManager = deviceManager;
      // The logger context is the runtime type, so a derived class logs under its own name.
      _logger = Serilog.Log.ForContext(GetType());
    }
    #endregion

    #region Public Properties
    public INetworkConfigurationHostAdapter Adapter { get; set; }
    public string AdapterName
    {
      get
      {
        if (Adapter != null)
          return Adapter.AdapterName;

        return string.Empty;
      }
    }

    public string AdapterDescription
    {
      get
      {
        if (Adapter != null)
          return string.Format(Properties.Resources.WifiNetworkAdapterDescription, Adapter.AdapterDescription);

        return string.Empty;
      }
    }

    public string MacAddress
    {
      get
      {
        if (Adapter != null)
          return Adapter.MACAddress;

        return string.Empty;
      }
    }

    /// <summary>
    /// Yields false when no adapter is assigned, whereas SelectAdapter reads Adapter without this
    /// check.
    /// </summary>
    public bool IsCurrentAdapter => Adapter != null && Adapter.IsCurrentAdapter;

    public async Task<bool> SelectAdapter()
    {
      // An adapter that is already current succeeds immediately, without the busy indicator or any
      // manager call.
      if (Adapter.IsCurrentAdapter)
        return true;

      _busyIndicatorService.ShowBusyIndicator();
      try
      {
        // A false result means the manager refused the selection. Timeouts are caught below and
        // logged with the exception. Any other exception shows its own message and is not logged.
        if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() =>
        {
          return _networkConfigurationManager.SetCurrentHostAdapter(Adapter);
        }, 15000))
        {
          _logger.Error("An error occurred while selecting the adapter.");
          _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkDevicesManagement_ErrorOnSelectedAdapter, PromptCategory.Error));
          return false;
        }
      }
      catch (TimeoutException ex)
      {
        _logger.Error(ex, "An error occurred while selecting the adapter.");
        _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_NetworkDevicesManagement_ErrorOnSelectedAdapter, PromptCategory.Error));
        return false;
      }
      catch (Exception ex)
      {
        _promptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
        return false;
      }
      finally
      {
        _busyIndicatorService.HideBusyIndicator();
      }
      // Reached only when SetCurrentHostAdapter returned true within the time limit.
      return true;
    }
    #endregion

    #region INetworkAdapter
    #region Public Properties
    /// <summary>
    /// Adding Ethernet devices is always offered for this adapter type.
    /// </summary>
    public bool CanAddEthernetDevice => true;

    /// <summary>
    /// Failures are reported only through a prompt and the log. The task still completes normally,
    /// so callers cannot tell success from failure.
    /// </summary>
    public async Task AddEthernetDevice(string ipAddress)
    {
      _busyIndicatorService.ShowBusyIndicator();
      try
      {
        if (!await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() =>
        {
          return Adapter.AddEthernetDevice(ipAddress);
        }, 15000))
        {
          _logger.Error("An error occurred while adding network device with IP Address {IPAddress}.", ipAddress);
          _promptManager.ShowPrompt(new Prompt(string.Format(Properties.Resources.MessageBox_DevicesManagement_ErrorAddingNetworkDevice, ipAddress), PromptCategory.Error));
        }
      }
      catch (Exception ex)
      {
        _logger.Error(ex, "An error occurred while adding network device with IP Address {IPAddress}.", ipAddress);
        _promptManager.ShowPrompt(new Prompt(string.Format(Properties.Resources.MessageBox_DevicesManagement_ErrorAddingNetworkDevice, ipAddress), PromptCategory.Error));
      }
      finally
      {
        _busyIndicatorService.HideBusyIndicator();
      }

      return;
    }

    public async Task<IEnumerable<INetworkDevice>> GetDevicesList()
    {
      _busyIndicatorService.ShowBusyIndicator();
      try
      {
        try
        {
          _logger.Information("Refresh Devices");
          // Fetched before the adapter's list; its pairs are matched against Wi-Fi device serial
          // numbers below.
          var listOfAllConnectedDevices = await _deviceManager.GetDevicesList();

          NetworkConfigurationNetworkedDevices list = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() =>
            {
              return Adapter.GetNetworkedDevicesList();
            }, 15000);

          if (list.WiFiDevices.Any())
          {
            // Select is lazy, so these view models are built when the caller enumerates the
            // result, after the finally block has hidden the busy indicator. Each device receives
            // the Item2 of the first pair whose Item1 equals its serial number, or null when none
            // matches.
            return list.WiFiDevices.Select(x => new WifiDeviceViewModel(x, _eventAggregator, _busyIndicatorService, _promptManager, Adapter,
              listOfAllConnectedDevices.FirstOrDefault(y => y.Item1.Equals(x.SerialNumber))?.Item2));
          }
          else
          {
            // An empty Ethernet array stands for "no devices" both here and in the error path.
            return new EthernetDeviceViewModel[0];
          }
        }
        catch (Exception ex)
        {
          // Loading devices finish. Exception occurred, show error prompt to the user.
          _logger.Error(ex, "An error occurred while loading network devices.");
          _promptManager.ShowPrompt(new Prompt(Properties.Resources.MessageBox_DevicesManagement_ErrorLoadingNetworkDevices, PromptCategory.Error));
          return new EthernetDeviceViewModel[0];
        }
      }
      finally
      {
        _busyIndicatorService.HideBusyIndicator();
      }
    }
    #endregion
    #endregion

    #region Operators and equality check
    /// <summary>
    /// Two view models are equal when their adapters share MAC address, description and interface
    /// type. Any non-WifiAdapterViewModel argument gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
      var a = obj as WifiAdapterViewModel;
      if (a == null)
        return false;

      return Adapter.MACAddress == a.Adapter.MACAddress
         && Adapter.AdapterDescription == a.Adapter.AdapterDescription
         && Adapter.NetworkInterfaceType == a.Adapter.NetworkInterfaceType;
    }

    /// <summary>
    /// ReferenceEquals first covers two nulls or the same instance. A single null then returns
    /// false before Equals reads Adapter.
    /// </summary>
    public static bool operator ==(WifiAdapterViewModel a, WifiAdapterViewModel b)
    {
      if (ReferenceEquals(a, b))
      {
        return true;
      }

      if (a is null || b is null)
      {
        return false;
      }

      return a.Equals(b);
    }

    public static bool operator !=(WifiAdapterViewModel a, WifiAdapterViewModel b)
    {
      // Defined through == so both operators keep the same null handling.
      return !(a == b);
    }
    #endregion
  }
}
