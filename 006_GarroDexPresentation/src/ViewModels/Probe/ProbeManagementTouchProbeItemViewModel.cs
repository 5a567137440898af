/*
 * Row view model for a touch probe. It has the same removal and serial number rules as the sensor
 * variant, and also reports whether the current device is iProbe capable.
 */
using Caliburn.Micro;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using Serilog;
using System;

namespace GarroDex.Presentation.ViewModels.Probe
{
    public class ProbeManagementTouchProbeItemViewModel : ProbeManagementProbeItemViewModel
    {
        #region Fields
        private readonly IDeviceManager _deviceManager;
        #endregion

        public bool IsConnected => ProbeModel.IsConnected;

        /// <summary>
        /// Removal depends only on the probe being neither connected nor active; IsEditable is
        /// ignored.
        /// </summary>
        public override bool IsRemoveActionEnable => !IsConnected && !IsActive;

        public override string SerialNumber
        {
            get
            {
                // A serial number of exactly "0" falls back to the original name.
                if (!"0".Equals(ProbeModel.SerialNumber))
                {
                    return ProbeModel.SerialNumber;
                }

                return ProbeModel.OriginalName;
            }
        }

        /// <summary>
        /// The device is read from the manager on every get, so the value follows the current
        /// device; no change notification is raised for it.
        /// </summary>
        public bool IsIProbeCapable => _deviceManager.Device.IsIProbeCapable;

        public ProbeManagementTouchProbeItemViewModel(IProbesManager probesManager, IPromptManager promptManager, IBusyIndicatorService busyIndicatorService, IEventAggregator eventAggregator, IDeviceManager deviceManager) :
            base(probesManager, promptManager, busyIndicatorService, eventAggregator)
        {
            _deviceManager = deviceManager;
        }
    }
}
