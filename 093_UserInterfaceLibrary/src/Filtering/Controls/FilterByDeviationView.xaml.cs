/*
 * WPF control for the deviation filter; the constructor sets its own view model as DataContext,
 * which FilterViewModel exposes to callers.
 */
using System.Windows.Controls;

namespace UserInterfaceLibrary.Filtering.Controls;

/// <summary>
/// Interaction logic for FilterByDeviationView.xaml
/// </summary>
[UILibFilteringMethodologyControl("FILTER_BY_DEVIATION")]
public partial class FilterByDeviationView : UserControl, IFilterControl
{
    /// <summary>
    /// Null whenever DataContext is replaced by an object that is not an IFilterViewModel.
    /// </summary>
    public IFilterViewModel? FilterViewModel => DataContext as IFilterViewModel;

    public FilterByDeviationView()
    {
        InitializeComponent();
        DataContext = new FilterByDeviationViewModel();
    }
}
