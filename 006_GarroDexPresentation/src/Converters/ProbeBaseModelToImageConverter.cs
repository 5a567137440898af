/*
 * Chooses the image for a probe model, and a non-empty CustomImageId always takes precedence.
 * Otherwise ProbeHelper picks an image from the Resources dictionary using the probe type, plus
 * the diameter and customizable flag for a ProbeModel. Values of any other type return an empty
 * string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Helpers;

namespace GarroDex.Presentation.Converters
{
    /// <summary>
    /// OTM11861 Used to convert the Probe model to an image path
    /// </summary>
    public class ProbeBaseModelToImageConverter : IValueConverter
    {
        /// <summary>
        /// Resources must be assigned before conversion, because ProbeHelper receives it on every
        /// lookup of a built-in image.
        /// </summary>
        public System.Windows.ResourceDictionary Resources { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ProbeModel probe)
            {
                if (string.IsNullOrEmpty(probe.CustomImageId))
                {
                    return ProbeHelper.GetProbeImage(probe.Type, Resources, probe.ProbeDiameter, probe.IsCustomizableIProbe);
                }

                return probe.CustomImageId;
            }

            if (value is LaserLineProbeBaseModel laserLineProbe)
            {
                if (string.IsNullOrEmpty(laserLineProbe.CustomImageId))
                {
                    // A laser line probe passes only its type and the dictionary, so diameter and
                    // customizable settings play no part in choosing its image.
                    return ProbeHelper.GetProbeImage(laserLineProbe.Type, Resources);
                }

                return laserLineProbe.CustomImageId;
            }

            return string.Empty;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
