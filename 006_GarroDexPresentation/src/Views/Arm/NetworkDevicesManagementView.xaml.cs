using System.Windows;
using System.Windows.Controls;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.ViewModels.Arm;

namespace GarroDex.Presentation.Views.Arm
{
    public partial class NetworkDevicesManagementView : UserControl
    {
        public NetworkDevicesManagementView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An adapter the user picks lists its devices (the model's SelectedAdapterChanged).
        /// </summary>
        private async void OnAdapterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && DataContext is NetworkDevicesManagementViewModel model)
            {
                await model.SelectedAdapterChanged((INetworkAdapter)e.AddedItems[0]);
            }
        }

        /// <summary>
        /// A device row's (or the selected adapter's) button calls the method of that row its Tag
        /// names, as the screen's buttons call the screen's methods by name; a check box passes its
        /// new state. A row without that method ignores the click.
        /// </summary>
        private void OnItemAction(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var item = element.DataContext;
            var method = item?.GetType().GetMethod((string)element.Tag);
            method?.Invoke(item, element is CheckBox checkBox ? new object[] { checkBox.IsChecked == true } : null);
        }
    }
}
