/*
 * Code-behind for a WPF user control. It loads its XAML and exposes its DataContext as a
 * SelectConfigurableColourMapViewModel, or null when the DataContext is any other type.
 */
using System.Windows.Controls;

namespace UserInterfaceLibrary.ColourMaps.Controls
{
    /// <summary>
    /// Interaction logic for SelectConfigurableColourMapView.xaml
    /// </summary>
    public partial class SelectConfigurableColourMapView : UserControl
    {
        public SelectConfigurableColourMapView()
        {
            InitializeComponent();
        }

        public SelectConfigurableColourMapViewModel ViewModel { get { return DataContext as SelectConfigurableColourMapViewModel; } }
    }
}
