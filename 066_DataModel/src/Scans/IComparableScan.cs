using System.ComponentModel;

namespace DataModel.Scans
{
    /// <summary>
    /// This is a measurement (a scan), two scans are compared to create a change map.
    /// </summary>
    public interface IComparableScan : IScan, INotifyPropertyChanged
    { 
        bool IsReference { get; set; }
        bool IsComparison { get; set; }

        /// <summary>
        /// The property names sent in PropertyChanged notifications for IsReference and
        /// IsComparison.
        /// </summary>
        string IsReferencePropertyName { get; }
        string IsComparisonPropertyName { get; }
    }
}
