/*
 * Provides a WPF window base that raises a help request from F1 or from code, gated by two
 * dependency properties. The constructor binds F1 to a private command that calls ShowHelp.
 * ShowHelp raises HelpButtonClick only when IsHelpButtonVisible and IsHelpButtonEnabled are both
 * true. Both default to false, so help stays off until they are set, for example by a subclass, a
 * style or a binding.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Velnonor.Ux.Controls
{
    /// <summary>
    /// The application window of the Velnonor screens: a window with an optional help button
    /// (F1 or the button raise HelpButtonClick when it is enabled).
    /// </summary>
    public class VelnonorWindow : Window
    {
        public static readonly DependencyProperty IsHelpButtonVisibleProperty = DependencyProperty.Register(nameof(IsHelpButtonVisible),
            typeof(bool), typeof(VelnonorWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty IsHelpButtonEnabledProperty = DependencyProperty.Register(nameof(IsHelpButtonEnabled),
            typeof(bool), typeof(VelnonorWindow), new PropertyMetadata(false));

        public VelnonorWindow()
        {
            // The binding is added per instance, so every window of this type answers F1 without
            // markup. ModifierKeys.None means F1 pressed alone.
            InputBindings.Add(new KeyBinding(new HelpCommand(this), Key.F1, ModifierKeys.None));
        }

        public event EventHandler HelpButtonClick;

        public bool IsHelpButtonVisible
        {
            get { return (bool)GetValue(IsHelpButtonVisibleProperty); }
            set { SetValue(IsHelpButtonVisibleProperty, value); }
        }

        public bool IsHelpButtonEnabled
        {
            get { return (bool)GetValue(IsHelpButtonEnabledProperty); }
            set { SetValue(IsHelpButtonEnabledProperty, value); }
        }

        /// <summary>
        /// Raises HelpButtonClick when the help button is shown and enabled.
        /// </summary>
        public void ShowHelp()
        {
            if (IsHelpButtonVisible && IsHelpButtonEnabled)
            {
                HelpButtonClick?.Invoke(this, EventArgs.Empty);
            }
        }

        private sealed class HelpCommand : ICommand
        {
            private readonly VelnonorWindow _window;

            public HelpCommand(VelnonorWindow window)
            {
                _window = window;
            }

            /// <summary>
            /// CanExecute never changes, so there is nothing to announce, and the empty accessors
            /// discard subscribers.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            /// <summary>
            /// The command is always executable. The visible and enabled checks happen in ShowHelp
            /// instead, so F1 does nothing silently when help is off.
            /// </summary>
            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter) => _window.ShowHelp();
        }
    }
}
