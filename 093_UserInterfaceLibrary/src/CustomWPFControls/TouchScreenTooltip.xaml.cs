/*
 * Popup subclass carrying a bindable Text string, null by default; InitializeComponent loads its
 * content from markup.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace UserInterfaceLibrary.CustomWPFControls
{
    public partial class TouchScreenTooltip : Popup
    {
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public TouchScreenTooltip()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Plain PropertyMetadata, so changing Text sets no layout or render flags of its own.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
          DependencyProperty.Register("Text", typeof(string), typeof(TouchScreenTooltip),
            new PropertyMetadata(null));
    }

}
