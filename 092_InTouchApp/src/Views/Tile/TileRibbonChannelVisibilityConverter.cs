/*
 * Shows the tile ribbon only for a named channel that is not the stable one.
 */
#region

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion

namespace InTouch.App.Views.Tile
{
    public class TileRibbonChannelVisibilityConverter : IValueConverter
    {
        #region Intrinsic

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var channelName = value?.ToString();
            // Null and ChannelConventions.Stable give Hidden rather than Collapsed, so the ribbon
            // keeps its space in the layout.
            return channelName is not null && channelName != ChannelConventions.Stable ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
