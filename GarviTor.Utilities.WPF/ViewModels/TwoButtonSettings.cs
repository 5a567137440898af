/*
 * Keeps a label and an optional command for each of two buttons, and derives each button's
 * visibility from whether it has a command. Every change assigns the text and command first and
 * then invokes the stored callback, so the callback always reads the new values. ClearAllButtons
 * resets both buttons before making one callback.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GarviTor.WPF.MVVMComponents;

namespace GarviTor.Utilities.WPF.ViewModels
{
    /// <summary>
    /// Text and action of a panel's two buttons; a button with no action is hidden. Every change calls
    /// the update action given on construction (which puts these settings on the panel shown).
    /// </summary>
    public class TwoButtonSettings
    {
        private readonly Action m_ButtonSettingsUpdated;

        public TwoButtonSettings(Action buttonSettingsUpdated)
        {
            m_ButtonSettingsUpdated = buttonSettingsUpdated;
        }

        public string Button1Text { get; private set; } = "";
        public ICommand Button1Command { get; private set; }
        /// <summary>
        /// Hidden rather than Collapsed, so in WPF a button without a command still keeps its
        /// layout space.
        /// </summary>
        public Visibility Button1Visibility => Button1Command == null ? Visibility.Hidden : Visibility.Visible;

        public string Button2Text { get; private set; } = "";
        public ICommand Button2Command { get; private set; }
        public Visibility Button2Visibility => Button2Command == null ? Visibility.Hidden : Visibility.Visible;

        public void SetButton1(string text, Action action)
        {
            Button1Text = text;
            // A null action gives a null command, which is what makes Button1Visibility report
            // Hidden.
            Button1Command = action == null ? null : new Command(action);
            m_ButtonSettingsUpdated?.Invoke();
        }

        public void SetButton2(string text, Action action)
        {
            Button2Text = text;
            Button2Command = action == null ? null : new Command(action);
            m_ButtonSettingsUpdated?.Invoke();
        }

        public void ClearButton1() => SetButton1("", null);

        public void ClearButton2() => SetButton2("", null);

        public void ClearAllButtons()
        {
            // Resetting both buttons here, rather than calling ClearButton1 and ClearButton2,
            // makes one callback instead of two.
            Button1Text = Button2Text = "";
            Button1Command = Button2Command = null;
            m_ButtonSettingsUpdated?.Invoke();
        }
    }
}
