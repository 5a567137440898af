/*
 * Describes a change map built from two scans: its file and display names, the reference and
 * comparison scan IDs and metadata, an optional parent change map, and whether it is a crop.
 */
using PointsLib;
using System;

namespace DataModel.Scans
{
    public interface IChangeMap : IUniquelyIdentifiable
    {
        string FileName { get; }
        string Name { get; }
        string DisplayName { get; }
        Guid ReferenceScanId { get; }
        Guid ComparisonScanId { get; }
        IDataMetaData ReferenceScan { get; }
        IDataMetaData ComparisonScan { get; }
        Guid? ParentChangeMapID { get; }
        bool IsCrop { get; }
    }
}
