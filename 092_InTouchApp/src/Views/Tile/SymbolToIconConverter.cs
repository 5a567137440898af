/*
 * One-way converter turning a Symbol value into a new SymbolIcon for display.
 */
#region

using System;
using System.Globalization;
using System.Windows.Data;

using VELNONOR.Presentation.Controls.Symbols;

#endregion

namespace InTouch.App.Views.Tile
{
    public class SymbolToIconConverter : IValueConverter
    {
        #region Intrinsic

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Symbol symbol)
            {
                return new SymbolIcon(symbol);
            }

            // Null or any non-Symbol value gives null, leaving the target empty.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is unsupported, so bindings must be one-way.
            throw new NotSupportedException();
        }

        #endregion
    }
}
