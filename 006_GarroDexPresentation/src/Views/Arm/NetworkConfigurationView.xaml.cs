using System.Windows;
using System.Windows.Controls;
using GarroDex.Presentation.ViewModels.Arm;

namespace GarroDex.Presentation.Views.Arm
{
    /// <summary>
    /// Each mode's check box asks the arm to turn the mode on or off; the box follows the model,
    /// which keeps the old state when the arm refuses.
    /// </summary>
    public partial class NetworkConfigurationView : UserControl
    {
        public NetworkConfigurationView()
        {
            InitializeComponent();
        }

        private NetworkConfigurationViewModel Model => DataContext as NetworkConfigurationViewModel;

        private static bool IsChecked(object sender) => ((CheckBox)sender).IsChecked == true;

        private async void OnBluetoothClick(object sender, RoutedEventArgs e)
        {
            if (Model != null)
            {
                await Model.UpdateBluetoothState(IsChecked(sender));
            }
        }

        private async void OnWifiClientModeClick(object sender, RoutedEventArgs e)
        {
            if (Model != null)
            {
                await Model.UpdateWifiClientMode(IsChecked(sender));
            }
        }

        private async void OnWifiApModeClick(object sender, RoutedEventArgs e)
        {
            if (Model != null)
            {
                await Model.UpdateWifiApModeState(IsChecked(sender));
            }
        }
    }
}
