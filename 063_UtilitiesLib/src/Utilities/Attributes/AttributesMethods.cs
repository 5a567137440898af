/*
 * Reads the DescriptionAttribute text from a property of T by name, and returns null when the
 * property or the attribute is missing.
 */
using System.Reflection;
using System.ComponentModel;

namespace Utilities.Attributes
{
    public static class AttributesMethods
    {
        public static string GetDescription<T>(string fieldName)
        {
            string output;
            // GetProperty without binding flags finds only public instance or static properties.
            var info = typeof(T).GetProperty(fieldName);
            if (info != null)
            {
                try
                {
                    // With no attribute present, the [0] index throws, and the catch turns that
                    // into null.
                    output = ((DescriptionAttribute)info.GetCustomAttributes(typeof(DescriptionAttribute), false)[0]).Description;
                }
                catch
                {
                    output = null;
                }
            }
            else
            {
                output = null;
            }

            return output;
        }
    }
}
