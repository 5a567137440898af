/*
 * Maps each ProbeCompensationMessage value to a localized resource string for display, with one
 * resource property per named member. The conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GarroDex.Interfaces;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.Converters
{
    public class ProbeCompensationMessageToTextConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// ConvertBack always throws NotSupportedException, so any binding using this converter
        /// must be OneWay or OneTime.
        /// </summary>
        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The culture argument is not used. The text language follows the lookup inside the
        /// generated resource class.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Null or a value of any other type returns UnsetValue. The target then shows its
            // FallbackValue or default instead of blank text.
            if (!(value is ProbeCompensationMessage))
            {
                return DependencyProperty.UnsetValue;
            }

            // Every case returns a separate resource property. Resource names do not always match
            // member names. For example, ProbeCompensationMessageLaserLineDensityLow reads
            // ProbeCompensationErrorMessageLaserLineDensityIsLow, so look up the resource name
            // used in the case before editing message text.
            switch (((ProbeCompensationMessage)value))
            {
                // The three numbered Sphere7 members map one-to-one to resources of exactly the
                // same names.
                case ProbeCompensationMessage.ProbeCompensationMessageSphere7_1:
                    return Resources.ProbeCompensationMessageSphere7_1;
                case ProbeCompensationMessage.ProbeCompensationMessageSphere7_2:
                    return Resources.ProbeCompensationMessageSphere7_2;
                case ProbeCompensationMessage.ProbeCompensationMessageSphere7_3:
                    return Resources.ProbeCompensationMessageSphere7_3;
                case ProbeCompensationMessage.ProbeCompensationMessageSameDirection:
                    return Resources.ProbeCompensationMessageSameDirection;
                // Start2ndSet and Start3ndSet map to resources spelled the same way as the
                // members.
                case ProbeCompensationMessage.ProbeCompensationMessageStart2ndSet:
                    return Resources.ProbeCompensationMessageStart2ndSet;
                case ProbeCompensationMessage.ProbeCompensationMessageStart3ndSet:
                    return Resources.ProbeCompensationMessageStart3ndSet;
                // The Error members from here down to HoleCalError2 also keep identical member and
                // resource names, including their spellings.
                case ProbeCompensationMessage.ProbeCompensationMessageErrorProbeDiamter:
                    return Resources.ProbeCompensationMessageErrorProbeDiamter;
                case ProbeCompensationMessage.ProbeCompensationMessageErrorNotEnoughPoints:
                    return Resources.ProbeCompensationMessageErrorNotEnoughPoints;
                case ProbeCompensationMessage.ProbeCompensationMessageErrorInvalidProbeBeingUsed:
                    return Resources.ProbeCompensationMessageErrorInvalidProbeBeingUsed;
                case ProbeCompensationMessage.ProbeCompensationMessageErrorCompensationUnchanged:
                    return Resources.ProbeCompensationMessageErrorCompensationUnchanged;
                case ProbeCompensationMessage.ProbeCompensationMessageErrorSuggestSecondSpat:
                    return Resources.ProbeCompensationMessageErrorSuggestSecondSpat;
                case ProbeCompensationMessage.ProbeCompensationMessageErrorInvalidUserCompensationDataSet:
                    return Resources.ProbeCompensationMessageErrorInvalidUserCompensationDataSet;
                case ProbeCompensationMessage.ProbeCompensationMessageErrorInvalidSpatDataSet:
                    return Resources.ProbeCompensationMessageErrorInvalidSpatDataSet;
                case ProbeCompensationMessage.ProbeCompensationMessageErrorSpatCanceledMustRestart:
                    return Resources.ProbeCompensationMessageErrorSpatCanceledMustRestart;
                case ProbeCompensationMessage.ProbeCompensationMessageErrorHoleCalError2:
                    return Resources.ProbeCompensationMessageErrorHoleCalError2;
                // From here on the resources use the ProbeCompensationErrorMessage prefix, and
                // their wording differs from the member names. For example,
                // PointTooCloseToPrevious maps to CompensationPointNotFarEnough.
                case ProbeCompensationMessage.ProbeCompensationMessageLaserLineDensityLow:
                    return Resources.ProbeCompensationErrorMessageLaserLineDensityIsLow;
                case ProbeCompensationMessage.ProbeCompensationMessageLaserLineOnTheEdge:
                    return Resources.ProbeCompensationErrorMessageLaserLineIsOnTheEdge;
                case ProbeCompensationMessage.ProbeCompensationMessageLaserLineOutOfRange:
                    return Resources.ProbeCompensationErrorMessageLaserLineOutOfRange;
                case ProbeCompensationMessage.ProbeCompensationMessagePointTooCloseToPrevious:
                    return Resources.ProbeCompensationErrorMessageCompensationPointNotFarEnough;
                // The five Sphere7_Top members map in order to the Sphere7Top1 through Sphere7Top5
                // resources, whose names drop the underscores.
                case ProbeCompensationMessage.ProbeCompensationMessageSphere7_Top_1:
                    return Resources.ProbeCompensationErrorMessageSphere7Top1;
                case ProbeCompensationMessage.ProbeCompensationMessageSphere7_Top_2:
                    return Resources.ProbeCompensationErrorMessageSphere7Top2;
                case ProbeCompensationMessage.ProbeCompensationMessageSphere7_Top_3:
                    return Resources.ProbeCompensationErrorMessageSphere7Top3;
                case ProbeCompensationMessage.ProbeCompensationMessageSphere7_Top_4:
                    return Resources.ProbeCompensationErrorMessageSphere7Top4;
                case ProbeCompensationMessage.ProbeCompensationMessageSphere7_Top_5:
                    return Resources.ProbeCompensationErrorMessageSphere7Top5;
                // A member added to the enum without a case here, or an integer cast to the enum
                // that matches no member, returns UnsetValue rather than text.
                default:
                    return DependencyProperty.UnsetValue;
            }

        }

        #endregion
    }
}
