/*
 * Draws a glyph string in a centred TextBlock that IconElement hosts as its only visual child. The
 * Glyph and LineHeight change callbacks copy each new value straight into that TextBlock.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VELNONOR.Presentation.Controls.Symbols
{
    /// <summary>
    /// An icon drawn as one glyph of the symbol font.
    /// </summary>
    public class FontIcon : IconElement
    {
        public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register(
            nameof(Glyph), typeof(string), typeof(FontIcon),
            new PropertyMetadata(string.Empty, (d, e) => ((FontIcon)d)._text.Text = (string)e.NewValue));

        /// <summary>
        /// NaN is the TextBlock's automatic line height, so by default no fixed height is imposed.
        /// </summary>
        public static readonly DependencyProperty LineHeightProperty = DependencyProperty.Register(
            nameof(LineHeight), typeof(double), typeof(FontIcon),
            new PropertyMetadata(double.NaN, (d, e) => ((FontIcon)d)._text.LineHeight = (double)e.NewValue));

        /// <summary>
        /// This is created in the constructor, before any property change can reach the callbacks
        /// that use it.
        /// </summary>
        private readonly TextBlock _text;

        public FontIcon()
        {
            FontFamily = new FontFamily("Segoe MDL2 Assets");
            _text = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Center
            };
            // The base class adds it as the visual child and triggers a new measure.
            AddIconElementView(_text);
        }

        public string Glyph
        {
            get => (string)GetValue(GlyphProperty);
            set => SetValue(GlyphProperty, value);
        }

        public double LineHeight
        {
            get => (double)GetValue(LineHeightProperty);
            set => SetValue(LineHeightProperty, value);
        }
    }
}
