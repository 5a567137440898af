/*
 * User control tagged with the reflectance filtering methodology. It creates its own
 * FilterByReflectanceViewModel as DataContext. FilterViewModel returns null if the DataContext is
 * replaced by something that is not an IFilterViewModel.
 */
using PointsLib.Filtering;

using System.Windows.Controls;

using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.Filtering.Controls
{
    /// <summary>
    /// Interaction logic for FilterByReflectanceView.xaml
    /// </summary>
    [UILibFilteringMethodologyControl(nameof(FilteringMethodology.FILTER_BY_REFLECTANCE))]
    public partial class FilterByReflectanceView : UserControl, IFilterControl
    {
        public IFilterViewModel FilterViewModel { get { return DataContext as IFilterViewModel; } }

        public FilterByReflectanceView()
        {
            InitializeComponent();
            DataContext = new FilterByReflectanceViewModel();
        }
    }
}
