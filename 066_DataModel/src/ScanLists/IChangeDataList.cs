using DataModel.Scans;
using System;
using System.Collections.Generic;

namespace DataModel.ScanLists
{
    /// <summary>
    /// This interface represents a list of change maps.
    /// </summary>
    public interface IChangeDataList
    {
        /// <summary>
        /// The handler receives the change map that was added or removed.
        /// </summary>
        event EventHandler<IChangeMap> ScanAdded;
        event EventHandler<IChangeMap> ScanRemoved;

        IReadOnlyCollection<IChangeMap> ChangeMaps { get; }

        void AddScan(IChangeMap scan);
        void RemoveScan(IChangeMap scan);
        /// <summary>
        /// Removes the change map by file name rather than by instance.
        /// </summary>
        void RemoveScan(string scanFileName);
    }
}
