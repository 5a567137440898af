/*
 * Item view model for an iProbe row in the probe management list. It builds on
 * ProbeManagementProbeItemViewModel and adds a serial number fallback, a removal rule based on
 * connection state, and switching the probe's hard-probe mode. UpdateIProbeMode sends the
 * requested mode to the probes manager while the busy indicator is shown. On success it stores the
 * new mode and calls OnProbeChanged. On failure or an exception it stores the opposite value and
 * shows an error prompt. IsHardProbeModeAvailable returns false for five listed device models and
 * true for every other model.
 */
namespace GarroDex.Presentation.ViewModels.Probe
{
    using System;

    using Caliburn.Micro;



    using Velnonor.Ux.DataModels;

    using GarroDex.Interfaces;
    using DataModels.Probe;
    using DataModels.Prompts;

    using Interfaces;

    using Properties;

    using Services;

    using System.Threading.Tasks;

    using Views;

    using Attributes;
    using GarroDex.Presentation.Core.Services;

    /// <summary>
    /// Probe management viewmodel
    /// </summary>
    public class ProbeManagementIProbeItemViewModel : ProbeManagementProbeItemViewModel
    {
        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="probesManager"></param>
        /// <param name="promptManager"></param>
        /// <param name="busyIndicatorService"></param>
        /// <param name="eventAggregator"></param>
        public ProbeManagementIProbeItemViewModel(IProbesManager probesManager, IPromptManager promptManager, IBusyIndicatorService busyIndicatorService, IEventAggregator eventAggregator)
            : base(probesManager, promptManager, busyIndicatorService,eventAggregator)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the probe serial number
        /// </summary>
        public override string SerialNumber  => ProbeModel.SerialNumber != "0" 
            ? ProbeModel.SerialNumber 
            : ProbeModel.OriginalName;

        /// <summary>
        /// Returns True if the probe is connected
        /// </summary>
        public bool IsConnected => ProbeModel.IsConnected;

        /// <summary>
        /// Gets the remove action status
        /// </summary>
        public override bool IsRemoveActionEnable => !IsConnected && !IsActive;

        /// <summary>
        /// Returns true if the probe is on hard probe mode
        /// </summary>
        public bool IsOnHardProbeMode
        {
            // Requires the base ProbeModel to be a DataModels.Probe.ProbeModel; any other type
            // makes this cast throw InvalidCastException.
            get => ((DataModels.Probe.ProbeModel) ProbeModel).IsOnHardProbeMode;
            protected set
            {
                ((DataModels.Probe.ProbeModel) ProbeModel).IsOnHardProbeMode = value;
                // Raises a change notification so bound controls re-read the mode after every
                // write, including the writes on failure paths.
                NotifyOfPropertyChange(nameof(IsOnHardProbeMode));
            }
        }

        /// <summary>
        /// Returns true if the probe can use the hard probe mode
        /// </summary>
        public bool IsHardProbeModeAvailable => DeviceType != GarroDex.Interfaces.GarroDexModel.SO5R00
                                                && DeviceType != GarroDex.Interfaces.GarroDexModel.SO6R00
                                                && DeviceType != GarroDex.Interfaces.GarroDexModel.SO6R01
                                                && DeviceType != GarroDex.Interfaces.GarroDexModel.SO6R22
                                                && DeviceType != GarroDex.Interfaces.GarroDexModel.SO6R50;

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the iProbe mode
        /// </summary>
        public async Task UpdateIProbeMode(bool isOnHardProbeMode)
        {
            // Does nothing when the probe is already in the requested mode, which skips both the
            // manager call and the busy indicator.
            if(IsOnHardProbeMode == isOnHardProbeMode)
            {
                return;
            }

            BusyIndicatorService.ShowBusyIndicator();
            try
            {
                var result = await ProbesManager.UpdateIsIprobeOnHardProbeMode(ProbeModel, isOnHardProbeMode);
                if (result)
                {
                    // The mode is written to the model only after the manager reports success, and
                    // OnProbeChanged then notifies whatever listens for changes to this item.
                    IsOnHardProbeMode = isOnHardProbeMode;
                    OnProbeChanged();
                }
                else
                {
                    // Because of the early return, the opposite of the requested value equals the
                    // current value. The mode is therefore unchanged, and the notification makes
                    // bound controls show the mode that is still in effect.
                    IsOnHardProbeMode = !isOnHardProbeMode;
                    PromptManager.ShowPrompt(new Prompt(
                        Resources.MessageBox_OperationChangeIprobeMode_Fail,
                        Interfaces.PromptCategory.Error));
                }
            }
            catch (Exception exception)
            {
                // An exception is handled the same way as a failed result: the current mode is
                // kept and re-notified, then the exception message is shown.
                IsOnHardProbeMode = !isOnHardProbeMode;
                PromptManager.ShowPrompt(new Prompt(exception.Message, Interfaces.PromptCategory.Error));
            }
            finally
            {
                // Pairs with the ShowBusyIndicator call above and runs on every path after it.
                BusyIndicatorService.HideBusyIndicator();
            }
        }

        #endregion
    }
}
