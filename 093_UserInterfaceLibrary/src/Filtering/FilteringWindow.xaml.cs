using System.Windows;

namespace UserInterfaceLibrary.Filtering;

/// <summary>
/// Interaction logic for FilteringWindow.xaml
/// </summary>
public partial class FilteringWindow : Window
{
    /// <summary>
    /// FilteringControlFactory sets the DataContext of the inner filtering_control after
    /// construction.
    /// </summary>
    public FilteringWindow()
    {
        InitializeComponent();
    }
}
