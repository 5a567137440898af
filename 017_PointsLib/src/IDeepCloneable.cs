namespace PointsLib
{
    /// <summary>
    /// Deep cloning contract that returns a copy typed as T, covariant in T.
    /// </summary>
    public interface IDeepCloneable<out T>
    {
        T DeepClone();
    }
}
