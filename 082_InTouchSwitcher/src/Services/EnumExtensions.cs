/*
 * Reads an enum value's Description attribute and returns an empty string when the member has
 * none. It expects val to be a named member of its enum, because the field is looked up by its
 * ToString name.
 */
using System.ComponentModel;

namespace InTouch.Switcher.Services;

internal static class EnumExtensions
{
    public static string ToDescriptionString<T>(this T val) where T : struct
    {
        var attrib = (DescriptionAttribute[])val.GetType().GetField(val.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

        if (attrib.Length == 0)
        {
            return string.Empty;
        }
        return attrib[0].Description;
    }
}
