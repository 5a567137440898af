/*
 * UserControl exposing three ImageSource dependency properties, one per button appearance, plus an
 * ICommand property; all are bindable and null by default. The images are registered with
 * AffectsRender, so changing one makes the control render again; the command is not. Each property
 * has a change callback that writes the new value back through its CLR wrapper.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

namespace UserInterfaceLibrary.CustomWPFControls
{
    public partial class PictureButtonControl : UserControl
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public PictureButtonControl()
        {
            // Loads the control's markup. The dependency properties need no setup here, because
            // their defaults come from the registered metadata.
            InitializeComponent();

        }
        /// <summary>
        /// 是否被点击且指针未置于button上
        /// </summary>
        public static readonly DependencyProperty DisabledContentProperty =
              DependencyProperty.Register("DisabledContent",
                typeof(ImageSource),
                typeof(PictureButtonControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnDisabledContentChanged));

        /// <summary>
        /// The changed instance arrives as d. Assigning e.NewValue through the wrapper stores a
        /// value equal to the current one, and WPF raises no further change for an unchanged
        /// effective value, so the callback does not recurse.
        /// </summary>
        private static void OnDisabledContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PictureButtonControl)d).DisabledContent = (ImageSource)e.NewValue;
        }

        public ImageSource DisabledContent
        {
            get => (ImageSource)GetValue(DisabledContentProperty);
            set => SetValue(DisabledContentProperty, value);
        }
        /// <summary>
        /// 未点击且指针未置于button上
        /// </summary>
        public static readonly DependencyProperty EnabledContentProperty =
              DependencyProperty.Register("EnabledContent",
                typeof(ImageSource),
                typeof(PictureButtonControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnEnabledContentChanged));

        /// <summary>
        /// Same write-back pattern as OnDisabledContentChanged, for EnabledContent.
        /// </summary>
        private static void OnEnabledContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PictureButtonControl)d).EnabledContent = (ImageSource)e.NewValue;
        }

        public ImageSource EnabledContent
        {
            get => (ImageSource)GetValue(EnabledContentProperty);
            set => SetValue(EnabledContentProperty, value);
        }
        /// <summary>
        /// 指针置于button上且左键未被点击
        /// </summary>
        public static readonly DependencyProperty MouseOverContentProperty =
              DependencyProperty.Register("MouseOverContent",
                typeof(ImageSource),
                typeof(PictureButtonControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnMouseOverContentChanged));

        /// <summary>
        /// Same write-back pattern, for MouseOverContent.
        /// </summary>
        private static void OnMouseOverContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PictureButtonControl)d).MouseOverContent = (ImageSource)e.NewValue;
        }

        public ImageSource MouseOverContent
        {
            get => (ImageSource)GetValue(MouseOverContentProperty);
            set => SetValue(MouseOverContentProperty, value);
        }

        /// <summary>
        /// Registered with FrameworkPropertyMetadataOptions.None, so swapping the command neither
        /// re-renders nor re-measures the control.
        /// </summary>
        public static readonly DependencyProperty ButtonClickCommandProperty =
          DependencyProperty.Register("ButtonClickCommand",
            typeof(ICommand),
            typeof(PictureButtonControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, ButtonClickCommandChanged));

        /// <summary>
        /// Write-back callback for ButtonClickCommand. The cast to ICommand accepts null, which is
        /// also the default.
        /// </summary>
        private static void ButtonClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PictureButtonControl)d).ButtonClickCommand = (ICommand)e.NewValue;
        }

        public ICommand ButtonClickCommand
        {
            get => (ICommand)GetValue(ButtonClickCommandProperty);
            set => SetValue(ButtonClickCommandProperty, value);
        }
    }
}
