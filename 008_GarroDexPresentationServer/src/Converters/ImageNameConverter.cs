using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace GarroDex.Presentation.Server.Converters
{
    /// <summary>
    /// Turns a picture name, such as the arm model's ArmImage "Quantum7", into the PNG of that name
    /// this assembly carries as a resource under Images/.
    /// </summary>
    public class ImageNameConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string name && name.Length > 0
                ? new BitmapImage(new Uri($"pack://application:,,,/GarroDex.Presentation.Server;component/Images/{name}.png", UriKind.Absolute))
                : DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
