/*
 * User control tagged with the range filtering methodology. It creates its own
 * FilterByRangeViewModel as DataContext and exposes it through IFilterViewModel. FilterViewModel
 * returns null if the DataContext is later replaced by anything else.
 */
using PointsLib.Filtering;

using System.Windows.Controls;
using System.Windows.Markup;

using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.Filtering.Controls
{
    /// <summary>
    /// Interaction logic for FilterByRangeView.xaml
    /// </summary>
    [UILibFilteringMethodologyControl(nameof(FilteringMethodology.FILTER_BY_RANGE))]
    public partial class FilterByRangeView : UserControl, IFilterControl
    {
        public IFilterViewModel FilterViewModel { get { return DataContext as IFilterViewModel; } }

        public FilterByRangeView()
        {
            InitializeComponent();
            DataContext = new FilterByRangeViewModel();
        }
    }
}
