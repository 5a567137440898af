/*
 * Attribute that holds a caption key on its target, such as the keys on UserTypes members, read
 * back through CaptionName.
 */
using System;

namespace Utilities.Attributes
{
    public class TranslatableDescriptionAttribute : Attribute
    {
        string m_CaptionName;
        public TranslatableDescriptionAttribute(string caption)
        {
            m_CaptionName = caption;
        }

        public string CaptionName
        {
            get { return m_CaptionName; }
        }
    }
}
