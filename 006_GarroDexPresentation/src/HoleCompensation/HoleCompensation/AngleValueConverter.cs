/*
 * WPF binding converter, also usable inline as a markup extension, that turns a bound angle in
 * degrees into a display angle by an optional sign flip plus an offset, reduced modulo 360.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace GarroDex.Presentation.HoleCompensation.HoleCompensation
{
    public class AngleValueConverter : MarkupExtension, IValueConverter
    {
        public bool Counterclockwise { get; set; }

        public double AngleOffset { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // C# % keeps the sign of its left operand, so results lie in (-360, 360). Example:
            // value 90 with Counterclockwise set and offset 0 gives -90.
            return (((double)value * (Counterclockwise ? -1 : 1)) + AngleOffset) % 360;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns this same instance, so properties set in XAML configure the converter that is
        /// actually used.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
