/*
 * Read-only pair of two values. Tuple.New infers both type arguments, and the constructor is
 * reachable only inside this assembly.
 */
namespace InTouch.Bootstrap.Services
{
    internal static class Tuple
    {
        public static Tuple<T1, T2> New<T1, T2>(T1 first, T2 second)
        {
            return new Tuple<T1, T2>(first, second);
        }
    }

    internal class Tuple<T1, T2> 
    {
        public T1 First { get; }
        public T2 Second { get; }

        internal Tuple(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }
    }
}
