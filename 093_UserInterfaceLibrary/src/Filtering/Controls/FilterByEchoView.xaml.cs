/*
 * WPF control for the echo filter; the constructor sets its own view model as DataContext, which
 * FilterViewModel exposes.
 */
using System.Windows.Controls;

namespace UserInterfaceLibrary.Filtering.Controls;

/// <summary>
/// Interaction logic for FilterByEchoView.xaml
/// </summary>
[UILibFilteringMethodologyControl("FILTER_BY_ECHO")]
public partial class FilterByEchoView : UserControl, IFilterControl
{
    /// <inheritdoc/>
    public IFilterViewModel? FilterViewModel => DataContext as IFilterViewModel;

    public FilterByEchoView()
    {
        InitializeComponent();
        // FilterViewModel reads this back and yields null if DataContext later changes type.
        DataContext = new FilterByEchoViewModel();
    }
}
