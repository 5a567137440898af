/*
 * Connects the network configuration screen to a USB arm. The load clears the loaded flag, stores
 * the device for later calls, and queries its link support while the busy indicator shows. Only
 * when every query returns does it mark the screen loaded and rerun the activation logic for that
 * device.
 */
using System;
using System.Threading.Tasks;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.ViewModels.Arm
{
    public partial class NetworkConfigurationViewModel
    {
        /// <summary>
        /// Takes the device, reads which links it supports (each query limited to 15 s) and then
        /// its current mode states, as each activation does. A missing device or a failed query
        /// shows the load error and leaves ConfigurationsLoaded false.
        /// </summary>
        public async Task<bool> LoadConfigurations(INetworkConfigurationUsbDevice device)
        {
            // Cleared first so that a load failing midway never leaves the screen marked loaded
            // from an earlier device.
            ConfigurationsLoaded = false;
            _device = device;
            // Bindings re-read DeviceSerialNumber now that the device is replaced, including when
            // it is null.
            NotifyOfPropertyChange(() => DeviceSerialNumber);

            if (_device == null)
            {
                _logger.Error("No USB device to load the network configurations from.");
                _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkConfiguration_ErrorLoadingDeviceConfiguration,
                                                     PromptCategory.Error));
                return false;
            }

            _busyIndicatorService.ShowBusyIndicator();
            try
            {
                // The queries run one after another. The first one that throws jumps to the catch
                // and skips the rest, and flags already assigned keep the values read.
                WirelessNetworkAvailable = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.IsWiFiSupported(), 15000);
                EthernetNetworkAvailable = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.IsEthernetLANSupported(), 15000);
                BluetoothAvailable = await AsyncTaskHelper.ExecuteTaskWithTimeOutAndException(() => _device.IsBluetoothSupported(), 15000);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred while loading device network configurations.");
                _promptManager.ShowPrompt(new Prompt(Resources.MessageBox_NetworkConfiguration_ErrorLoadingDeviceConfiguration,
                                                     PromptCategory.Error));
                return false;
            }
            finally
            {
                // Runs on both paths, including the early return from the catch, so the indicator
                // is not left showing.
                _busyIndicatorService.HideBusyIndicator();
            }

            // Reached only when all three queries returned. OnActivate is called directly so that
            // the activation work is redone for the device just stored.
            ConfigurationsLoaded = true;
            OnActivate();
            return true;
        }
    }
}
