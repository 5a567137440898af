/*
 * Contract for the object that supplies scan data for a project. It takes the current project and
 * reports whether processing can run or is running. It also exposes data-folder, archive and
 * scan-limit settings and can be stopped, closed and disposed.
 */
using PointsLib.Monitoring;
using System;

namespace DataModel
{
    public interface IDataProvider : IDisposable
    {
        #region Public Methods
        void SetCurrentProject(IProject project);
        bool IsProjectSet { get; }
        bool CanProcess { get; }
        bool IsAutoResumeActive { get; set; }
        bool IsProcessing { get; }
        bool CanUpdateSelectedScan { get; }
        string DataFolder { get; set; }
        IProject Project { get; }
        string ArchiveFolder { get; set; }
        bool EnableArchivingSettings { get; set; }
        int MaxScans { get; set; }
        void Stop();
        void CloseProject();
        #endregion
    }
}
