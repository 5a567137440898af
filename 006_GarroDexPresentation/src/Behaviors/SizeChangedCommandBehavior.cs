using System.Windows;
using System.Windows.Input;

namespace GarroDex.Presentation.Behaviors
{
    /// <summary>
    /// Attached property for an element that hands its new size to a command each time the element
    /// is resized to a non-empty size (e.g. a probe preview area sizing its image).
    /// </summary>
    public class SizeChangedCommandBehavior
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached
            ("Command",
                typeof(ICommand), typeof(SizeChangedCommandBehavior), new UIPropertyMetadata(null, CommandChanged));

        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand) obj.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        private static void CommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                element.SizeChanged -= OnSizeChanged;
                element.SizeChanged += OnSizeChanged;
            }
        }

        private static void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 0 && e.NewSize.Height > 0)
            {
                GetCommand((DependencyObject) sender)?.Execute(e.NewSize);
            }
        }
    }
}
