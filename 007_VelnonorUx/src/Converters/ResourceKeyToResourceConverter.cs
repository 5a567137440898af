/*
 * Treats the bound string as a key into a ResourceDictionary set on the converter and returns the
 * resource it finds. The class derives from DependencyObject so that Resources can be a dependency
 * property set in XAML.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Velnonor.Ux.Converters
{
    public class ResourceKeyToResourceConverter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty ResourcesProperty = DependencyProperty.Register(nameof(Resources), typeof(ResourceDictionary), typeof(ResourceKeyToResourceConverter), new PropertyMetadata());

        public ResourceDictionary Resources
        {
            get => (ResourceDictionary)GetValue(ResourcesProperty);
            set => SetValue(ResourcesProperty, value);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = value as string;

            if (string.IsNullOrEmpty(stringValue) || Resources == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // A missing key makes the indexer return null, which becomes UnsetValue so the binding
            // uses its fallback.
            return Resources[stringValue] ?? DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
