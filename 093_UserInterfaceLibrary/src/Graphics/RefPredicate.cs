namespace UserInterfaceLibrary.Graphics
{
    /// <summary>
    /// Delegate to simulate a C++ style predicate in the PointStreamSorting architecture
    /// </summary>
    public delegate bool RefPredicate<T>(ref T t, int n);
}
