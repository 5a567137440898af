using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Services;

namespace GarroDex.Presentation.ViewModels.Probe
{
    /// <summary>
    /// View model for intelligent probe device
    /// </summary>
    public class IntelligentProbeViewModel : ProbeViewModel
    {
        public IntelligentProbeViewModel(IPromptManager promptManager, IValidationManager validationManager, IDeviceManager deviceManager, 
            IViewModelsFactory viewModelFactory, IFileManager fileManager, IProbesManager probesManager) 
            : base(promptManager, validationManager, deviceManager, viewModelFactory, fileManager, probesManager)
        {
        }

        /// <summary>
        /// Is this device connected
        /// </summary>
        public override bool IsConnected
        {
            // Connection state is kept on CurrentModel, so this view model holds no copy of it.
            get => CurrentModel.IsConnected;
            set
            {
                CurrentModel.IsConnected = value;

                //Notify of changes
                NotifyOfPropertyChange(() => IsConnected);
                // IsEditable depends on the connection, so the view must re-read it whenever the
                // connection changes.
                NotifyOfPropertyChange(() => IsEditable);
            }
        }
        
        /// <summary>
        /// Similar to IsConnected but has additional restrictions to prevent editing while scanning and removed
        /// </summary>
        public override bool IsEditable => CurrentModel.IsConnected && CurrentModel.IsCustomizableIProbe && CurrentModel.IsProbeActive;
        
    }
}
