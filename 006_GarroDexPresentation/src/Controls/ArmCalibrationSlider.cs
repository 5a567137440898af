/*
 * A Slider subclass that carries four extra bindable values for styles and bindings: a movement
 * direction, a thumb-highlight flag, and left and right bounds. The class has no logic that reads
 * or enforces them.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Controls
{
    public class ArmCalibrationSlider : System.Windows.Controls.Slider
    {
        /// <summary>
        /// Defaults to MovementDirection.None. No property-changed callback is registered, so
        /// setting it has no side effect in this class.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register("Direction",
            typeof(MovementDirection), typeof(ArmCalibrationSlider),
            new UIPropertyMetadata(MovementDirection.None, null));

        public static readonly DependencyProperty HighlightThumbProperty = DependencyProperty.Register(
            "HighlightThumb", typeof(bool), typeof(ArmCalibrationSlider), new UIPropertyMetadata(false, null));

        /// <summary>
        /// Registered without metadata, so LeftBound and RightBound default to 0. No code here ties
        /// them to Minimum, Maximum or Value.
        /// </summary>
        public static readonly DependencyProperty LeftBoundProperty = DependencyProperty.Register("LeftBound",
            typeof(double), typeof(ArmCalibrationSlider));

        public static readonly DependencyProperty RightBoundProperty = DependencyProperty.Register("RightBound",
            typeof(double), typeof(ArmCalibrationSlider));

        public MovementDirection Direction
        {
            get => (MovementDirection)GetValue(DirectionProperty);
            set => SetValue(DirectionProperty, value);
        }

        public bool HighlightThumb
        {
            get => (bool)GetValue(HighlightThumbProperty);
            set => SetValue(HighlightThumbProperty, value);
        }

        public double LeftBound
        {
            get => (double)GetValue(LeftBoundProperty);
            set => SetValue(LeftBoundProperty, value);
        }

        public double RightBound
        {
            get => (double)GetValue(RightBoundProperty);
            set => SetValue(RightBoundProperty, value);
        }
    }
}
