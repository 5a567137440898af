using System.Windows.Controls;

namespace UserInterfaceLibrary.Filtering;

/// <summary>
/// Interaction logic for FilteringControl.xaml
/// </summary>
public partial class FilteringControl : UserControl
{
    /// <summary>
    /// The DataContext is assigned by the window that creates this control.
    /// </summary>
    public FilteringControl()
    {
        InitializeComponent();
    }
}
