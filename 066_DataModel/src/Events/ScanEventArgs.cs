/*
 * Carries one scan of the given scan type as the payload of scan events.
 */
using System;
using DataModel.Scans;

namespace DataModel.Events
{
    public class ScanEventArgs<T> : EventArgs where T : IScan
    {
        public ScanEventArgs(T scan)
        {
            Scan = scan;
        }

        public T Scan { get; }
    }
}
