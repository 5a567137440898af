/*
 * Attached SolidColorBrush property, set and read on Slider elements only, that defaults to
 * Brushes.DodgerBlue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UserInterfaceLibrary.CustomWPFProperties
{
    public class SliderProperties()
    {
        /// <summary>
        /// Must stay above the registration below, because static initializers run in order and the
        /// metadata captures this value when registering. This one brush instance is the default
        /// for every Slider that sets none.
        /// </summary>
        private static readonly SolidColorBrush s_DefaultTrackDecreaseColourBrushValue = Brushes.DodgerBlue;
        public static readonly DependencyProperty TrackDecreaseColourBrushProperty =
            DependencyProperty.RegisterAttached(
                "TrackDecreaseColourBrush",
                typeof(SolidColorBrush),
                typeof(SliderProperties),
                new PropertyMetadata(s_DefaultTrackDecreaseColourBrushValue));

        public static void SetTrackDecreaseColourBrush(Slider element, SolidColorBrush value)
        {
            element.SetValue(TrackDecreaseColourBrushProperty, value);
        }
        public static SolidColorBrush GetTrackDecreaseColourBrush(Slider element)
        {
            return (SolidColorBrush)element.GetValue(TrackDecreaseColourBrushProperty);
        }
    }
}
