namespace InTouch.Conventions.Extensions;

public static class EnumerableExtensions
{
    /// <summary>
    /// Runs the action on every item, at once.
    /// </summary>
    public static void Do<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var item in source)
            action(item);
    }
}
