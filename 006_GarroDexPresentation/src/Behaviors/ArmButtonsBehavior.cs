/*
 * Lets hardware front and back button presses from an IArmButtonsMonitor click WPF buttons marked
 * with the IsFrontButton or IsBackButton attached properties. Marking a button adds it to a static
 * list of weak references. Together, the flags, Enable/Disable and the monitor's ArmAsMouseEnabled
 * decide whether marked buttons get the action styles or the default style. Attach hooks one
 * monitor's events, and each press invokes every live marked button of that kind. Enable and
 * Attach may come in either order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace GarroDex.Presentation.Behaviors
{
    [ExcludeFromCodeCoverage]
    public class ArmButtonsBehavior
    {
        /// <summary>
        /// Holds each marked button once, even when both flags are set. The references are weak so
        /// a discarded button can still be collected, and dead entries are pruned in
        /// ForeachArmButton.
        /// </summary>
        private static readonly List<WeakReference<Button>> ArmButtons = new List<WeakReference<Button>>();

        public static readonly DependencyProperty IsFrontButtonProperty =
            DependencyProperty.RegisterAttached("IsFrontButton", typeof(bool), typeof(ArmButtonsBehavior),
                new PropertyMetadata(false, OnIsFrontButtonPropertyChangedCallback));

        public static readonly DependencyProperty IsBackButtonProperty =
            DependencyProperty.RegisterAttached("IsBackButton", typeof(bool), typeof(ArmButtonsBehavior),
                new PropertyMetadata(false, OnIsBackButtonPropertyChangedCallback));

        /// <summary>
        /// At most one monitor at a time; null keeps CanEnable false.
        /// </summary>
        private static IArmButtonsMonitor _armButtonsMonitor;
        /// <summary>
        /// Kept apart from the monitor so Enable may be called before Attach.
        /// </summary>
        private static bool _isEnabled;

        public static void SetIsFrontButton(DependencyObject element, bool value)
        {
            element.SetValue(IsFrontButtonProperty, value);
        }

        public static bool GetIsFrontButton(DependencyObject element)
        {
            return (bool) element.GetValue(IsFrontButtonProperty);
        }

        public static void SetIsBackButton(DependencyObject element, bool value)
        {
            element.SetValue(IsBackButtonProperty, value);
        }

        public static bool GetIsBackButton(DependencyObject element)
        {
            return (bool) element.GetValue(IsBackButtonProperty);
        }

        private static void OnIsFrontButtonPropertyChangedCallback(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            // Only Button is supported; setting the flag on any other element throws.
            if (!(dependencyObject is Button button))
            {
                throw new InvalidOperationException();
            }

            // One list entry serves both flags, so clearing the front flag on a button still
            // marked as back keeps it registered.
            if ((bool) args.OldValue && !GetIsBackButton(button))
            {
                var armButton = ArmButtons.FirstOrDefault(x => x.TryGetTarget(out var target) && Equals(target, button));
                if (armButton != null)
                {
                    ArmButtons.Remove(armButton);
                }
            }

            // Clearing the flag stops here and leaves the button's current style as it is.
            if (!(bool) args.NewValue)
            {
                return;
            }

            // Applies the style for the flag just set while arm buttons are active, and the
            // default style otherwise.
            if (CanEnable())
            {
                SetButtonStyle(button, "FrontButtonAction");
            }
            else
            {
                SetDefaultStyle(button);
            }

            // If the back flag is already set, the button is already listed; a second entry would
            // make one press click it twice.
            if (!GetIsBackButton(button))
            {
                ArmButtons.Add(new WeakReference<Button>(button));
            }
        }

        /// <summary>
        /// True only when Enable was called, a monitor is attached and that monitor is not using
        /// the arm as a mouse.
        /// </summary>
        private static bool CanEnable()
        {
            return _isEnabled && _armButtonsMonitor != null && !_armButtonsMonitor.ArmAsMouseEnabled;
        }

        private static void OnIsBackButtonPropertyChangedCallback(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (!(dependencyObject is Button button))
            {
                throw new InvalidOperationException();
            }

            if ((bool) args.OldValue && !GetIsFrontButton(button))
            {
                var armButton = ArmButtons.FirstOrDefault(x => x.TryGetTarget(out var target) && Equals(target, button));
                if (armButton != null)
                {
                    ArmButtons.Remove(armButton);
                }
            }

            if (!(bool) args.NewValue)
            {
                return;
            }

            if (CanEnable())
            {
                SetButtonStyle(button, "BackButtonAction");
            }
            else
            {
                SetDefaultStyle(button);
            }

            if (!GetIsFrontButton(button))
            {
                ArmButtons.Add(new WeakReference<Button>(button));
            }
        }

        private static void SetDefaultStyle(Button button)
        {
            SetButtonStyle(button, "VelnonorUxButtom");
        }

        /// <summary>
        /// FindResource looks up the element tree and application resources. A missing key throws,
        /// which is swallowed here, and the style stays unchanged.
        /// </summary>
        private static void SetButtonStyle(Button button, string styleResourceKey)
        {
            try
            {
                var style = (Style) button.FindResource(styleResourceKey);
                button.Style = style;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Repeated calls do nothing. Monitor events are turned on here only if a monitor is
        /// already attached; otherwise Attach turns them on.
        /// </summary>
        public static void Enable()
        {
            if (_isEnabled)
            {
                return;
            }

            _isEnabled = true;
            _armButtonsMonitor?.EnableEvents();
            UpdateArmButtons(CanEnable());
        }

        /// <summary>
        /// Repeated calls do nothing; every registered button reverts to the default style.
        /// </summary>
        public static void Disable()
        {
            if (!_isEnabled)
            {
                return;
            }

            _isEnabled = false;
            _armButtonsMonitor?.DisableEvents();
            UpdateArmButtons(false);
        }

        /// <summary>
        /// Throws if a monitor is already attached or the argument is null. The closing update uses
        /// the same test as CanEnable, so buttons restyle at once.
        /// </summary>
        public static void Attach(IArmButtonsMonitor armButtonsMonitor)
        {
            if (_armButtonsMonitor != null)
            {
                throw new InvalidOperationException();
            }

            _armButtonsMonitor = armButtonsMonitor ?? throw new ArgumentNullException(nameof(armButtonsMonitor));
            if (_isEnabled)
            {
                _armButtonsMonitor.EnableEvents();
            }

            _armButtonsMonitor.PropertyChanged += OnArmButtonsMonitorPropertyChanged;
            _armButtonsMonitor.FrontButtonPressed += OnArmButtonsMonitorFrontButtonPressed;
            _armButtonsMonitor.BackButtonPressed += OnArmButtonsMonitorBackButtonPressed;
            UpdateArmButtons(_isEnabled && !_armButtonsMonitor.ArmAsMouseEnabled);
        }

        /// <summary>
        /// Throws unless given the monitor currently attached. Its events are unhooked and turned
        /// off before it is dropped, and then all buttons get the default style.
        /// </summary>
        public static void Detach(IArmButtonsMonitor armButtonsMonitor)
        {
            if (_armButtonsMonitor != armButtonsMonitor)
            {
                throw new InvalidOperationException();
            }

            _armButtonsMonitor.PropertyChanged -= OnArmButtonsMonitorPropertyChanged;
            _armButtonsMonitor.FrontButtonPressed -= OnArmButtonsMonitorFrontButtonPressed;
            _armButtonsMonitor.BackButtonPressed -= OnArmButtonsMonitorBackButtonPressed;
            _armButtonsMonitor.DisableEvents();
            _armButtonsMonitor = null;

            UpdateArmButtons(false);
        }

        /// <summary>
        /// Clicks every live registered front button, so marked buttons in several open views all
        /// fire; PerformButtonClick skips any that are not loaded or not enabled.
        /// </summary>
        private static void OnArmButtonsMonitorFrontButtonPressed(object sender, EventArgs eventArgs)
        {
            ForeachArmButton(button =>
            {
                if (GetIsFrontButton(button))
                {
                    PerformButtonClick(button);
                }
            });
        }

        private static void OnArmButtonsMonitorBackButtonPressed(object sender, EventArgs eventArgs)
        {
            ForeachArmButton(button =>
            {
                if (GetIsBackButton(button))
                {
                    PerformButtonClick(button);
                }
            });
        }

        private static void OnArmButtonsMonitorPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only a change of ArmAsMouseEnabled affects styling; other notifications are ignored.
            if (args.PropertyName != nameof(IArmButtonsMonitor.ArmAsMouseEnabled))
            {
                return;
            }

            UpdateArmButtons(_isEnabled && !_armButtonsMonitor.ArmAsMouseEnabled);
        }

        /// <summary>
        /// When enabled is false, every button gets the default style. Otherwise a button with both
        /// flags gets the front style, because the front check comes first.
        /// </summary>
        private static void UpdateArmButtons(bool enabled)
        {
            ForeachArmButton(button =>
            {
                if (!enabled)
                {
                    SetDefaultStyle(button);
                    return;
                }

                if (GetIsFrontButton(button))
                {
                    SetButtonStyle(button, "FrontButtonAction");
                    return;
                }

                if (GetIsBackButton(button))
                {
                    SetButtonStyle(button, "BackButtonAction");
                }
            });
        }

        private static void ForeachArmButton(Action<Button> callback)
        {
            // Iterates over a copy so that dead references can be removed, and callbacks can
            // change the list, without breaking the enumeration.
            foreach (var armButton in ArmButtons.ToArray())
            {
                if (armButton.TryGetTarget(out var button))
                {
                    callback(button);
                }
                else
                {
                    ArmButtons.Remove(armButton);
                }
            }
        }

        private static void PerformButtonClick(Button button)
        {
            // Rechecked so a press is ignored whenever arm buttons are inactive, whatever the
            // monitor raises.
            if (!CanEnable())
            {
                return;
            }

            if (!button.IsLoaded || !button.IsEnabled)
            {
                return;
            }

            // Invoking through the automation peer raises Click as a user click would, including
            // any bound command; focus moves to the button first.
            if (!(new ButtonAutomationPeer(button).GetPattern(PatternInterface.Invoke) is IInvokeProvider invoke))
            {
                return;
            }

            button.Focus();
            invoke.Invoke();
        }
    }
}
