/*
 * Laser line probe view model for LaserLineV1ProbeModel that adds a MaxPixel readout on top of the
 * shared base behaviour and refreshes it each time the device manager reports a scan-arm update.
 */
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Services;
using Caliburn.Micro;

namespace GarroDex.Presentation.ViewModels.Probe
{
    public class LaserLineV1ProbeViewModel : LaserLineBaseProbeViewModel<LaserLineV1ProbeModel>
    {
        #region Constructors

        public LaserLineV1ProbeViewModel(IPromptManager promptManager, IValidationManager validationManager, IDeviceManager deviceManager, IViewModelsFactory viewModelFactory, IFileManager fileManager, IProbesManager probesManager, IBusyIndicatorService busyIndicatorService, IEventAggregator eventAggregator, ILlpManager llpManager)
            : base(promptManager, validationManager, deviceManager, viewModelFactory, fileManager, probesManager, busyIndicatorService, eventAggregator, llpManager)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Null while InformationModel is null; it has no setter, so bindings pick up new values
        /// through the notification in the update handler below.
        /// </summary>
        public int? MaxPixel => InformationModel?.MaxPixel;

        #endregion Properties

        #region PrivateMethods

        protected override void DeviceManagerOnLlpScanArmUpdate(object sender, EventArgs<ILaserLineProbeUpdate> e)
        {
            // Base handling runs first, then MaxPixel is announced so the view re-reads it after
            // the base update.
            base.DeviceManagerOnLlpScanArmUpdate(sender, e);

            NotifyOfPropertyChange<int?>(() => MaxPixel);
        }

        #endregion PrivateMethods
    }
}
