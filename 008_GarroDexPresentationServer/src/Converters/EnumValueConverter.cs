/*
 * Turns enum values into display strings for WPF bindings. It builds a resource key from the
 * enum's type name and value name and looks that key up in an optional ResourceManager. When the
 * resource or the ResourceManager is missing, it returns the key in square brackets, so
 * untranslated entries stay visible.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using JetBrains.Annotations;

namespace GarroDex.Presentation.Server.Converters
{
    public class EnumValueConverter : MarkupExtension, IValueConverter
    {
        private string _resourceKeyFormat;

        [UsedImplicitly]
        public EnumValueConverter()
        {
            // Default key shape: for ProbeStatus.Broken it gives EnumProbeStatusBroken.
            _resourceKeyFormat = "Enum{0}{1}";
        }

        [UsedImplicitly]
        public ResourceManager ResourceManager { get; set; }

        public string ResourceKeyFormat
        {
            get { return _resourceKeyFormat; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ResourceKeyFormat");
                }

                // Both placeholders are required so that every key names both the type and the
                // value.
                if (!value.Contains("{0}") || !value.Contains("{1}"))
                {
                    throw new ArgumentException("Invalid format. Example of valid formats: {0}{1}Enum, Enum{0}{1}Description, {0}{1}, Type{0}Value{1}", "ResourceKeyFormat");
                }

                _resourceKeyFormat = value;
            }
        }

        #region MarkupExtension
        /// <summary>
        /// Returning itself lets the converter be created inline in XAML markup.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        #endregion MarkupExtension

        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Return UnsetValue if value is null or not Enum
            if (!(value is Enum))
            {
                return DependencyProperty.UnsetValue;
            }

            // Formatting the enum yields its member name. The culture argument is not used here,
            // and GetString resolves with the current UI culture.
            var key = string.Format(ResourceKeyFormat, value.GetType().Name, value);
            var description = $"[{key}]";

            // Return description if ResourceManager is null
            if (ResourceManager == null)
            {
                return description;
            }

            // Return resource string if it exists, otherwise description
            return ResourceManager.GetString(key) ?? description;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion IValueConverter
    }
}
