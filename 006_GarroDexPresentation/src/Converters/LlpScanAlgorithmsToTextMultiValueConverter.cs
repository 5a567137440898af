/*
 * Maps an LlpScanAlgorithms value to display text, like the single-value converter, but also takes
 * a bound bool. When the bool is true, three members (FixedExposure, AutoNormal and AutoHdr)
 * return alternate profile-name strings, and every other member ignores the flag. The values array
 * must hold the algorithm first and the bool second.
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
    public class LlpScanAlgorithmsToTextMultiValueConverter : IMultiValueConverter
    {
        #region Methods (IMultiValueConverter)
        public object Convert(object?[]? values, Type targetType, object? parameter,
            CultureInfo culture)
        {
            // The converter expects exactly two values, the algorithm followed by a bool. Any
            // other count or type returns UnsetValue, including the UnsetValue a MultiBinding
            // passes while a child binding is still unresolved. In that case the target keeps its
            // fallback.
            if ((values.Length != 2) ||
                (!(values[0] is LlpScanAlgorithms)) ||
                (!(values[1] is bool)))
            {
                return DependencyProperty.UnsetValue;
            }

            // For example, FixedExposure with true gives LlpClrProfilesFixed and with false gives
            // LlpScanAlgorithmFixedExposure. AutoFull gives the same string either way.
            bool showClrProfileName = (bool)values[1];

            switch ((LlpScanAlgorithms)values[0])
            {
                case LlpScanAlgorithms.FixedExposure:
                    return showClrProfileName
                        ? Resources.LlpClrProfilesFixed
                        : Resources.LlpScanAlgorithmFixedExposure;

                case LlpScanAlgorithms.AutoExposureHighQuality:
                    return Resources.LlpScanAlgorithmAutoExposureHighQuality;
                
                case LlpScanAlgorithms.AutoExposureMidQuality:
                    return Resources.LlpScanAlgorithmAutoExposureMidQuality;
              
                case LlpScanAlgorithms.AutoExposureLowQuality:
                    return Resources.LlpScanAlgorithmAutoExposureLowQuality;

                case LlpScanAlgorithms.AutoFull:
                    return Resources.LlpScanAlgorithmAutoFull;

                case LlpScanAlgorithms.AutoNormal:
                    return showClrProfileName
                        ? Resources.LlpClrProfilesNormal
                        : Resources.LlpScanAlgorithmAutoNormal;

                case LlpScanAlgorithms.AutoHighlyReflective:
                    return Resources.LlpScanAlgorithmAutoHighlyReflective;

                case LlpScanAlgorithms.AutoPlasticReflective:
                    return Resources.LlpScanAlgorithmAutoPlasticReflective;

                case LlpScanAlgorithms.AutoMetalReflective:
                    return Resources.LlpScanAlgorithmAutoMetalReflective;

                case LlpScanAlgorithms.AutoHighContrast:
                    return Resources.LlpScanAlgorithmAutoHighContrast;

                case LlpScanAlgorithms.AutoHdr:
                    return showClrProfileName
                        ? Resources.LlpClrProfilesHDR
                        : Resources.LlpScanAlgorithmAutoHdr;

                // An unnamed enum value returns an empty string. Invalid input above returns
                // UnsetValue instead, so the two cases show differently in the target.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The multi-binding must be one-way, because any write-back throws.
        /// </summary>
        public object?[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
