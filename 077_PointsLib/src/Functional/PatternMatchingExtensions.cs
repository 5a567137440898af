/*
 * value.Match() starts an action matcher; value.Match<T, U>() starts one returning U, with both
 * types given explicitly.
 */
namespace PointsLib.Functional
{
    public static class PatternMatchingExtensions
    {
        public static PatternMatch<T> Match<T>(this T value)
        {
            return new PatternMatch<T>(value);
        }

        public static PatternMatch<T, U> Match<T, U>(this T value)
        {
            return new PatternMatch<T, U>(value);
        }
    }
}
