/*
 * Looks up a string binding value as a key in a ResourceDictionary. The dictionary arrives through
 * a dependency property, so it can be set by binding or resource reference. Any value that is not
 * a string returns UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarroDex.Presentation.Converters
{
    public class KeyToResourceDictionaryValueConverter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty ResourcesProperty = DependencyProperty.Register("Resources",
            typeof (ResourceDictionary), typeof (KeyToResourceDictionaryValueConverter), new PropertyMetadata());

        public ResourceDictionary Resources
        {
            get { return (ResourceDictionary) GetValue(ResourcesProperty); }
            set { SetValue(ResourcesProperty, value); }
        }

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var key = value as string;
            if (key != null)
            {
                // Resources must be assigned before conversion runs. A key that is absent returns
                // null from the dictionary indexer, not UnsetValue.
                return Resources[key];
            }
            return DependencyProperty.UnsetValue;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
