/*
 * Contract for a disposable collection of one scan type. It adds and removes scans by instance or
 * file name, looks them up by file name or unique reference, and checks membership and whether a
 * file exists. Events fire on add and remove.
 */
using DataModel.Events;
using DataModel.Scans;
using System;
using System.Collections.Generic;

namespace DataModel.ScanLists
{
    public interface IScanList<T> : IDisposable where T: IScan
    {
        event EventHandler<ScanEventArgs<T>> ScanAdded;
        event EventHandler<ScanEventArgs<T>> ScanRemoved;

        T GetByFileName(string filename);
        T GetByUniqueReference(Guid uniqueReference);
        IReadOnlyCollection<T> Scans { get; }

        void AddScan(T scan);
        void RemoveScan(T scan);
        void RemoveScan(string scanFileName);

        bool Contains(T scan);
        bool FileExists(string filename);
    }
}
