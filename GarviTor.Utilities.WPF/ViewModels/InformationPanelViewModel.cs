using GarviTor.WPF.MVVMComponents;

namespace GarviTor.Utilities.WPF.ViewModels
{
    /// <summary>
    /// View model of an information panel: shows the text of the active <see cref="InformationSettings"/>.
    /// </summary>
    public class InformationPanelViewModel : ViewModel
    {
        private InformationSettings m_ActiveInformationSettings;

        /// <summary>
        /// Setting it (again) re-reads the information text
        /// </summary>
        public InformationSettings ActiveInformationSettings
        {
            get => m_ActiveInformationSettings;
            set
            {
                m_ActiveInformationSettings = value;
                NotifyPropertyChanged(null);
            }
        }

        public string Information => ActiveInformationSettings?.InformationText ?? "";
    }
}
