/*
 * Grid that hides the row of each collapsed Expander child (Up/Down expanders) or its column
 * (Left/Right) by sizing it to zero, and gives back a remembered star size on expanding.
 * OnChildDesiredSizeChanged saves and restores sizes as an Expander toggles, and ArrangeOverride
 * zeroes collapsed tracks again on every arrange. Whenever definitions exist, an Expander's
 * Grid.Row or Grid.Column must index a defined track.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace UserInterfaceLibrary.CustomWPFControls
{
    public class ExpanderGrid : Grid
    {
        /// <summary>
        /// The size each Expander's row or column had before it was last collapsed, keyed by the
        /// Expander. Only the numeric Value is kept, not its unit.
        /// </summary>
        readonly Dictionary<UIElement, double> m_ElementSizes;
        public ExpanderGrid()
        {
            m_ElementSizes = [];
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Lazy query that runs in the foreach below, so it sees the children and their
            // IsExpanded states at arrange time.
            var expanders = from UIElement child in Children
                            let expander = child as Expander
                            where expander is Expander && expander.IsExpanded == false
                            select expander;

            foreach (var expander in expanders)
            {
                if (expander!.ExpandDirection == ExpandDirection.Down ||
                    expander.ExpandDirection == ExpandDirection.Up)
                {
                    var rowIndex = GetRow(expander);

                    if (RowDefinitions.Any())
                    {
                        // Runs on every arrange, so a collapsed track stays at zero whatever size
                        // the definition held. The size to restore lives in m_ElementSizes.
                        RowDefinitions[rowIndex].Height = new GridLength(0, GridUnitType.Pixel);
                    }
                }
                else
                {
                    var columnIndex = GetColumn(expander);

                    if (ColumnDefinitions.Any())
                    {
                        ColumnDefinitions[columnIndex].Width = new GridLength(0, GridUnitType.Pixel);
                    }
                }
            }

            return base.ArrangeOverride(arrangeSize);
        }

        protected override void OnChildDesiredSizeChanged(UIElement child)
        {
            if (child is Expander expander)
            {
                bool isRow = expander.ExpandDirection == ExpandDirection.Down ||
                             expander.ExpandDirection == ExpandDirection.Up;
                int rowIndex = GetRow(expander);
                int colIndex = GetColumn(expander);
                if (expander.IsExpanded)
                {
                    if (!m_ElementSizes.TryGetValue(child, out double size))
                    {
                        // An Expander with no saved size comes back as 1*. A saved 2 gives 2*, and
                        // a row that was 200 pixels comes back as 200*, because only the Value was
                        // saved.
                        size = 1.0;
                    }
                    GridLength desiredSize = new GridLength(size, GridUnitType.Star);
                    if (isRow && RowDefinitions.Any())
                    {
                        RowDefinitions[rowIndex].Height = desiredSize;
                    }
                    else if (!isRow && ColumnDefinitions.Any())
                    {
                        ColumnDefinitions[colIndex].Width = desiredSize;
                    }
                }
                else
                {
                    var desiredSize = new GridLength(0);
                    if (isRow && RowDefinitions.Any())
                    {
                        // Saving is skipped when the track is already zero, as after an arrange
                        // pass has zeroed it. This keeps a repeated collapse from overwriting the
                        // remembered size with 0.
                        if (RowDefinitions[rowIndex].Height.Value != 0)
                            m_ElementSizes[child] = RowDefinitions[rowIndex].Height.Value;
                        RowDefinitions[rowIndex].Height = desiredSize;
                    }
                    else if (!isRow && ColumnDefinitions.Any())
                    {
                        if (ColumnDefinitions[colIndex].Width.Value != 0)
                            m_ElementSizes[child] = ColumnDefinitions[colIndex].Width.Value;
                        ColumnDefinitions[colIndex].Width = desiredSize;
                    }
                }
            }
            base.OnChildDesiredSizeChanged(child);
        }
    }

}
