/*
 * Exposes styling values read from a static WPF resource dictionary and converts its colours to
 * System.Drawing colours for code that draws with GDI+. Each colour is cached after its first
 * successful lookup. When a key is missing, a hard-coded fallback is returned but not cached, so
 * the dictionary is checked again on the next read. The information icon is found indirectly: the
 * dictionary supplies the name of an image in the assembly's resource file.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using Color = System.Drawing.Color;

using ResournceProperties = UserInterfaceLibrary.Properties.Resources;

namespace UserInterfaceLibrary.Styles
{
    public static class StyleComponent
    {
        /// <summary>
        /// The XAML is loaded when the class is first used; if it cannot be loaded, the type
        /// initializer fails and every member of the class throws from then on.
        /// </summary>
        private static System.Windows.ResourceDictionary m_ResourceDictionary =
            new System.Windows.ResourceDictionary
            {
                Source=new Uri("/UserInterfaceLibrary;component/Styles/AcqColours.xaml",
                               UriKind.RelativeOrAbsolute)
            };

        private static System.Nullable<Color> m_DefaultViewerBoundaryColor = null;
        private static System.Nullable<Color> m_DefaultSelectedPointsColor = null;
        private static System.Nullable<Color> m_Red = null;
        private static System.Windows.Media.FontFamily m_BaseFontFamily = null;

        public static Color DefaultViewerBoundaryColor
        {
            get
            {
                if (m_DefaultViewerBoundaryColor != null)
                    return (Color)m_DefaultViewerBoundaryColor;
                // The indexer yields null for an absent key, which selects the fallback.
                object v = m_ResourceDictionary["DefaultViewerBoundaryColor"];

                if (v == null)
                    return Color.Red;
                else
                {
                    // The entry must be a Color, not a brush, or this cast throws.
                    System.Windows.Media.Color col = (System.Windows.Media.Color)v;
                    // Copies each channel, alpha included; for example, an entry of #80FF0000
                    // becomes a half-transparent red with A=128.
                    m_DefaultViewerBoundaryColor = Color.FromArgb(col.A, col.R, col.G, col.B);
                    return (Color)m_DefaultViewerBoundaryColor;
                }
            }
        }

        public static Color DefaultSelectedPointsColor
        {
            get
            {
                if (m_DefaultSelectedPointsColor != null)
                    return (Color)m_DefaultSelectedPointsColor;
                object v = m_ResourceDictionary["DefaultSelectedPointsColor"];

                if (v == null)
                    return Color.Red;
                else
                {
                    System.Windows.Media.Color col = (System.Windows.Media.Color)v;
                    m_DefaultSelectedPointsColor = Color.FromArgb(col.A, col.R, col.G, col.B);
                    return (Color)m_DefaultSelectedPointsColor;
                }
            }
        }

        public static Color Red
        {
            get
            {
                if (m_Red != null)
                    return (Color)m_Red;
                object v = m_ResourceDictionary["BrandRed"];

                // Opaque pure red built from its channels; it has Color.Red's value but is not a
                // named colour.
                if (v == null)
                    return Color.FromArgb(255,255,0,0);
                else
                {
                    System.Windows.Media.Color col = (System.Windows.Media.Color)v;
                    m_Red = Color.FromArgb(col.A, col.R, col.G, col.B);
                    return (Color)m_Red;
                }
            }
        }

        public static System.Windows.Media.FontFamily BaseFontFamily
        { 
            get 
            {
                if (m_BaseFontFamily != null)
                    return m_BaseFontFamily;
                object v = m_ResourceDictionary["BaseFontFamily"];

                if (v == null)
                    return new System.Windows.Media.FontFamily("Calibri");
                else
                    return (System.Windows.Media.FontFamily)v;
            } 
        }

        public static System.Drawing.Bitmap InformationIcon
        {
            get
            {
                object v = m_ResourceDictionary["InformationIconName"];

                if (v == null)
                    return ResournceProperties.Information;
                else
                    return (System.Drawing.Bitmap)ResournceProperties.ResourceManager.GetObject((string)v, ResournceProperties.Culture);
            }
        }
    }
}
