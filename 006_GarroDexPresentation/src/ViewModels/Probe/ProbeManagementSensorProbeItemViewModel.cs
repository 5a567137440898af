/*
 * Row view model for a sensor probe. It differs from the base item in two ways: removal depends on
 * connection state rather than editability, and the serial number has a fallback.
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
    public class ProbeManagementSensorProbeItemViewModel : ProbeManagementProbeItemViewModel
    {
        public bool IsConnected => ProbeModel.IsConnected;

        /// <summary>
        /// Removal is allowed when the probe is neither connected nor active, and IsEditable is not
        /// checked.
        /// </summary>
        public override bool IsRemoveActionEnable => !IsConnected && !IsActive;

        public override string SerialNumber
        {
            get
            {
                // A serial number of exactly "0" is replaced by the original name; any other
                // value, including null, is returned as is.
                if (!"0".Equals(ProbeModel.SerialNumber))
                {
                    return ProbeModel.SerialNumber;
                }

                return ProbeModel.OriginalName;
            }
        }

        public ProbeManagementSensorProbeItemViewModel(IProbesManager probesManager,
                                                       IPromptManager promptManager,
                                                       IBusyIndicatorService busyIndicatorService,
                                                       IEventAggregator eventAggregator) :
            base(probesManager, promptManager, busyIndicatorService, eventAggregator)
        {
        }
    }
}
