using System.ComponentModel;

namespace DataModel.Scans
{
    /// <summary>
    /// A group of 3d points. A scan is a single measurement that was made at a point in time.
    /// </summary>
    public interface IScan : INotifyPropertyChanged
    {
        IDataMetaData Metadata { get; }

        /// <summary>
        /// Display user friendly alternative to the underlying file name for the map.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// True when this scan was cropped from a larger scan.
        /// </summary>
        bool IsCrop {get;}
    }
}
