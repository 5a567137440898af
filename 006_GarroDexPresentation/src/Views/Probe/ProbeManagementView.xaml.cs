using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GarroDex.Presentation.ViewModels.Probe;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class ProbeManagementView : UserControl
    {
        public ProbeManagementView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A button of a probe in the list runs the action of that probe it is named after, as the
        /// screen's own buttons do. The plain list has no removal animation, so a removal the
        /// probe has started is finished at once.
        /// </summary>
        private async void OnProbeItemAction(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            if (!(button.DataContext is ProbeManagementProbeItemViewModel item))
            {
                return;
            }

            if (item.GetType().GetMethod(button.Name, Type.EmptyTypes)?.Invoke(item, null) is Task action)
            {
                await action;
            }

            if (button.Name == nameof(item.ConfirmRemoveProbeAction) && item.StartRemoveAnimation)
            {
                item.RemoveProbeAnimationFinished();
            }
        }

        /// <summary>
        /// The intelligent probe's mode the user picks goes to the arm; the box follows the probe,
        /// which keeps its old mode when the arm refuses.
        /// </summary>
        private async void OnHardProbeModeClick(object sender, RoutedEventArgs e)
        {
            var box = (CheckBox)sender;
            if (box.DataContext is ProbeManagementIProbeItemViewModel item)
            {
                await item.UpdateIProbeMode(box.IsChecked == true);
            }
        }
    }
}
