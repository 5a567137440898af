/*
 * Exposes an OxyPlot WPF axis's current visible range as bindable dependency properties.
 * OnAttached subscribes to the underlying OxyPlot axis's AxisChanged event, and OnDetaching
 * unsubscribes. Each change copies the axis's ActualMinimum and ActualMaximum into the behavior's
 * properties, so a view model bound to them follows pans and zooms.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using OxyPlot.Axes;
using OxyPlot.Wpf;

namespace GarroDex.Presentation.Behaviors
{
    [ExcludeFromCodeCoverage]
    public class GetPlotAxisRangeBehavior : Behavior<OxyPlot.Wpf.Axis>
    {
        /// <summary>
        /// Both properties read 0 until the first AxisChanged event arrives.
        /// </summary>
        public static readonly DependencyProperty ActualMinimumProperty
            = DependencyProperty.Register(nameof(ActualMinimum), typeof(double), typeof(GetPlotAxisRangeBehavior),
                new PropertyMetadata());

        public static readonly DependencyProperty ActualMaximumProperty
            = DependencyProperty.Register(nameof(ActualMaximum), typeof(double), typeof(GetPlotAxisRangeBehavior),
                new PropertyMetadata((PropertyChangedCallback) null));

        public double ActualMinimum
        {
            get => (double) GetValue(ActualMinimumProperty);
            set => SetValue(ActualMinimumProperty, value);
        }

        public double ActualMaximum
        {
            get => (double) GetValue(ActualMaximumProperty);
            set => SetValue(ActualMaximumProperty, value);
        }

        protected override void OnAttached()
        {
            AssociatedObject.InternalAxis.AxisChanged += InternalAxis_AxisChanged;

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.InternalAxis.AxisChanged -= InternalAxis_AxisChanged;

            base.OnDetaching();
        }

        private void InternalAxis_AxisChanged(object sender, AxisChangedEventArgs e)
        {
            // Only an OxyPlot.Axes.Axis sender carries the actual range; any other sender is
            // ignored.
            if (!(sender is OxyPlot.Axes.Axis axis))
            {
                return;
            }

            ActualMinimum = axis.ActualMinimum;
            ActualMaximum = axis.ActualMaximum;
        }
    }
}
