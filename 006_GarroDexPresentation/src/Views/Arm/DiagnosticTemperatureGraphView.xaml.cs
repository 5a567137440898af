using System.Windows.Controls;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.ViewModels.Arm;

namespace GarroDex.Presentation.Views.Arm
{
    public partial class DiagnosticTemperatureGraphView : UserControl
    {
        public DiagnosticTemperatureGraphView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A time range the user picks reloads the graph for it; the first selection, which the
        /// binding makes, does not.
        /// </summary>
        private void OnElapsedTimeRangeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 && e.AddedItems.Count > 0)
            {
                (DataContext as DiagnosticTemperatureGraphViewModel)?.ElapsedTimeRangeChanged((ElapsedTimeRangeEnum)e.AddedItems[0]);
            }
        }
    }
}
