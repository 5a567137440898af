/*
 * Scan list that also tracks selection, exposing the selected scans, a single selected scan, a
 * selection-changed event and a way to clear the selection.
 */
using DataModel.Events;
using DataModel.Scans;
using System;
using System.Collections.Generic;

namespace DataModel.ScanLists
{
    public interface ISelectableScanList<T> : IScanList<T>, IDisposable where T: ISelectableScan
    {
        event EventHandler<ScanEventArgs<T>> ScanSelectionChanged;
        IReadOnlyCollection<T> SelectedScans { get; }
        T SelectedScan { get; }

        void ClearSelectedScans();
    }
}
