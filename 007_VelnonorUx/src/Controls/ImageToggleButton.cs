using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Velnonor.Ux.Controls
{
    /// <summary>
    /// A button which has images instead of content.
    /// </summary>
    public class ImageToggleButton : ToggleButton
    {
        /// <summary>
        /// Identifies the <see cref="CheckedImage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedImageProperty = DependencyProperty
            .Register("CheckedImage", typeof(ImageSource), typeof(ImageToggleButton),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="CheckedImageOver"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedImageOverProperty = DependencyProperty
            .Register("CheckedImageOver", typeof(ImageSource), typeof(ImageToggleButton),
            new FrameworkPropertyMetadata(null, CheckedImageOverPropertyChangedCallback));

        /// <summary>
        /// The key is private, so only this class and its subclasses, through the protected setter,
        /// can change HasCheckedImageOver. Other code can only read it or bind to it.
        /// </summary>
        private static readonly DependencyPropertyKey HasCheckedImageOverPropertyKey =
            DependencyProperty.RegisterReadOnly("HasCheckedImageOver", typeof(bool), typeof(ImageToggleButton),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="HasCheckedImageOver"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HasCheckedImageOverProperty = HasCheckedImageOverPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="CheckedToolTipText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedToolTipTextProperty = DependencyProperty
            .Register("CheckedToolTipText", typeof(string), typeof(ImageToggleButton), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="UncheckedImage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UncheckedImageProperty = DependencyProperty
            .Register("UncheckedImage", typeof(ImageSource), typeof(ImageToggleButton),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="UncheckedImageOver"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UncheckedImageOverProperty = DependencyProperty
            .Register("UncheckedImageOver", typeof(ImageSource), typeof(ImageToggleButton),
            new FrameworkPropertyMetadata(null, UncheckedImageOverPropertyChangedCallback));

        /// <summary>
        /// The key is private for the same reason as the checked key: only this class and its
        /// subclasses can set HasUncheckedImageOver.
        /// </summary>
        private static readonly DependencyPropertyKey HasUncheckedImageOverPropertyKey =
            DependencyProperty.RegisterReadOnly("HasUncheckedImageOver", typeof(bool), typeof(ImageToggleButton),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="HasUncheckedImageOver"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HasUncheckedImageOverProperty = HasUncheckedImageOverPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="UncheckedToolTipText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UncheckedToolTipTextProperty = DependencyProperty
            .Register("UncheckedToolTipText", typeof(string), typeof(ImageToggleButton), new UIPropertyMetadata(null));
        /// <summary>
        /// Identifies the <see cref="ImageWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty
            .Register("ImageWidth", typeof(double), typeof(ImageToggleButton), new UIPropertyMetadata(null));
        /// <summary>
        /// Identifies the <see cref="ImageHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty
            .Register("ImageHeight", typeof(double), typeof(ImageToggleButton), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the check image.
        /// </summary>
        /// <value>
        /// The check image.
        /// </value>
        public ImageSource CheckedImage
        {
            get { return (ImageSource)GetValue(CheckedImageProperty); }
            set { SetValue(CheckedImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image to display when the mouse is over the button and it is checked.
        /// </summary>
        /// <value>
        /// The mouse over image.
        /// </value>
        public ImageSource CheckedImageOver
        {
            get { return (ImageSource)GetValue(CheckedImageOverProperty); }
            set { SetValue(CheckedImageOverProperty, value); }
        }

        private static void CheckedImageOverPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // This cast always succeeds because the property is registered with ImageToggleButton
            // as its owner.
            var imageButton = (ImageToggleButton)dependencyObject;

            // HasCheckedImageOver tracks whether CheckedImageOver is non-null. Assigning an image
            // sets it to true, and clearing the image back to null sets it to false. This flag is
            // kept separate from the unchecked flag, so each state can have a hover image or not
            // independently.
            imageButton.HasCheckedImageOver = e.NewValue != null;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has check image over.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has check image over; otherwise, <c>false</c>.
        /// </value>
        public bool HasCheckedImageOver
        {
            get { return (bool)GetValue(HasCheckedImageOverProperty); }
            // The setter is protected so that subclasses can update the flag. Because of the
            // callback, any later change to CheckedImageOver overwrites a value a subclass set
            // here.
            protected set { SetValue(HasCheckedImageOverPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the check tool tip text.
        /// </summary>
        /// <value>
        /// The check text.
        /// </value>
        public string CheckedToolTipText
        {
            // Nothing in this class reads CheckedToolTipText or UncheckedToolTipText. Each is
            // simply stored as a separate value for the checked and unchecked states.
            get { return (string)GetValue(CheckedToolTipTextProperty); }
            set { SetValue(CheckedToolTipTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the uncheck image.
        /// </summary>
        /// <value>
        /// The uncheck image.
        /// </value>
        public ImageSource UncheckedImage
        {
            get { return (ImageSource)GetValue(UncheckedImageProperty); }
            set { SetValue(UncheckedImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image to display when the mouse is over the button and it is unchecked.
        /// </summary>
        /// <value>
        /// The mouse over image.
        /// </value>
        public ImageSource UncheckedImageOver
        {
            get { return (ImageSource)GetValue(UncheckedImageOverProperty); }
            set { SetValue(UncheckedImageOverProperty, value); }
        }

        private static void UncheckedImageOverPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var imageButton = (ImageToggleButton)dependencyObject;

            // This mirrors the checked callback. A non-null UncheckedImageOver sets the flag to
            // true, and null sets it to false. The flag changes only when UncheckedImageOver
            // changes and never reacts to IsChecked.
            imageButton.HasUncheckedImageOver = e.NewValue != null;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has uncheck image over.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has uncheck image over; otherwise, <c>false</c>.
        /// </value>
        public bool HasUncheckedImageOver
        {
            get { return (bool)GetValue(HasUncheckedImageOverProperty); }
            protected set { SetValue(HasUncheckedImageOverPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the uncheck tool tip text.
        /// </summary>
        /// <value>
        /// The uncheck text.
        /// </value>
        public string UncheckedToolTipText
        {
            get { return (string)GetValue(UncheckedToolTipTextProperty); }
            set { SetValue(UncheckedToolTipTextProperty, value); }
        }
        /// <summary>
        /// Gets or sets the width of the image.
        /// </summary>
        /// <value>
        /// The width of the image.
        /// </value>
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height of the image.
        /// </summary>
        /// <value>
        /// The height of the image.
        /// </value>
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }
        /// <summary>
        /// Overriding the default style key makes WPF look up a style keyed by ImageToggleButton
        /// rather than ToggleButton. Without this override the inherited ToggleButton style would
        /// be used.
        /// </summary>
        static ImageToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageToggleButton), new FrameworkPropertyMetadata(typeof(ImageToggleButton)));
        }
    }
}
