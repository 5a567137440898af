/*
 * A scan whose selection state can be read and set.
 */
namespace DataModel.Scans
{
    public interface ISelectableScan : IScan
    {
        bool IsSelected { get; set; }
    }
}
