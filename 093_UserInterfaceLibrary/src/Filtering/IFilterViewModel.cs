using PointsLib;
using PointsLib.Filtering;

namespace UserInterfaceLibrary.Filtering
{
    /// <summary>
    /// Defines a class that can create filters
    /// </summary>
    public interface IFilterViewModel
    {
        /// <summary>
        /// Flags whether or not we can create a filter at this point
        /// </summary>
        bool CanCreate { get; }

        /// <summary>
        /// Creates a filter (where supported)
        /// </summary>
        /// <typeparam name="T">The type of the points we'll be filtering</typeparam>
        /// <returns>The created filter</returns>
        IPointFilter<T> CreateFilter<T>() where T : I3DCoordinate;
    }
}
