/*
 * Holds one URI per skin and, each time any of them is assigned, points the dictionary's Source at
 * the URI that matches the global StyleConfiguration.Skin. The skin is read only while these
 * properties are being set, so it has to be chosen before the dictionary is populated. Changing it
 * later reloads nothing.
 */
using System;

namespace UserInterfaceLibrary.Styles
{
    public class SkinResourceDictionary : System.Windows.ResourceDictionary
    {
        private Uri m_DefaultSkin;
        private Uri m_BlueSkin;
        private Uri m_GreySkin;

        public Uri DefaultSkin
        {
            get
            {
                return m_DefaultSkin;
            }
            set
            {
                m_DefaultSkin = value;
                UpdateSource();
            }
        }
        
        public Uri BlueSkin
        {
            get
            {
                return m_BlueSkin;
            }
            set
            {
                m_BlueSkin = value;
                UpdateSource();
            }
        }
        
        public Uri GreySkin
        {
            get
            {
                return m_GreySkin;
            }
            set
            {
                m_GreySkin = value;
                UpdateSource();
            }
        }

        private void UpdateSource()
        {
            Uri source;

            switch (StyleConfiguration.Skin)
            {
                case Skin.Blue:
                    source = BlueSkin;
                    break;
                case Skin.Grey:
                    source = GreySkin;
                    break;
                default:
                    source = DefaultSkin;
                    break;
            }

            // A null target leaves the current source alone, and an equal URI is not assigned
            // again, which avoids reloading the same resources.
            if (source != null && Source != source)
                Source = source;
        }
    }
    
    public static class StyleConfiguration
    {
        public static Skin Skin { get; set; }
    }
}
