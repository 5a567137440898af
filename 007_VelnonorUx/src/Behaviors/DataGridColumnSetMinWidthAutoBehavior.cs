/*
 * An attached behavior that, once turned on for a DataGrid, ties each fixed-width column's
 * MinWidth to its own ActualWidth. A column can then widen but not be made narrower than it has
 * been rendered. Setting the property to true subscribes to Loaded. The Loaded handler
 * unsubscribes itself and binds every column present at that moment, except star-sized ones.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Velnonor.Ux.Behaviors
{
    [ExcludeFromCodeCoverage]
    public class DataGridColumnSetMinWidthAutoBehavior
    {
        public static readonly DependencyProperty SetColumnsMinWidthAutoProperty =
            DependencyProperty.RegisterAttached(
                                                "SetColumnsMinWidthAuto",
                                                typeof(bool),
                                                typeof(DataGridColumnSetMinWidthAutoBehavior),
                                                new PropertyMetadata(false, OnSetColumnsMinWidthAuto)
                                               );

        public static bool GetSetColumnsMinWidthAuto(DependencyObject obj) => (bool)obj.GetValue(SetColumnsMinWidthAutoProperty);

        public static void SetSetColumnsMinWidthAuto(DependencyObject obj, bool value) => obj.SetValue(SetColumnsMinWidthAutoProperty, value);

        private static void OnSetColumnsMinWidthAuto(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Setting the property to false returns here and does not remove bindings already
            // made.
            if (!(bool)e.NewValue)
            {
                return;
            }
            ((DataGrid)sender).Loaded += dataGrid_Loaded;
        }

        private static void dataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            var dataGrid = (DataGrid)sender;
            // Runs once per true setting; columns added to the grid after this first Loaded get no
            // binding.
            dataGrid.Loaded -= dataGrid_Loaded;

            foreach (DataGridColumn column in dataGrid.Columns)
            {
                // Star-sized columns keep their own MinWidth.
                if (column.Width.IsStar)
                {
                    continue;
                }
                // A one-way binding from the column to itself: when the column renders wider,
                // MinWidth follows, and since width can't drop below MinWidth, the width only
                // ratchets up.
                var sizeBinding = new Binding("ActualWidth")
                {
                    Source = column,
                    Mode = BindingMode.OneWay
                };
                BindingOperations.SetBinding(column, DataGridColumn.MinWidthProperty, sizeBinding);
            }
        }
    }
}
