/*
 * A Slider whose Value binding writes to its source only when the control itself calls
 * UpdateSource, so the source can follow every change or get one update when a drag or key press
 * ends. The static constructor makes Value bind two-way with an Explicit trigger.
 * UpdateValuePropertySource is the one place that pushes the binding and then runs Command.
 * DisableUpdatesDuringDrag chooses the mode through UpdateDragBehaviour: it detaches all handlers,
 * then attaches either a ValueChanged handler alone or press and release handlers that suspend
 * ValueChanged between down and up. Loaded applies the default mode if the property was never
 * changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Velnonor.Ux.Controls
{
    public class NonRealtimeSlider : Slider, IDisposable
    {
        public static readonly DependencyProperty DisableUpdatesDuringDragProperty =
            DependencyProperty.Register(nameof(DisableUpdatesDuringDrag), typeof(bool),
                                        typeof(NonRealtimeSlider),
                                        new UIPropertyMetadata(false, OnDisableUpdatesDuringDragChanged));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(NonRealtimeSlider), new UIPropertyMetadata());

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(NonRealtimeSlider), new UIPropertyMetadata());

        static NonRealtimeSlider()
        {
            PropertyMetadata defaultValueMetadata = ValueProperty.GetMetadata(typeof(TextBox));
            // Reuses the default value and callbacks from the fetched metadata and changes only
            // the binding defaults: a plain binding on Value is two-way and writes back only on an
            // explicit UpdateSource.
            ValueProperty.OverrideMetadata(
                                           typeof(NonRealtimeSlider),
                                           new FrameworkPropertyMetadata(
                                                                         defaultValueMetadata.DefaultValue,
                                                                         FrameworkPropertyMetadataOptions.BindsTwoWayByDefault |
                                                                         FrameworkPropertyMetadataOptions.Journal,
                                                                         defaultValueMetadata.PropertyChangedCallback,
                                                                         defaultValueMetadata.CoerceValueCallback,
                                                                         true,
                                                                         UpdateSourceTrigger.Explicit
                                                                        ));
        }

        public NonRealtimeSlider() => Loaded += OnLoaded;

        public bool DisableUpdatesDuringDrag
        {
            get => (bool)GetValue(DisableUpdatesDuringDragProperty);
            set => SetValue(DisableUpdatesDuringDragProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Every value change pushes the binding and runs the command.
        /// </summary>
        public void EnableBehaviourUpdatesDuringDrag() => ValueChanged += OnValueChanged;

        /// <summary>
        /// Changes are pushed only on mouse or key release, and touch-down events are marked
        /// handled.
        /// </summary>
        public void DisableBehaviourUpdatesDuringDrag()
        {
            PreviewTouchDown += OnPreviewTouchDown;

            PreviewKeyDown += OnPreviewKeyDown;
            PreviewKeyUp += OnPreviewKeyUp;

            PreviewMouseDown += OnPreviewMouseDown;
            PreviewMouseUp += OnPreviewMouseUp;

            ValueChanged += OnValueChanged;
        }

        private static void OnDisableUpdatesDuringDragChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is NonRealtimeSlider nonRealtimeSlider && e.OldValue != e.NewValue)
            {
                nonRealtimeSlider.UpdateDragBehaviour((bool)e.NewValue);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            // If the property was never set, it equals its default false, so ValueChanged is
            // attached here. If it was set to true before loading, the change callback already
            // attached the handlers, and this step is skipped.
            if (DisableUpdatesDuringDrag == (bool)DisableUpdatesDuringDragProperty.DefaultMetadata.DefaultValue)
            {
                UpdateDragBehaviour(DisableUpdatesDuringDrag);
            }
        }

        internal void UpdateDragBehaviour(bool newValue)
        {
            // Detaching first keeps a switch between modes from leaving duplicate subscriptions;
            // removing handlers that are not attached does nothing.
            DetachHandlers();

            if (newValue)
            {
                DisableBehaviourUpdatesDuringDrag();
            }
            else
            {
                EnableBehaviourUpdatesDuringDrag();
            }
        }

        private void DetachHandlers()
        {
            PreviewTouchDown -= OnPreviewTouchDown;
            PreviewKeyDown -= OnPreviewKeyDown;
            PreviewKeyUp -= OnPreviewKeyUp;
            PreviewMouseDown -= OnPreviewMouseDown;
            PreviewMouseUp -= OnPreviewMouseUp;
            ValueChanged -= OnValueChanged;
        }

        private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) => UpdateValuePropertySource();

        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            UpdateValuePropertySource();
            // Removing before adding keeps exactly one subscription, even when a release arrives
            // with no matching press.
            ValueChanged -= OnValueChanged;
            ValueChanged += OnValueChanged;
        }

        private void OnPreviewKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            UpdateValuePropertySource();
            ValueChanged -= OnValueChanged;
            ValueChanged += OnValueChanged;
        }

        /// <summary>
        /// Stops pushes while the button is held, so dragging updates nothing until the release.
        /// </summary>
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs) => ValueChanged -= OnValueChanged;

        private void OnPreviewKeyDown(object sender, KeyEventArgs e) => ValueChanged -= OnValueChanged;

        /// <summary>
        /// Marks each touch-down as handled, so handlers later on its route don't process it.
        /// </summary>
        private void OnPreviewTouchDown(object sender, TouchEventArgs touchEventArgs) => touchEventArgs.Handled = true;

        private void UpdateValuePropertySource()
        {
            BindingExpression bindingExpression = GetBindingExpression(ValueProperty);
            if (bindingExpression != null)
            {
                bindingExpression.UpdateSource();
            }

            if (Command != null)
            {
                // Without a CommandParameter the current Value is passed, e.g. a slider at 42.5
                // executes the command with the boxed double 42.5.
                object parameter = CommandParameter ?? Value;
                if (Command.CanExecute(parameter))
                {
                    Command.Execute(parameter);
                }
            }
        }

        private bool _disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // Guarded by _disposedValue, so a second Dispose call does nothing.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Clearing the command and its parameter drops the slider's references to them
                    // before the handlers are detached.
                    Command = null;
                    CommandParameter = null;

                    DetachHandlers();
                }
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
