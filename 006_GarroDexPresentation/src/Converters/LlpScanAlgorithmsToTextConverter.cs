/*
 * Maps an LlpScanAlgorithms binding value to its localized display text from the application's
 * resource strings. The conversion runs one way only. The culture argument is not used, so the
 * text comes from whatever the generated resource class looks up.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.Converters
{
    /// <summary>
    /// OTM12499: Exposure by Reflectivity implementation: Converter used to convert a LlpScanAlgorithm enum to text for display
    /// </summary>
    public class LlpScanAlgorithmsToTextConverter : IValueConverter
    {
        #region Methods (IValueConverter)

        /// <summary>
        /// Each named algorithm member has its own resource string. Adding a member to the enum
        /// needs both a new case and a new resource entry, or that member shows as blank text.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Null and values that are not of this enum return an empty string rather than
            // UnsetValue. The target therefore shows blank text instead of falling back to its
            // default or FallbackValue.
            if (!(value is LlpScanAlgorithms))
            {
                return string.Empty;
            }

            switch ((LlpScanAlgorithms)value)
            {
                case LlpScanAlgorithms.FixedExposure:
                    return Resources.LlpScanAlgorithmFixedExposure;
                case LlpScanAlgorithms.AutoExposureHighQuality:
                    return Resources.LlpScanAlgorithmAutoExposureHighQuality;
                case LlpScanAlgorithms.AutoExposureMidQuality:
                    return Resources.LlpScanAlgorithmAutoExposureMidQuality;
                case LlpScanAlgorithms.AutoExposureLowQuality:
                    return Resources.LlpScanAlgorithmAutoExposureLowQuality;
                case LlpScanAlgorithms.AutoFull:
                    return Resources.LlpScanAlgorithmAutoFull;
                case LlpScanAlgorithms.AutoNormal:
                    return Resources.LlpScanAlgorithmAutoNormal;
                case LlpScanAlgorithms.AutoHighlyReflective:
                    return Resources.LlpScanAlgorithmAutoHighlyReflective;
                case LlpScanAlgorithms.AutoPlasticReflective:
                    return Resources.LlpScanAlgorithmAutoPlasticReflective;
                case LlpScanAlgorithms.AutoMetalReflective:
                    return Resources.LlpScanAlgorithmAutoMetalReflective;
                case LlpScanAlgorithms.AutoHighContrast:
                    return Resources.LlpScanAlgorithmAutoHighContrast;
                case LlpScanAlgorithms.AutoHdr:
                    return Resources.LlpScanAlgorithmAutoHdr;
                // An integer cast to the enum that matches no named member also reaches this
                // branch and displays as an empty string.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only source-to-target conversion exists here. A TwoWay binding would throw
        /// NotSupportedException as soon as the target value changes.
        /// </summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
