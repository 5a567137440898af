using System.Windows.Controls;
using GarroDex.Presentation.ViewModels.Arm;

namespace GarroDex.Presentation.Views.Arm
{
    public partial class HardwareConfigurationView : UserControl
    {
        public HardwareConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A back button setting the user picks goes to the arm through the model's command; the
        /// first selection, which the binding makes, does not.
        /// </summary>
        private void OnBackButtonSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 && e.AddedItems.Count > 0)
            {
                (DataContext as HardwareConfigurationViewModel)?.BackButtonChangedCommand.Execute(e.AddedItems[0]);
            }
        }
    }
}
