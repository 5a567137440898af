/*
 * Code-behind for a plot user control that gives its WinForms host element to whichever chart view
 * model becomes its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace UserInterfaceLibrary.Plotting
{
    /// <summary>
    /// Interaction logic for PlotControl.xaml
    /// </summary>
    public partial class PlotControl : UserControl
    {
        public PlotControl()
        {
            this.InitializeComponent();

            this.DataContextChanged += LinePlotControl_DataContextChanged;
        }

        /// <summary>
        /// Any other DataContext type is ignored, and the previous view model keeps the host
        /// reference it was given.
        /// </summary>
        private void LinePlotControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is IChartViewModel vm)
            {
                vm.WinFormsHost = this.winFormsHost;
            }
        }
    }
}
