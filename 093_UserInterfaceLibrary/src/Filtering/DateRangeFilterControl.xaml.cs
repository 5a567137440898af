using System.Windows.Controls;

namespace UserInterfaceLibrary.Filtering;

/// <summary>
/// Interaction logic for DateRangeFilterControl.xaml
/// </summary>
public partial class DateRangeFilterControl : UserControl
{
    /// <summary>
    /// The view model is not set here; the DataContext comes from the caller.
    /// </summary>
    public DateRangeFilterControl()
    {
        InitializeComponent();
    }
}
