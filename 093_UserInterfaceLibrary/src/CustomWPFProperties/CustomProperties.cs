/*
 * Attached properties for any UIElement: a Highlight flag (false by default) and two colours,
 * HoverColour and BackgroundColour, which default to the same parsed ARGB value. The class has
 * only static members. Each property comes with the static Get/Set pair that XAML uses for
 * attached properties.
 */
using System.Windows;
using System.Windows.Media;

namespace UserInterfaceLibrary.CustomWPFProperties
{

    public class CustomProperties(){

        #region 鼠标悬停后填充色属性
        public static readonly DependencyProperty HighlightProperty
          = DependencyProperty.RegisterAttached("Highlight", typeof(bool), typeof(CustomProperties),
               new PropertyMetadata(false));
        public static void SetHighlight(UIElement element, bool value)
        {
            element.SetValue(HighlightProperty, value);
        }
        public static bool GetHighlight(UIElement element)
        {
            return (bool)element.GetValue(HighlightProperty);
        }
        #endregion

        #region 指定Highlight状态，判断鼠标悬停后的填充色
        /// <summary>
        /// Static initializers run in source order, so this default must stay above
        /// HoverColourProperty, which reads it during registration. If it were moved below, the
        /// metadata would get default(Color).
        /// </summary>
        static readonly Color s_DefaultHoverColourValue = (Color)ColorConverter.ConvertFromString("#FFBEE6FD");
        public static readonly DependencyProperty HoverColourProperty
          = DependencyProperty.RegisterAttached("HoverColour", typeof(Color), typeof(CustomProperties),
               new PropertyMetadata(s_DefaultHoverColourValue));
        public static void SetHoverColour(UIElement element, Color value)
        {
            element.SetValue(HoverColourProperty, value);
        }
        public static Color GetHoverColour(UIElement element)
        {
            return (Color)element.GetValue(HoverColourProperty);
        }
        #endregion

        #region Background默认色
        /// <summary>
        /// Same ordering rule as the hover default. The string is parsed once, when the class is
        /// first initialised.
        /// </summary>
        static readonly Color s_DefaultBackgroundColourValue = (Color)ColorConverter.ConvertFromString("#FFBEE6FD");
        public static readonly DependencyProperty BackgroundColourProperty
          = DependencyProperty.RegisterAttached("BackgroundColour", typeof(Color), typeof(CustomProperties),
               new PropertyMetadata(s_DefaultBackgroundColourValue));
        public static void SetBackgroundColour(UIElement element, Color value)
        {
            element.SetValue(BackgroundColourProperty, value);
        }
        public static Color GetBackgroundColour(UIElement element)
        {
            return (Color)element.GetValue(BackgroundColourProperty);
        }
        #endregion
    }
}
