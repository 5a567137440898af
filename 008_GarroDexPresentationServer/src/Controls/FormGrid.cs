/*
 * Grid that arranges its children as a label/value form, with children alternating between a label
 * column and a value column and filling rows left to right. On each measure pass it rebuilds the
 * columns from the children's measured widths. It uses two columns when the widest label plus the
 * widest value fit the available width, and a single star column when they do not. It then
 * reassigns rows and cells, but only when the children or the column count have changed.
 * ChildMargin, when set, overrides the margin of every child, both when the property changes and
 * during layout.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;

namespace GarroDex.Presentation.Server.Controls
{
    [ExcludeFromCodeCoverage]
    public class FormGrid : Grid
    {
        /// <summary>
        /// All three properties share OnChildMarginChanged and force a re-measure, so
        /// CalculateColumns runs again after any change. The default NaN leaves labels uncapped,
        /// because every comparison with NaN is false.
        /// </summary>
        public static readonly DependencyProperty LabelColumnMinWidthProperty = DependencyProperty.Register("LabelColumnMinWidth", typeof(double), typeof(FormGrid), new FrameworkPropertyMetadata(Double.NaN, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure,
            OnChildMarginChanged));

        public double LabelColumnMinWidth
        {
            get { return (double)GetValue(LabelColumnMinWidthProperty); }
            set { SetValue(LabelColumnMinWidthProperty, value); }
        }

        /// <summary>
        /// Caps the width of each value-column child the same way, and NaN again means no cap.
        /// </summary>
        public static readonly DependencyProperty ValueColumnMinWidthProperty = DependencyProperty.Register("ValueColumnMinWidth", typeof(double), typeof(FormGrid), new FrameworkPropertyMetadata(Double.NaN, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure,
            OnChildMarginChanged));

        public double ValueColumnMinWidth
        {
            get { return (double)GetValue(ValueColumnMinWidthProperty); }
            set { SetValue(ValueColumnMinWidthProperty, value); }
        }

        public static readonly DependencyProperty ChildMarginProperty = DependencyProperty.Register("ChildMargin", typeof(Thickness?), typeof(FormGrid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure,
            OnChildMarginChanged));

        public Thickness? ChildMargin
        {
            get { return (Thickness?)GetValue(ChildMarginProperty); }
            set { SetValue(ChildMarginProperty, value); }
        }
        #region Constructor(s)
        [UsedImplicitly]
        public FormGrid()
        {
        }
        #endregion

        private static void OnChildMarginChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the properties are registered only on FormGrid.
            var grid = (FormGrid)dpo;

            // Apply ChildMargin to any current children
            foreach (UIElement child in grid.Children)
            {
                // When ChildMargin is null each child keeps its own margin.
                if (grid.ChildMargin.HasValue)
                {
                    child.SetValue(FrameworkElement.MarginProperty, grid.ChildMargin.Value);
                }
            }
        }

        /// <summary>
        /// Starts true so the first measure pass assigns rows and cells, and is set again whenever
        /// a visual child is added or removed.
        /// </summary>
        private bool _layoutInvalidated = true;

        /// <summary>
        /// Column count used by the last placement. A change, such as switching from two columns to
        /// one, forces PerformLayout to place the children again.
        /// </summary>
        private int _columnCount;

        /// <summary>
        /// Children at even positions (0, 2, ...) count as labels and odd ones as values. Widths
        /// include left and right margins and are capped by the column width properties. Example: a
        /// widest label of 120 and a widest value of 200 against a width of 300 give 320 &gt; 300,
        /// so one column.
        /// </summary>
        private void CalculateColumns(Size constraint)
        {
            var maxChildWidthCol1 = 0.0;
            var maxChildWidthCol2 = 0.0;

            ColumnDefinitions.Clear();

            var i = 0;
            foreach (FrameworkElement child in Children)
            {
                // Measured with the full constraint so that DesiredSize is current before it is
                // read.
                child.Measure(constraint);

                var isCol1 = (i % 2) == 0;

                var childWidth = child.DesiredSize.Width + child.Margin.Left + child.Margin.Right;
                if (isCol1)
                {
                    if (childWidth > LabelColumnMinWidth)
                    {
                        childWidth = LabelColumnMinWidth;
                    }

                    if (childWidth > maxChildWidthCol1)
                    {
                        maxChildWidthCol1 = childWidth;
                    }
                }
                else
                {
                    if (childWidth > ValueColumnMinWidth)
                    {
                        childWidth = ValueColumnMinWidth;
                    }

                    if (childWidth > maxChildWidthCol2)
                    {
                        maxChildWidthCol2 = childWidth;
                    }
                }

                i++;
            }

            // Exceeds width constraint?
            if (maxChildWidthCol1 + maxChildWidthCol2 > constraint.Width)
            {
                // Single column layout
                ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
            }
            else
            {
                // Two column layout
                ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
                ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
            }
        }

        private void PerformLayout()
        {
            if (!_layoutInvalidated && _columnCount == ColumnDefinitions.Count)
            {
                return;
            }

            _layoutInvalidated = false;

            // Guards the division below against zero columns.
            _columnCount = (ColumnDefinitions.Count == 0) ? 1 : ColumnDefinitions.Count;

            // Recalculate rows
            var spanTotal = 0;
            foreach (UIElement spanned in Children)
            {
                spanTotal += GetColumnSpan(spanned);
            }

            // Rows needed for the summed spans, rounded up: 5 children of span 1 in 2 columns give
            // ceil(2.5) = 3 rows.
            var count = (int)Math.Ceiling((double)spanTotal / _columnCount);

            // Add any rows to match children
            while (RowDefinitions.Count < count)
            {
                var row = new RowDefinition();
                RowDefinitions.Add(row);
            }

            // Remove any extra rows
            if (RowDefinitions.Count > count)
            {
                RowDefinitions.RemoveRange(count, RowDefinitions.Count - count);
            }

            var index = 0;
            foreach (UIElement child in Children)
            {
                // Cells fill row by row. Example: in two columns, index 3 gives row 1 and column
                // 1, and index advances by each child's span.
                var row = index / ColumnDefinitions.Count;

                SetRow(child, row);

                var col = index % ColumnDefinitions.Count;

                SetColumn(child, col);

                index += GetColumnSpan(child);

                // Apply ChildMargin to any new children
                if (ChildMargin.HasValue)
                {
                    child.SetValue(FrameworkElement.MarginProperty, ChildMargin.Value);
                }
            }
        }
        #region Framework methods

        /// <summary>
        /// Columns must be rebuilt first, because PerformLayout compares their count with
        /// _columnCount and divides by it. The base grid then measures the children in their new
        /// cells.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            CalculateColumns(constraint);
            PerformLayout();

            return base.MeasureOverride(constraint);
        }
        #endregion

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            _layoutInvalidated = true;
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }
    }
}
