/*
 * Describes a stored data file: its name, file name, creation time and optional parent scan ID,
 * with a unique identity and change notification.
 */
using PointsLib;
using System;
using System.ComponentModel;

namespace DataModel
{
    public interface IDataMetaData : IUniquelyIdentifiable, INotifyPropertyChanged
    {
        string Name { get; }
        string Filename { get; }
        DateTime CreationTime { get; }
        Guid? ParentScanID { get; }
    }
}
