/*
 * Chooses the instruction text for each step of the arm compensation sweep. It reads three bound
 * values: the movement direction, whether the user still has to confirm the next step, and whether
 * ISO specifications apply. The text comes from the localized resource strings.
 */
using System;

using System.Windows;
using System.Windows.Data;

using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.Converters
{
    public class ArmCompensationStatusToTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = DependencyProperty.UnsetValue;

            // Null, empty or wrong-length input gives UnsetValue instead of throwing.
            if (values == null || values.Length == 0)
            {
                return result;
            }

            // The order is fixed: values[0] is the direction, values[1] is the confirmation flag,
            // and values[2] is the ISO flag.
            if (values.Length != 3)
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

            if (!(values[2] is bool))
            {
                return result;
            }

            MovementDirection direction = (MovementDirection)values[0];

            bool isWaitingForUserConfirmationToMoveToNextStep = (bool)values[1];
            bool useIsoSpecs = (bool)values[2];

            switch (direction)
            {
                case MovementDirection.Left:
                {
                    // Left and Right depend only on useIsoSpecs; the confirmation flag is read
                    // only in the None case.
                    return useIsoSpecs ? Resources.SevenAxisIsoSpatRotate180SweepElbowLeft :
                                         Resources.ArmCompensationSweepElbowToLeft;
                }
                case MovementDirection.Right:
                {
                    return useIsoSpecs ? Resources.SevenAxisIsoSpatRotate180SweepElbowRight :
                                         Resources.ArmCompensationSweepElbowToRight;
                }
                case MovementDirection.None:
                {
                    // Example: direction None with isWaitingForUserConfirmationToMoveToNextStep
                    // false gives ArmCompensationMoveElbowToStarPosition. With true it gives
                    // ArmCompensationPressButtonToStart.
                    return !isWaitingForUserConfirmationToMoveToNextStep ? Resources.ArmCompensationMoveElbowToStarPosition :
                                                                           Resources.ArmCompensationPressButtonToStart;
                }
                // Any other MovementDirection value gives UnsetValue.
                default:
                {
                    return result;
                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
