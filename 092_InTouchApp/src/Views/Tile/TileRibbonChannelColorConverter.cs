/*
 * Maps a channel name to a solid brush using the color stored for that name in
 * ChannelConventions.Colors.
 */
#region

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

#endregion

namespace InTouch.App.Views.Tile
{
    public class TileRibbonChannelColorConverter : IValueConverter
    {
        #region Intrinsic

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var channelName = value?.ToString();

            // A null value yields no brush; any other value is turned to text with ToString before
            // the lookup.
            return channelName is not null
                ? new SolidColorBrush(ChannelConventions.Colors[channelName])
                : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
