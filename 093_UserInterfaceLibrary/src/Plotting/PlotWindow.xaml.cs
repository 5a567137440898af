/*
 * Window version of the plot control; it hands its WinForms host to an IChartViewModel DataContext
 * whenever the DataContext changes.
 */
using System.Windows;

namespace UserInterfaceLibrary.Plotting
{
    /// <summary>
    /// Interaction logic for PlotWindow.xaml
    /// </summary>
    public partial class PlotWindow : Window
    {
        public PlotWindow()
        {
            this.InitializeComponent();

            this.DataContextChanged += LinePlotWindow_DataContextChanged;
        }

        /// <summary>
        /// Runs on each DataContext change, so a replacement view model also receives the host.
        /// </summary>
        private void LinePlotWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is IChartViewModel vm)
            {
                vm.WinFormsHost = this.winFormsHost;
            }
        }
    }
}
