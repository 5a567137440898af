using System;

namespace GarviTor.Utilities.WPF.ViewModels
{
    /// <summary>
    /// Information text of one screen; every set calls the update action given on construction.
    /// </summary>
    public class InformationSettings
    {
        private readonly Action m_InformationSettingsUpdated;
        private string m_InformationText = "";

        public InformationSettings(Action informationSettingsUpdated)
        {
            m_InformationSettingsUpdated = informationSettingsUpdated;
        }

        public string InformationText
        {
            get => m_InformationText;
            set
            {
                m_InformationText = value;
                m_InformationSettingsUpdated?.Invoke();
            }
        }
    }
}
