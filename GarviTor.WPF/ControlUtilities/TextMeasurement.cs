using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace GarviTor.WPF.ControlUtilities
{
    /// <summary>
    /// Sizes of text as a label shows it.
    /// </summary>
    public static class TextMeasurement
    {
        /// <summary>
        /// Width in device-independent pixels of the text in the default UI font at the given size.
        /// </summary>
        public static double LabelWidth(this string text, double fontSize)
        {
            var formattedText = new FormattedText(text ?? "", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                fontSize, Brushes.Black, 1.0);
            return formattedText.Width;
        }
    }
}
