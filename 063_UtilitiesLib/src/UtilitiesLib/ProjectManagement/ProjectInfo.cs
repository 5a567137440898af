using System;
using System.Linq;
using UtilitiesLib.DatabaseManager;
using System.IO;

namespace UtilitiesLib.ProjectManagement
{
    /// <summary>
    /// The projectInfo does not hold the connection information as this may be updated
    /// on a per session basis. The active project may also change with a session. Therefore
    /// if the bound file is moved there will be a new unique file with the new details.
    /// </summary>
    public class ProjectInfo : DatabaseObject<ProjectInfo>
    {
        private string m_ProjectPath;
        private bool m_IsProjectActive;
        private DateTime m_LastAccessed;

        /// <summary>
        /// The unique path is the record's identity; moving the bound file yields a separate record
        /// rather than updating this one.
        /// </summary>
        [DatabaseField,
            UniqueField]
        public virtual string ProjectPath 
        {
            get => m_ProjectPath;
            set => m_ProjectPath = value;
        }

        /// <summary>
        /// Derived from the stored path on every read and not persisted, so it always follows
        /// ProjectPath.
        /// </summary>
        public virtual string ProjectName => Path.GetFileName(m_ProjectPath);

        [DatabaseField]
        public virtual bool IsProjectActive
        {
            get => m_IsProjectActive;
            set => m_IsProjectActive = value;
        }

        [DatabaseField]
        public virtual DateTime LastAccessed
        {
            get => m_LastAccessed;
            set => m_LastAccessed = value;
        }

        /// <summary>
        /// Parameterless constructor kept for the persistence layer to materialise records; callers
        /// use CreateNew.
        /// </summary>
        protected ProjectInfo() { }

        private ProjectInfo(string projectPath, bool isProjectActive, DateTime lastAccessed)
        {
            m_ProjectPath = projectPath;
            m_IsProjectActive = isProjectActive;
            m_LastAccessed = lastAccessed;
        }

        /// <summary>
        /// Creates a new projectInfo with the inital given projectPath.
        /// </summary>
        /// <param name="projectPath"></param>
        /// <returns></returns>
        public static ProjectInfo CreateNew(string projectPath)
        {
            // New records start inactive and stamped with local time; nothing is saved until Save
            // is called.
            return new ProjectInfo(projectPath, false, DateTime.Now);
        }

        /// <summary>
        /// Gets the current active setting of the specified project. If it can't
        /// find the given path it will return false.
        /// </summary>
        /// <param name="projectPath"></param>
        /// <returns></returns>
        public static bool GetProjectActive(string projectPath)
        {
            // A missing record reads as inactive, so callers cannot tell "not found" from
            // "inactive".
            var projectInfo = LoadSingle(projectPath);
            if (projectInfo == null)
            {
                return false;
            }
            else
            {
                return projectInfo.IsProjectActive;
            }
        }

        /// <summary>
        /// Sets whether the active project flag is true or false. 
        /// If nothing is found it will just exit, otherwise it will save the changes made
        /// to the object. 
        /// </summary>
        /// <param name="projectPath"></param>
        public static void SetProjectActive(string projectPath, bool isProjectActive)
        {
            var projectInfo = LoadSingle(projectPath);
            if (projectInfo == null)
            {
                // An unknown path is ignored silently; no record is created.
                return;
            }
            else
            {
                projectInfo.IsProjectActive = isProjectActive;
                projectInfo.Save();
            }
        }

        /// <summary>
        /// Loads a project info for the given path. If one isn't found then null
        /// will be returned.
        /// </summary>
        /// <param name="projectPath"></param>
        /// <returns></returns>
        public static ProjectInfo LoadSingle(string projectPath)
        {
            // Matches the path exactly as stored, so a differently cased or relative form of the
            // same path finds nothing.
            return DatabaseObject<ProjectInfo>.Load(x => x.ProjectPath == projectPath)
                .FirstOrDefault();
        }
    }
}
