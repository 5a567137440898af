/*
 * Adds to the checkbox four dependency properties that hold an image and a text for the checked
 * state and for the unchecked state. The class itself only stores these values and does not switch
 * between them. The static constructor points the default style key at this type, so a theme style
 * written for it, rather than the plain checkbox style, is the one that can read them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Velnonor.Ux.Controls
{
    /// <summary>
    /// This checkbox can be used as a toggle button that allows us to set text/image when it
    /// has been checked or not
    /// </summary>
    public class CustomCheckBox : CheckBox
    {
        /// <summary>
        /// All four properties default to null, so a state with no image or text set shows nothing
        /// for it unless the style supplies a fallback.
        /// </summary>
        public static readonly DependencyProperty CheckedImageProperty = DependencyProperty.Register(nameof(CheckedImage), typeof(ImageSource),
                                                            typeof(CustomCheckBox), new UIPropertyMetadata(null));

        public static readonly DependencyProperty CheckedTextProperty = DependencyProperty.Register(nameof(CheckedText), typeof(string),
                                                            typeof(CustomCheckBox), new UIPropertyMetadata(null));

        public static readonly DependencyProperty UncheckedImageProperty = DependencyProperty.Register(nameof(UncheckedImage), typeof(ImageSource),
                                                            typeof(CustomCheckBox), new UIPropertyMetadata(null));

        public static readonly DependencyProperty UncheckedTextProperty = DependencyProperty.Register(nameof(UncheckedText), typeof(string),
                                                            typeof(CustomCheckBox), new UIPropertyMetadata(null));

        /// <summary>
        /// The wrapper only passes through to GetValue and SetValue, because XAML and bindings set
        /// the dependency property directly and skip this setter; logic added here would not run
        /// for them.
        /// </summary>
        public ImageSource CheckedImage
        {
            get => (ImageSource)GetValue(CheckedImageProperty);
            set => SetValue(CheckedImageProperty, value);
        }

        public string CheckedText
        {
            get => (string)GetValue(CheckedTextProperty);
            set => SetValue(CheckedTextProperty, value);
        }

        public ImageSource UncheckedImage
        {
            get => (ImageSource)GetValue(UncheckedImageProperty);
            set => SetValue(UncheckedImageProperty, value);
        }

        public string UncheckedText
        {
            get => (string)GetValue(UncheckedTextProperty);
            set => SetValue(UncheckedTextProperty, value);
        }

        /// <summary>
        /// Without this override, WPF would look up the CheckBox style, which knows nothing of the
        /// four properties above.
        /// </summary>
        static CustomCheckBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomCheckBox), new FrameworkPropertyMetadata(typeof(CustomCheckBox)));
        }
    }
}
