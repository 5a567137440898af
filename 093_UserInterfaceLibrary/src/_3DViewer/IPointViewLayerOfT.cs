namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// A view layer that shows points of type T.
    /// </summary>
    public interface IViewLayer<T> : IViewLayer
    {
    }

    /// <summary>
    /// A point view layer (with a skip factor) that shows points of type T.
    /// </summary>
    public interface IPointViewLayer<T> : IPointViewLayer, IViewLayer<T>
    {
    }
}
