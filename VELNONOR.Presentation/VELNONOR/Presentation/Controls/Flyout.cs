/*
 * Shows or collapses its content according to IsOpen. The control starts collapsed, and a change
 * callback maps true to Visible and false to Collapsed. IsOpen binds two-way by default.
 */
using System.Windows;
using System.Windows.Controls;

namespace VELNONOR.Presentation.Controls
{
    /// <summary>
    /// A panel of a window that is shown while <see cref="IsOpen"/> is set.
    /// </summary>
    public class Flyout : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(Flyout),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((Flyout)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public Flyout()
        {
            // The callback runs only on a change, and the default false never triggers it, so the
            // initial state has to be set here.
            Visibility = Visibility.Collapsed;
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }
    }
}
