using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Velnonor.Ux.Controls
{
    /// <summary>
    /// A button which has images instead of content.
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// Identifies the <see cref="ButtonImage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonImageProperty = DependencyProperty
            .Register("ButtonImage", typeof(ImageSource), typeof(ImageButton),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ButtonImageOver"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonImageOverProperty = DependencyProperty
            .Register("ButtonImageOver", typeof(ImageSource), typeof(ImageButton),
            new FrameworkPropertyMetadata(null, ButtonImageOverPropertyChangedCallback));

        /// <summary>
        /// The key stays private so that only this class and its subclasses, through the protected
        /// setter, can change HasButtonImageOver. Outside code can read it or bind to it but cannot
        /// set it.
        /// </summary>
        private static readonly DependencyPropertyKey HasButtonImageOverPropertyKey =
            DependencyProperty.RegisterReadOnly("HasButtonImageOver", typeof(bool), typeof(ImageButton),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="HasButtonImageOver"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HasButtonImageOverProperty = HasButtonImageOverPropertyKey.DependencyProperty;
        /// <summary>
        /// Identifies the <see cref="ButtonImageWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonImageWidthProperty = DependencyProperty
            .Register("ButtonImageWidth", typeof(double), typeof(ImageButton), new UIPropertyMetadata(null));
        /// <summary>
        /// Identifies the <see cref="ButtonImageHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonImageHeightProperty = DependencyProperty
            .Register("ButtonImageHeight", typeof(double), typeof(ImageButton), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the image of button.
        /// </summary>
        /// <value>
        /// The button image.
        /// </value>
        public ImageSource ButtonImage
        {
            get { return (ImageSource)GetValue(ButtonImageProperty); }
            set { SetValue(ButtonImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image to display when the mouse is over the button.
        /// </summary>
        /// <value>
        /// The mouse over image.
        /// </value>
        public ImageSource ButtonImageOver
        {
            get { return (ImageSource)GetValue(ButtonImageOverProperty); }
            set { SetValue(ButtonImageOverProperty, value); }
        }

        private static void ButtonImageOverPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The cast always succeeds because the property is registered with ImageButton as its
            // owner. WPF therefore only calls this callback for ImageButton instances or
            // subclasses.
            var imageButton = (ImageButton)dependencyObject;

            // HasButtonImageOver follows ButtonImageOver. It becomes true when a non-null image is
            // assigned and false when the image is cleared to null. A trigger can test this flag
            // to decide whether a hover image exists, instead of comparing the image itself to
            // null.
            imageButton.HasButtonImageOver = e.NewValue != null;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has button image over.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has button image over; otherwise, <c>false</c>.
        /// </value>
        public bool HasButtonImageOver
        {
            get { return (bool)GetValue(HasButtonImageOverProperty); }
            protected set { SetValue(HasButtonImageOverPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the width of the button image.
        /// </summary>
        /// <value>
        /// The width of the button image.
        /// </value>
        public double ButtonImageWidth
        {
            get { return (double)GetValue(ButtonImageWidthProperty); }
            set { SetValue(ButtonImageWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height of the button image.
        /// </summary>
        /// <value>
        /// The height of the button image.
        /// </value>
        public double ButtonImageHeight
        {
            get { return (double)GetValue(ButtonImageHeightProperty); }
            set { SetValue(ButtonImageHeightProperty, value); }
        }

        /// <summary>
        /// Overriding the default style key makes WPF look up a style keyed by ImageButton rather
        /// than Button. Without this override the inherited Button style would be used.
        /// </summary>
        static ImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }
    }
}
