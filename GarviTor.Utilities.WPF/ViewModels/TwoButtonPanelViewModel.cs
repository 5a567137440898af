/*
 * Exposes the six button properties of whichever TwoButtonSettings is active, so a view can bind
 * to fixed property names while the settings object behind them is swapped.
 */
using System.Windows;
using System.Windows.Input;
using GarviTor.WPF.MVVMComponents;

namespace GarviTor.Utilities.WPF.ViewModels
{
    /// <summary>
    /// View model of a two-button panel: shows the active <see cref="TwoButtonSettings"/>.
    /// </summary>
    public class TwoButtonPanelViewModel : ViewModel
    {
        private TwoButtonSettings m_ActiveButtonSettings;

        /// <summary>
        /// Setting it (again) re-reads every button property
        /// </summary>
        public TwoButtonSettings ActiveButtonSettings
        {
            get => m_ActiveButtonSettings;
            set
            {
                m_ActiveButtonSettings = value;
                // The six button properties below are derived and raise no notification of their
                // own. Passing null raises PropertyChanged with no property name, which WPF
                // bindings take as "all properties changed", so they are all read again.
                NotifyPropertyChanged(null);
            }
        }

        /// <summary>
        /// With no active settings, both texts are empty, both commands are null and both buttons
        /// are Hidden.
        /// </summary>
        public string Button1Text => ActiveButtonSettings?.Button1Text ?? "";
        public ICommand Button1Command => ActiveButtonSettings?.Button1Command;
        public Visibility Button1Visibility => ActiveButtonSettings?.Button1Visibility ?? Visibility.Hidden;
        public string Button2Text => ActiveButtonSettings?.Button2Text ?? "";
        public ICommand Button2Command => ActiveButtonSettings?.Button2Command;
        public Visibility Button2Visibility => ActiveButtonSettings?.Button2Visibility ?? Visibility.Hidden;
    }
}
