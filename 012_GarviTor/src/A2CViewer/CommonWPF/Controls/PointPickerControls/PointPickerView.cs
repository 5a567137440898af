/*
 * Shows points in a data grid with five columns that it builds itself and binds to the row items'
 * ID, XYZ.X, XYZ.Y, XYZ.Z and Include. Each Can* dependency property forwards its value to the
 * matching DataGrid setting through a change callback. Because those callbacks fire only when a
 * value changes, the constructor sets the grid's own flags to the same defaults. Adding rows is
 * always off.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GarviTor.A2CViewer.CommonWPF.Controls.PointPickerControls;

/// <summary>
/// Grid of points (<see cref="DataObjects.PointProcessingInformation"/>): ID, X, Y, Z and an Include tick.
/// Only the tick is editable; CanDelete/CanEdit/CanReorder/CanSort switch the grid's user actions.
/// </summary>
public class PointPickerView : DataGrid
{
    /// <summary>
    /// The callback copies the new value onto DataGrid.CanUserDeleteRows; the default of false
    /// matches what the constructor sets.
    /// </summary>
    public static readonly DependencyProperty CanDeleteProperty = DependencyProperty.Register(nameof(CanDelete),
        typeof(bool), typeof(PointPickerView), new PropertyMetadata(false, (d, e) => ((DataGrid)d).CanUserDeleteRows = (bool)e.NewValue));

    /// <summary>
    /// CanEdit is inverted into IsReadOnly. Setting it to false locks the Include column too, while
    /// true leaves only Include editable, because the other columns are read-only.
    /// </summary>
    public static readonly DependencyProperty CanEditProperty = DependencyProperty.Register(nameof(CanEdit),
        typeof(bool), typeof(PointPickerView), new PropertyMetadata(true, (d, e) => ((DataGrid)d).IsReadOnly = !(bool)e.NewValue));

    public static readonly DependencyProperty CanReorderProperty = DependencyProperty.Register(nameof(CanReorder),
        typeof(bool), typeof(PointPickerView), new PropertyMetadata(false, (d, e) => ((DataGrid)d).CanUserReorderColumns = (bool)e.NewValue));

    public static readonly DependencyProperty CanSortProperty = DependencyProperty.Register(nameof(CanSort),
        typeof(bool), typeof(PointPickerView), new PropertyMetadata(false, (d, e) => ((DataGrid)d).CanUserSortColumns = (bool)e.NewValue));

    public bool CanDelete { get => (bool)GetValue(CanDeleteProperty); set => SetValue(CanDeleteProperty, value); }
    public bool CanEdit { get => (bool)GetValue(CanEditProperty); set => SetValue(CanEditProperty, value); }
    public bool CanReorder { get => (bool)GetValue(CanReorderProperty); set => SetValue(CanReorderProperty, value); }
    public bool CanSort { get => (bool)GetValue(CanSortProperty); set => SetValue(CanSortProperty, value); }

    public PointPickerView()
    {
        AutoGenerateColumns = false;
        // No property turns row adding back on, so users can never add rows.
        CanUserAddRows = false;
        CanUserDeleteRows = false;
        CanUserReorderColumns = false;
        CanUserSortColumns = false;
        Columns.Add(new DataGridTextColumn { Header = "ID", Binding = new Binding("ID"), IsReadOnly = true });
        // The "0.000" format rounds to three decimals, so 1.23456 is shown as "1.235".
        Columns.Add(new DataGridTextColumn { Header = "X", Binding = new Binding("XYZ.X") { StringFormat = "0.000" }, IsReadOnly = true });
        Columns.Add(new DataGridTextColumn { Header = "Y", Binding = new Binding("XYZ.Y") { StringFormat = "0.000" }, IsReadOnly = true });
        Columns.Add(new DataGridTextColumn { Header = "Z", Binding = new Binding("XYZ.Z") { StringFormat = "0.000" }, IsReadOnly = true });
        Columns.Add(new DataGridCheckBoxColumn
        {
            Header = "Include",
            Binding = new Binding("Include") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }
        });
    }
}
