using System.Windows.Controls;
using GarroDex.Presentation.ViewModels.Probe;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class ProbeCompensationLogView : UserControl
    {
        public ProbeCompensationLogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The rows the user selects go to the model, which decides from them what can be deleted
        /// or set active.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as ProbeCompensationLogViewModel)?.SelectedCompensationItemsChanged(((ListView)sender).SelectedItems);
        }
    }
}
