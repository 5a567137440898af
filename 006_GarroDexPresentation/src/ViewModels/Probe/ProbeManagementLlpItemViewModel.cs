namespace GarroDex.Presentation.ViewModels.Probe
{
    using Caliburn.Micro;



    using Velnonor.Ux.DataModels;

    using GarroDex.Interfaces;

    using DataModels.Probe;
    using DataModels.Prompts;

    using Interfaces;

    using Properties;

    using Services;


    using Views;

    /// <summary>
    /// Probe management viewmodel
    /// </summary>
    public class ProbeManagementLlpItemViewModel : ProbeManagementProbeItemViewModel
    {
        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="probesManager"></param>
        /// <param name="promptManager"></param>
        /// <param name="busyIndicatorService"></param>
        /// <param name="eventAggregator"></param>
        public ProbeManagementLlpItemViewModel(IProbesManager probesManager, IPromptManager promptManager, IBusyIndicatorService busyIndicatorService, IEventAggregator eventAggregator)
            : base(probesManager, promptManager, busyIndicatorService, eventAggregator)
        {
            
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns True if the probe is connected
        /// </summary>
        public bool IsConnected => ProbeModel.IsConnected;

        /// <summary>
        /// Gets the remove action status
        /// </summary>
        public override bool IsRemoveActionEnable => !IsConnected && !IsActive;

        #endregion
    }
}
