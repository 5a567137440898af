using System.Windows;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Helpers
{
    public static class ProbeHelper
    {
        /// <summary>
        /// The probe's picture from the resource dictionary, keyed by the probe type's name (with
        /// "Custom" after it for a customised intelligent probe); UnsetValue when there is none.
        /// </summary>
        public static object GetProbeImage(ProbeType probeType, ResourceDictionary resources, double probeDiameter = 0, bool isCustom = false)
        {
            var key = isCustom ? probeType + "Custom" : probeType.ToString();
            return resources != null && resources.Contains(key) ? resources[key] : DependencyProperty.UnsetValue;
        }
    }
}
