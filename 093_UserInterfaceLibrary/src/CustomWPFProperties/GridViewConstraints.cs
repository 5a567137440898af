/*
 * Attached property that keeps each column of a ListView's GridView at least MinColumnWidth wide.
 * Setting it on a ListView subscribes to Loaded. On load, every existing column is raised to the
 * minimum at once and checked again whenever its ActualWidth changes, so a later change that
 * leaves Width below the minimum is undone.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace UserInterfaceLibrary.CustomWPFProperties
{
    /// <summary>
    /// Constraints for GridView
    /// </summary>
    public static class GridViewConstraints
    {
        /// <summary>
        /// Set MinWidth for columns
        /// </summary>
        public static readonly DependencyProperty MinColumnWidthProperty =
            DependencyProperty.RegisterAttached(
                "MinColumnWidth",
                typeof(double),
                typeof(GridViewConstraints),
                new PropertyMetadata(75.0, (sender, events) =>
                {
                    // The callback runs only when a value is set, so the 75.0 default alone does
                    // nothing. On any element other than a ListView, the value is ignored.
                    if (sender is ListView listView)
                    {
                        listView.Loaded += (listViewSender, listViewEvent) =>
                        {
                            // View is checked at load time rather than when the property is set,
                            // so a GridView assigned before loading is still picked up.
                            if (listView.View is GridView gridView)
                            {
                                foreach (GridViewColumn column in gridView.Columns)
                                {
                                    SetMinWidth(listView, column);

                                    // width
                                    ((INotifyPropertyChanged)column).PropertyChanged += (columnSender, columnEvent) =>
                                    {
                                        // Only ActualWidth notifications check the minimum again.
                                        // The handler captures this column and this ListView.
                                        if (columnEvent.PropertyName == nameof(column.ActualWidth))
                                        {
                                            SetMinWidth(listView, column);
                                        }
                                    };
                                }
                            }
                        };
                    }
                }));

        // ----- public methods -----
        /// <summary>
        /// Get MinWidth from column
        /// </summary>
        /// <param name="obj">target</param>
        /// <returns>MinWidth</returns>
        public static double GetMinColumnWidth(DependencyObject obj) =>
            (double)obj.GetValue(MinColumnWidthProperty);

        /// <summary>
        /// Set MinWidth to column
        /// </summary>
        /// <param name="obj">target</param>
        /// <param name="value">value</param>
        public static void SetMinColumnWidth(DependencyObject obj, double value) =>
            obj.SetValue(MinColumnWidthProperty, value);

        // ----- private methods (static) -----
        /// <summary>
        /// Set MinWidth for column
        /// </summary>
        /// <param name="listView">target listview</param>
        /// <param name="column">target column</param>
        private static void SetMinWidth(ListView listView, GridViewColumn column)
        {
            // Reads the current value from the ListView each time, so later changes to
            // MinColumnWidth apply at the next check.
            var minWidth = (double)listView.GetValue(MinColumnWidthProperty);

            // A Width of 50 with a minimum of 75 becomes 75. An auto-sized column has Width NaN,
            // and NaN < 75 is false, so auto columns are left alone.
            if (column.Width < minWidth)
            {
                column.Width = minWidth;
            }
        }
    }

}
