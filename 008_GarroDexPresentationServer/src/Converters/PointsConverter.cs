/*
 * Converts a sequence of points into a new PointCollection for a polygon's Points binding, and
 * returns UnsetValue for anything else. As a markup extension it can be written inline in XAML,
 * where ProvideValue hands back this same converter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace GarroDex.Presentation.Server.Converters
{
    /// <summary>
    /// Turns a point array into the point collection a polygon draws.
    /// </summary>
    public class PointsConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-point value gives UnsetValue, which makes the binding use its fallback
            // value instead of clearing the points.
            return value is IEnumerable<Point> points ? new PointCollection(points) : DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one-way only, so a TwoWay binding fails when it writes back.
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
