using System.ComponentModel;

namespace InTouch.ApiControllers.Domain;

public static class EnumExtensions
{
    /// <summary>
    /// The member's [Description] text, or its name when it has none.
    /// </summary>
    public static string ToDescriptionString<T>(this T value) where T : struct
    {
        var member = typeof(T).GetField(value.ToString() ?? string.Empty);
        var description = member?.GetCustomAttributes(typeof(DescriptionAttribute), false)
            .OfType<DescriptionAttribute>()
            .FirstOrDefault();
        return description?.Description ?? value.ToString();
    }
}
