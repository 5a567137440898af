namespace UserInterfaceLibrary.Filtering
{
    /// <summary>
    /// Defines a filter control to which we can add filtering options
    /// </summary>
    public interface IFilterControl
    {
        /// <summary>
        /// The filterViewModel attached to this filter control (must allow the creation of filters)
        /// </summary>
        IFilterViewModel FilterViewModel { get; }
    }
}
