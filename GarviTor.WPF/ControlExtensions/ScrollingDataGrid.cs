using System.Windows.Controls;

namespace GarviTor.WPF.ControlExtensions
{
    /// <summary>
    /// Data grid that scrolls its selected row into view whenever the selection changes.
    /// </summary>
    public class ScrollingDataGrid : DataGrid
    {
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem != null)
                ScrollIntoView(SelectedItem);
        }
    }
}
