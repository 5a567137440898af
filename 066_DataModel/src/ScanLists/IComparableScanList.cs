/*
 * Scan list for comparable scans that tracks one selected reference scan and a set of selected
 * comparison scans. It raises events when either selection changes and can clear the comparisons.
 */
using DataModel.Events;
using DataModel.Scans;
using System;
using System.Collections.Generic;

namespace DataModel.ScanLists
{
    public interface IComparableScanList<T> : IScanList<T>, IDisposable where T : IComparableScan
    {
        event EventHandler<ScanEventArgs<T>> ReferenceScanSelectionChanged;
        event EventHandler<ScanEventArgs<T>> ComparisonScanSelectionChanged;

        IReadOnlyCollection<T> SelectedComparisons { get; }
        T SelectedReference { get; }

        void ClearSelectedComparisons();
    }
}
