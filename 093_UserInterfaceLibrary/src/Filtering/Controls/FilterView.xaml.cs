/*
 * Displays an existing point filter by wrapping it in a FilterViewModel that becomes the control's
 * DataContext.
 */
using System.Windows.Controls;

using PointsLib.Filtering;

namespace UserInterfaceLibrary.Filtering.Controls
{
    /// <summary>
    /// Interaction logic for FilterView.xaml
    /// </summary>
    public partial class FilterView : UserControl
    {
        public FilterView(IPointFilter filter)
        {
            InitializeComponent();
            DataContext = new FilterViewModel(filter);
        }
    }
}
