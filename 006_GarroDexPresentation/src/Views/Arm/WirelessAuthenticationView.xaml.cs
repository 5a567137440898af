using System.Windows.Controls;
using GarroDex.Presentation.ViewModels.Arm;

namespace GarroDex.Presentation.Views.Arm
{
    /// <summary>
    /// The security protocol and password format the user picks go through the model's commands;
    /// the first selections, which the bindings make, do not.
    /// </summary>
    public partial class WirelessAuthenticationView : UserControl
    {
        public WirelessAuthenticationView()
        {
            InitializeComponent();
        }

        private WirelessAuthenticationViewModel Model => DataContext as WirelessAuthenticationViewModel;

        private void OnSecurityProtocolSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 && e.AddedItems.Count > 0)
            {
                Model?.SecurityProtocolChangedCommand.Execute(e.AddedItems[0]);
            }
        }

        private void OnPasswordFormatSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 && e.AddedItems.Count > 0)
            {
                Model?.PasswordFormatChangedCommand.Execute(e.AddedItems[0]);
            }
        }
    }
}
