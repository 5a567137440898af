using System.Windows;
using System.Windows.Controls;
using GarroDex.Presentation.ViewModels.Arm;

namespace GarroDex.Presentation.Views.Arm
{
    /// <summary>
    /// The encryption and password format the user picks go through the model's commands, and the
    /// DHCP check box through UpdateIsDhcpEnable, so that the model applies its rules; the first
    /// selections, which the bindings make, do not.
    /// </summary>
    public partial class WirelessApNetworkConfigView : UserControl
    {
        public WirelessApNetworkConfigView()
        {
            InitializeComponent();
        }

        private WirelessApNetworkConfigViewModel Model => DataContext as WirelessApNetworkConfigViewModel;

        private void OnEncryptionTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 && e.AddedItems.Count > 0)
            {
                Model?.EncryptionTypeChangedCommand.Execute(e.AddedItems[0]);
            }
        }

        private void OnPasswordFormatSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 && e.AddedItems.Count > 0)
            {
                Model?.PasswordFormatChangedCommand.Execute(e.AddedItems[0]);
            }
        }

        private void OnDhcpClick(object sender, RoutedEventArgs e)
        {
            Model?.UpdateIsDhcpEnable(((CheckBox)sender).IsChecked == true);
        }
    }
}
