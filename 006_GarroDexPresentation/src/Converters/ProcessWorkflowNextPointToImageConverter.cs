/*
 * A multi-value converter that picks the picture for the next point of a hard-probe workflow step
 * by building a key from the bound values and looking it up in Resources. The ConverterParameter
 * names the workflow. HardProbeSphereCal expects arm type, captured count, maximum count and a
 * started flag, while HardProbePlaneMeasure expects only the first three. The class derives from
 * DependencyObject so Resources can be set or bound in XAML. Any mismatch returns
 * DependencyProperty.UnsetValue so the binding falls back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarroDex.Presentation.Converters
{
    public class ProcessWorkflowNextPointToImageConverter : DependencyObject, IMultiValueConverter
    {
        public static readonly DependencyProperty ResourcesProperty = DependencyProperty.Register(nameof(Resources),
            typeof(ResourceDictionary), typeof(ProcessWorkflowNextPointToImageConverter), new PropertyMetadata());

        private enum Parameters
        {
            HardProbeSphereCal,
            HardProbePlaneMeasure
        }

        public ResourceDictionary Resources
        {
            get => (ResourceDictionary)GetValue(ResourcesProperty);
            set => SetValue(ResourcesProperty, value);
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // && binds tighter than ||, so each count check applies only to its own workflow. A
            // null or unknown parameter makes TryParse fail.
            if (!Enum.TryParse(parameter as string, out Parameters enumParameter) || Resources == null ||
                enumParameter == Parameters.HardProbePlaneMeasure && values.Length != 3 ||
                enumParameter == Parameters.HardProbeSphereCal && values.Length != 4)
                return DependencyProperty.UnsetValue;

            if (!(values[0] is int armType))
                return DependencyProperty.UnsetValue;

            if (!(values[1] is int capturedPointsCount))
                return DependencyProperty.UnsetValue;

            if (!(values[2] is int maximumPointsCount))
                return DependencyProperty.UnsetValue;

            object result = null;
            switch (enumParameter)
            {
                case Parameters.HardProbeSphereCal:
                    if (!(values[3] is bool processStarted))
                        return DependencyProperty.UnsetValue;

                    switch (armType)
                    {
                        case 6:
                            // Example: arm 6 with 2 of 5 points captured looks up
                            // "SphereCal6_Set2_5".
                            result = Resources[$"SphereCal6_Set{capturedPointsCount}_{maximumPointsCount}"];
                            break;
                        case 7:
                            // For arm 7 the started flag switches between the compensation and
                            // calibration image sets. Example: 3 and 8 with started true looks up
                            // "SphereComp7TopSet3Step8".
                            result = processStarted
                                ? Resources[$"SphereComp7TopSet{capturedPointsCount}Step{maximumPointsCount}"]
                                : Resources[$"SphereCal7_Set{capturedPointsCount}_{maximumPointsCount}"];
                            break;
                        default:
                            return DependencyProperty.UnsetValue;
                    }

                    break;
                case Parameters.HardProbePlaneMeasure:
                    // The maximum is capped at 8, so 3 captured of 12 uses "PlaneMes_Set3_8". The
                    // arm type is checked but plays no part in this key.
                    if (maximumPointsCount > 8) maximumPointsCount = 8;
                    result = Resources[$"PlaneMes_Set{capturedPointsCount}_{maximumPointsCount}"];
                    break;
            }

            // A null lookup result becomes UnsetValue, as do the early exits above.
            return result ?? DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
