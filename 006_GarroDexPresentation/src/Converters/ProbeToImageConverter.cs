using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using System.Windows.Media;

namespace GarroDex.Presentation.Converters
{
    /// <summary>
    /// Picks a probe image from [ProbeType, custom path, optional diameter, optional customizable
    /// flag], preferring the custom path.
    /// </summary>
    public class ProbeToImageConverter : IMultiValueConverter
    {
        public ResourceDictionary Resources { get; set; }

        /// <summary>
        /// Converts a probe type to an image path from a resource dictionary
        /// </summary>
        /// <param name="values">array of values. The expected array is in this order [ProbeType, CustomLocation, ProbeDiameter, IsCustom]</param>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object ret = DependencyProperty.UnsetValue;

            // Two to four values are accepted; with fewer, the diameter defaults to 0 and the flag
            // to false.
            if ((values == null) ||
                (values.Length < 2) ||
                (values.Length > 4))
            {
                return ret;
            }

            // first value corresponds to the Probe Type
            ProbeType? probeType = values[0] as ProbeType?;

            if (!probeType.HasValue) { return ret; }

            // second value corresponds to the Probe Custom Image Path
            if (!((values[1] == null) || (values[1] is string))) { return ret; }

            // A null path is allowed and means no custom image.
            var customLocation = (string)values[1];

            // third value corresponds to the Probe Diameter
            double? probeDiameter = 0;

            if ((values.Length == 3) || (values.Length == 4))
            {
                // An UnsetValue diameter, which is common before the binding resolves, keeps the
                // default 0 instead of failing.
                if (values[2] != DependencyProperty.UnsetValue)
                {
                    probeDiameter = values[2] as double?;
                    if (!probeDiameter.HasValue) { return ret; }            
                }
            }

            // fourth value corresponds to if the probe is custom/customizable
            bool? isCustomizable = false;

            if (values.Length == 4)
            {
                isCustomizable = values[3] as bool?;

                if (!isCustomizable.HasValue) { return ret; }
            }

            // A non-empty custom path always wins, even if the diameter or flag was given.
            if (!string.IsNullOrEmpty(customLocation))
            {
                return GetCustomImage(customLocation);
            }

            return GetProbeImage(probeType.Value, probeDiameter.Value, isCustomizable.Value);
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the probe image from the resource dictionary
        /// </summary>
        /// <param name="probeType">The probe type</param>
        /// <param name="probeDiameter">The probe diameter</param>
        /// <param name="isCustom">True if it is custom; otherwise, false.</param>
        /// <returns>Image Path</returns>
        protected virtual object GetProbeImage(ProbeType probeType, double probeDiameter, bool isCustom = false)
        {
            // Virtual so that subclasses can change the lookup; Resources must be set before use.
            return ProbeHelper.GetProbeImage(probeType, Resources, probeDiameter, isCustom);
        }

        /// <summary>
        /// Gets the path to the custom image
        /// </summary>
        /// <param name="customImagePath">The custom image</param>
        /// <returns>Custom image path</returns>
        protected virtual object GetCustomImage(string customImagePath)
        {
            // ConvertFromString throws on a path it cannot resolve, and that exception reaches the
            // binding.
            var ext = new ImageSourceConverter();
            return ext.ConvertFromString(customImagePath);
        }
    }
}
