/*
 * Picks the instruction image for a sweep step of the arm compensation. The image depends on the
 * movement direction and on which side the probe is on. The images come from a ResourceDictionary
 * assigned to the converter. It derives from DependencyObject so that Resources can be a
 * dependency property, which XAML can set or bind. Any input that fails a check gives
 * DependencyProperty.UnsetValue, so the binding falls back to its FallbackValue or default.
 */
using System;
using System.Windows;
using System.Windows.Data;

using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Converters
{
    public class ArmCompensationStatusToImageConverter : DependencyObject, IMultiValueConverter
    {
        /// <summary>
        /// Holds the images, looked up by key. Its default is null, and Convert returns UnsetValue
        /// until it is assigned.
        /// </summary>
        public static readonly DependencyProperty ResourcesProperty =
            DependencyProperty.Register("Resources", typeof(ResourceDictionary), typeof(ArmCompensationStatusToImageConverter), new PropertyMetadata(null));

        public ResourceDictionary Resources
        {
            get { return (ResourceDictionary)GetValue(ResourcesProperty); }
            set { SetValue(ResourcesProperty, value); }
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = DependencyProperty.UnsetValue;

            // Without this check, the Resources lookups below would be made on a null dictionary.
            if (values == null || values.Length == 0 || (Resources == null))
            {
                return result;
            }

            // The binding must supply exactly four values in this order: direction, bool, double,
            // bool. Each type is checked before anything is cast.
            if (values.Length != 4)
            {
                return result;
            }

            if (!(values[0] is MovementDirection))
            {
                return result;
            }

            if (!(values[1] is bool))
            {
                return result;
            }

            if (!(values[2] is double))
            {
                return result;
            }

            if (!(values[3] is bool))
            {
                return result;
            }

            MovementDirection direction = (MovementDirection)values[0];

            bool isProbeLeft = (bool)values[3];

            object sweepImage = null;

            switch (direction)
            {
                case MovementDirection.Left:
                {
                    // Example: direction Left with isProbeLeft true uses the
                    // "SpatRightProbeRotation" image. Left with false uses "SpatMoveLeftStep".
                    sweepImage = isProbeLeft ? Resources["SpatRightProbeRotation"] : Resources["SpatMoveLeftStep"];

                    break;
                }
                case MovementDirection.Right:
                {
                    sweepImage = isProbeLeft ? Resources["SpatLeftProbeRotation"] : Resources["SpatMoveRightStep"];

                    break;
                }
                case MovementDirection.None:
                {
                    sweepImage = Resources["SpatFirstStep"];

                    break;
                }
                default:
                {
                    return result;
                }
            }

            // The ResourceDictionary indexer returns null for a missing key, so a missing image
            // turns into UnsetValue, not a null source.
            return (sweepImage == null) ? result : sweepImage;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
