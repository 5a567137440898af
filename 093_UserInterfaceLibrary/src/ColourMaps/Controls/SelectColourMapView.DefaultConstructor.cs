/*
 * Code-behind for a WPF user control. It loads its XAML and exposes its DataContext as a
 * SelectColourMapViewModel, or null when the DataContext is any other type.
 */
using System.Windows;
using System.Windows.Controls;

namespace UserInterfaceLibrary.ColourMaps.Controls
{
    /// <summary>
    /// Interaction logic for SelectColourMapView.xaml
    /// </summary>
    public partial class SelectColourMapView : UserControl
    {
        public SelectColourMapView()
        {
            InitializeComponent();
        }
        public SelectColourMapViewModel ViewModel { get { return DataContext as SelectColourMapViewModel; } }
    }
}
