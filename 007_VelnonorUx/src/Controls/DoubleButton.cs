using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velnonor.Ux.Controls
{
    /// <summary>
    /// This button is built with two buttons. The Primary being a button that has an image and a label below it.
    /// the Secondary is a possibility to provide a button that could be on carousel slider
    /// </summary>

    public class DoubleButton : Button
    {
        /// <summary>
        /// Identifies the secondary button text
        /// </summary>
        public static readonly DependencyProperty SecondaryBtnTextProperty = DependencyProperty.Register(nameof(SecondaryBtnText), typeof(string), typeof(DoubleButton),
                                                            new UIPropertyMetadata(null));

        /// <summary>
        ///  Identifies the secondary button tooltip text
        /// </summary>
        public static readonly DependencyProperty SecondaryBtnToolTipTextProperty = DependencyProperty.Register(nameof(SecondaryBtnToolTipText), typeof(string),
                                                            typeof(DoubleButton), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the secondary button command
        /// </summary>
        public static readonly DependencyProperty SecondaryBtnCommandProperty = DependencyProperty.Register(nameof(SecondaryBtnCommand), typeof(ICommand),
                                                            typeof(DoubleButton), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the secondary command parameter. Usually this parameter will be the one
        /// who is going to be delivered thru the binded command in view model
        /// </summary>
        public static readonly DependencyProperty SecondaryBtnCommandParameterProperty = DependencyProperty.Register(nameof(SecondaryBtnCommandParameter),
                                                            typeof(object), typeof(DoubleButton), new UIPropertyMetadata(null));

        /// <summary>
        /// The primary part uses the inherited Button members, such as Content, Command and
        /// CommandParameter. Only the secondary part needs the properties declared here, and the
        /// style keyed by this type must wire both parts.
        /// </summary>
        static DoubleButton()
        {
            // Removing this makes the control render as a plain Button, so none of the secondary
            // properties would be shown.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleButton), new FrameworkPropertyMetadata(typeof(DoubleButton)));
        }


        /// <summary>
        /// Secondary button text
        /// </summary>
        public string SecondaryBtnText
        {
            get => (string)GetValue(SecondaryBtnTextProperty);
            set => SetValue(SecondaryBtnTextProperty, value);
        }

        /// <summary>
        /// Second button tooltip text
        /// </summary>
        public string SecondaryBtnToolTipText
        {
            get => (string)GetValue(SecondaryBtnToolTipTextProperty);
            set => SetValue(SecondaryBtnToolTipTextProperty, value);
        }

        /// <summary>
        /// Indicates the secondary button command
        /// </summary>
        public ICommand SecondaryBtnCommand
        {
            get => (ICommand)GetValue(SecondaryBtnCommandProperty);
            set => SetValue(SecondaryBtnCommandProperty, value);
        }

        /// <summary>
        /// Indicates the secondary button command parameter
        /// </summary>
        public object SecondaryBtnCommandParameter
        {
            get => GetValue(SecondaryBtnCommandParameterProperty);
            set => SetValue(SecondaryBtnCommandParameterProperty, value);
        }
    }
}
