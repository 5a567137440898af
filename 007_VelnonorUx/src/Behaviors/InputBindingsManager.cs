/*
 * Two triggers feed DoUpdateSource: a routed event (UpdatePropertySourceWhenEventIsRaised) and a
 * key press (UpdatePropertySourceWhenKeyPressed with KeysPressed). DoUpdateSource takes the
 * property to push from UpdatePropertySourceWhenKeyPressed even on the routed-event path, then
 * runs Command with CommandParameter. With only the routed-event trigger set and no property
 * named, just the command runs. Setting or clearing a trigger property attaches or detaches its
 * handler on the UIElement.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Velnonor.Ux.Behaviors
{
    /// <summary>
    /// This class allows you to specify what should happen
    /// when a keyboard input is detected. For instance, this class enables you to update the source of a binding to keep it
    /// in-sync with the target or execute a command bound to a key-gesture (e.g. when Enter is pressed).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class InputBindingsManager
    {
        // PropertySource refers to a dependency property – e.g. the "Text" property of the TextBox
        public static readonly DependencyProperty UpdatePropertySourceWhenEventIsRaisedProperty =
            DependencyProperty.RegisterAttached(
                                                "UpdatePropertySourceWhenEventIsRaised",
                                                typeof(RoutedEvent),
                                                typeof(InputBindingsManager),
                                                new PropertyMetadata(null, OnUpdatePropertySourceWhenEventIsRaisedPropertyChanged));

        /// <summary>
        /// Holds the DependencyProperty whose binding gets pushed. Setting it to non-null also
        /// attaches the PreviewKeyDown handler, so it is both the key trigger and the target used
        /// by the event trigger.
        /// </summary>
        public static readonly DependencyProperty UpdatePropertySourceWhenKeyPressedProperty =
            DependencyProperty.RegisterAttached(
                                                "UpdatePropertySourceWhenKeyPressed",
                                                typeof(DependencyProperty),
                                                typeof(InputBindingsManager),
                                                new PropertyMetadata(null, OnUpdatePropertySourceWhenEnterPressedPropertyChanged));

        /// <summary>
        /// By default only Return fires the key trigger; set a different array to listen for other
        /// keys.
        /// </summary>
        public static readonly DependencyProperty KeysPressedProperty =
            DependencyProperty.RegisterAttached(
                                                "KeysPressed",
                                                typeof(Key[]),
                                                typeof(InputBindingsManager),
                                                new PropertyMetadata(new[] { Key.Return }));

        /// <summary>
        /// Run after any binding update on both trigger paths; null means no command.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(InputBindingsManager), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(InputBindingsManager), new PropertyMetadata(null));

        public static void SetUpdatePropertySourceWhenEventIsRaised(DependencyObject dp, RoutedEvent value) => dp.SetValue(UpdatePropertySourceWhenEventIsRaisedProperty, value);

        public static RoutedEvent GetUpdatePropertySourceWhenEventIsRaised(DependencyObject dp) => (RoutedEvent)dp.GetValue(UpdatePropertySourceWhenEventIsRaisedProperty);

        // Getters and Setters for the attached properties
        public static void SetUpdatePropertySourceWhenKeyPressed(DependencyObject dp, DependencyProperty value) => dp.SetValue(UpdatePropertySourceWhenKeyPressedProperty, value);

        public static DependencyProperty GetUpdatePropertySourceWhenKeyPressed(DependencyObject dp) =>
            (DependencyProperty)dp.GetValue(UpdatePropertySourceWhenKeyPressedProperty);

        public static void SetKeysPressed(DependencyObject dp, Key[] value) => dp.SetValue(KeysPressedProperty, value);

        public static Key[] GetKeysPressed(DependencyObject dp) => (Key[])dp.GetValue(KeysPressedProperty);

        public static void SetCommand(DependencyObject dp, ICommand value) => dp.SetValue(CommandProperty, value);

        public static ICommand GetCommand(DependencyObject dp) => (ICommand)dp.GetValue(CommandProperty);

        public static void SetCommandParameter(DependencyObject dp, object value) => dp.SetValue(CommandParameterProperty, value);

        public static object GetCommandParameter(DependencyObject dp) => dp.GetValue(CommandParameterProperty);

        private static void OnUpdatePropertySourceWhenEnterPressedPropertyChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            if (!(dp is UIElement element))
            {
                return;
            }

            // The old handler is removed before the new one is added, so replacing one property
            // with another keeps a single subscription, and setting null detaches it.
            if (e.OldValue != null)
            {
                element.PreviewKeyDown -= HandlePreviewKeyDown;
            }

            if (e.NewValue != null)
            {
                element.PreviewKeyDown += HandlePreviewKeyDown;
            }
        }

        private static void OnUpdatePropertySourceWhenEventIsRaisedPropertyChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            if (!(dp is UIElement element))
            {
                return;
            }

            if (e.OldValue != null)
            {
                // A new delegate for the same static method compares equal to the one added
                // earlier, so this removes that earlier handler.
                element.RemoveHandler((RoutedEvent)e.OldValue, new RoutedEventHandler(RoutedEventDelegate));
            }

            if (e.NewValue != null)
            {
                element.AddHandler((RoutedEvent)e.NewValue, new RoutedEventHandler(RoutedEventDelegate));
            }
        }

        private static void RoutedEventDelegate(object sender, RoutedEventArgs routedEventArgs) => DoUpdateSource(sender);

        private static void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys are read from sender, the element that holds the handler; a null array never
            // matches.
            var keys = GetKeysPressed(sender as DependencyObject);
            if (keys?.Contains(e.Key) == true)
            {
                // Passes e.Source, the element where the key event started, so DoUpdateSource
                // reads the property and command from that element. The event is not marked
                // handled, so normal key processing goes on.
                DoUpdateSource(e.Source);
            }
        }

        private static void DoUpdateSource(object source)
        {
            if (!(source is UIElement element))
            {
                return;
            }

            // If no property is named, the binding step is skipped but the command step still
            // runs.
            var property = GetUpdatePropertySourceWhenKeyPressed(source as DependencyObject);

            if (property != null)
            {
                // If the target is a single binding...
                var binding = BindingOperations.GetBindingExpression(element, property);
                // A single Binding is tried first; only when there is none does it look for a
                // MultiBinding, and if neither exists nothing is pushed.
                if (binding != null)
                {
                    binding.UpdateSource();
                }
                else // ... if it's a multi-binding
                {
                    var multiBinding = BindingOperations.GetMultiBindingExpression(element, property);
                    multiBinding?.UpdateSource();
                }
            }

            // execute any possibly associated command
            var command = GetCommand(source as DependencyObject);
            if (command == null)
            {
                return;
            }

            var parameter = GetCommandParameter(source as DependencyObject);
            // The command runs only when CanExecute returns true for the same parameter, which may
            // be null.
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
