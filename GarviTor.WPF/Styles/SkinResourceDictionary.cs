using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GarviTor.WPF.Styles
{
    /// <summary>
    /// The app's colours and themed button styles for the selected skin. Keys: "WindowBackground",
    /// "AccentBrush", "ThemedYesButton", "ThemedNoButton".
    /// </summary>
    public class SkinResourceDictionary : ResourceDictionary
    {
        public enum Skin
        {
            Light,
            Blue
        }

        /// <summary>
        /// Skin loaded by the app on start
        /// </summary>
        public static Skin SelectedSkin { get; set; } = Skin.Light;

        public SkinResourceDictionary()
        {
            var background = SelectedSkin == Skin.Blue ? Color.FromRgb(0xE3, 0xEE, 0xFA) : Colors.White;
            var accent = SelectedSkin == Skin.Blue ? Color.FromRgb(0x1F, 0x5F, 0xA8) : Color.FromRgb(0x5A, 0x5A, 0x5A);
            this["WindowBackground"] = new SolidColorBrush(background);
            this["AccentBrush"] = new SolidColorBrush(accent);
            this["ThemedYesButton"] = ButtonStyle(accent, Colors.White);
            this["ThemedNoButton"] = ButtonStyle(Colors.LightGray, Colors.Black);
        }

        private static Style ButtonStyle(Color background, Color foreground)
        {
            var style = new Style(typeof(Button));
            style.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(background)));
            style.Setters.Add(new Setter(Control.ForegroundProperty, new SolidColorBrush(foreground)));
            style.Setters.Add(new Setter(FrameworkElement.MinWidthProperty, 75d));
            return style;
        }
    }
}
