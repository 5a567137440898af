/*
 * A multi-value converter that picks the overview picture for a sphere calibration step from
 * Resources. The key is built from arm type, captured point count and whether the process has
 * started. The parameter must parse as HardProbeSphereCal but does not otherwise change the
 * result. Wrong input, an unknown arm type or a null lookup all return
 * DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarroDex.Presentation.Converters
{
    public class ProcessWorkflowPointsSetToImageConverter : DependencyObject, IMultiValueConverter
    {
        public static readonly DependencyProperty ResourcesProperty = DependencyProperty.Register(nameof(Resources),
            typeof(ResourceDictionary), typeof(ProcessWorkflowPointsSetToImageConverter), new PropertyMetadata());

        public enum Parameters
        {
            HardProbeSphereCal
        }

        public ResourceDictionary Resources
        {
            get => (ResourceDictionary)GetValue(ResourcesProperty);
            set => SetValue(ResourcesProperty, value);
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object result = null;

            if (!Enum.TryParse(parameter as string, out Parameters enumParameter) || Resources == null)
                return DependencyProperty.UnsetValue;

            // Exactly three values are required: an int arm type, an int captured count and a bool
            // started flag.
            if (values.Length != 3)
                return DependencyProperty.UnsetValue;

            if (!(values[0] is int armType))
                return DependencyProperty.UnsetValue;

            if (!(values[1] is int capturedPointsCount))
                return DependencyProperty.UnsetValue;

            if (!(values[2] is bool processStarted))
                return DependencyProperty.UnsetValue;

            switch (armType)
            {
                // Arm 6 ignores the started flag; 4 captured points gives "SphereCal6_Overview4".
                case 6:
                    result = Resources[$"SphereCal6_Overview{capturedPointsCount}"];
                    break;
                case 7:
                    // The compensation key uses 2n-1 padded to two digits. Example: 3 captured
                    // gives "SphereComp7TopOverview05", and 6 captured gives
                    // "SphereComp7TopOverview11".
                    result = processStarted
                        ? Resources[$"SphereComp7TopOverview{capturedPointsCount * 2 - 1:00}"]
                        : Resources[$"SphereCal7_Overview{capturedPointsCount}"];
                    break;
                default:
                    return DependencyProperty.UnsetValue;
            }

            return result ?? DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
