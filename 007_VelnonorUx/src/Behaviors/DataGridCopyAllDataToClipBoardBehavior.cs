/*
 * An attached behavior for a Button that copies the whole contents of a DataGrid, headers
 * included, to the clipboard when the button is clicked. IsBehaviourActive subscribes or
 * unsubscribes the Click handler. The DataGrid attached property, set on the same button, names
 * the grid to copy.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velnonor.Ux.Behaviors
{
    [ExcludeFromCodeCoverage]
    public class DataGridCopyAllDataToClipBoardBehavior
    {
        public static readonly DependencyProperty IsBehaviourActiveProperty =
            DependencyProperty.RegisterAttached("IsBehaviourActive", typeof(bool), typeof(DataGridCopyAllDataToClipBoardBehavior), new PropertyMetadata(false, PropertyChangedCallback));

        public static bool GetIsBehaviourActive(DependencyObject obj) => (bool)obj.GetValue(IsBehaviourActiveProperty);

        public static void SetIsBehaviourActive(DependencyObject obj, bool value) => obj.SetValue(IsBehaviourActiveProperty, value);

        /// <summary>
        /// Read from the clicked button, not from the grid, so each button can point at a different
        /// grid.
        /// </summary>
        public static readonly DependencyProperty DataGridProperty =
            DependencyProperty.RegisterAttached("DataGrid", typeof(DataGrid), typeof(DataGridCopyAllDataToClipBoardBehavior), new PropertyMetadata(null));

        public static DataGrid GetDataGrid(DependencyObject obj) => (DataGrid)obj.GetValue(DataGridProperty);

        public static void SetDataGrid(DependencyObject obj, DataGrid value) => obj.SetValue(DataGridProperty, value);

        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Only Button elements react; on any other element the property has no effect.
            if (!(dependencyObject is Button currentBtn))
            {
                return;
            }

            // A value that is not a bool becomes null and takes the else branch; removing a
            // handler that was never added does nothing.
            var isActive = dependencyPropertyChangedEventArgs.NewValue as bool?;
            if (isActive.HasValue && isActive.Value)
            {
                currentBtn.Click += currentBtn_Click;
            }
            else
            {
                currentBtn.Click -= currentBtn_Click;
            }
        }

        private static void currentBtn_Click(object sender, RoutedEventArgs e)
        {
            var datagrid = GetDataGrid(sender as DependencyObject);
            // A button with no DataGrid set ignores the click.
            if (datagrid == null)
            {
                return;
            }

            // Copy works on the selection, so every cell is selected first; the copy mode stays
            // IncludeHeader after the click.
            datagrid.SelectAllCells();
            datagrid.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
            ApplicationCommands.Copy.Execute(null, datagrid);
            // Clears all selection afterwards, including any cells the user had selected before
            // clicking.
            datagrid.UnselectAllCells();
        }
    }
}
