/*
 * Implements the data-provider contract as an inert placeholder. It has no project, reports false
 * from IsProjectSet, CanProcess, IsProcessing and CanUpdateSelectedScan, and its project and stop
 * methods do nothing. The other settable properties only hold whatever value is assigned to them.
 */
using PointsLib;
using PointsLib.Monitoring;
using System;

namespace DataModel.DataProviders
{
    public sealed class BlankDataProvider : IDataProvider
    {
        #region IDataProvider
        public IProject Project => null;
        public string ArchiveFolder { get; set; }
        public int MaxScans { get; set; }
        public bool EnableArchivingSettings { get; set; }
        public bool IsAutoResumeActive { get; set; }
        public bool IsProjectSet => false;
        public bool CanUpdateSelectedScan => false;
        public bool CanProcess => false;
        public bool IsProcessing => false;
        /// <summary>
        /// Reading gives an empty string, but assigning any value throws NotImplementedException,
        /// so code that sets DataFolder on this provider fails.
        /// </summary>
        public string DataFolder { get => ""; set { throw new NotImplementedException(); } }

        public BlankDataProvider()
        {
        }

        public void SetCurrentProject(IProject project)
        {
        }

        public void Stop()
        {
        }

        public void CloseProject()
        {
        }
        #endregion
        #region IDisposable

        private bool disposedValue;

        /// <summary>
        /// Only sets the disposed flag, because there is nothing to release, so calling Dispose
        /// again changes nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
