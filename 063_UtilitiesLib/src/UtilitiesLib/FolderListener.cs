/*
 * Wraps a FileSystemWatcher on one folder so callers can pass plain or event-argument callbacks
 * for change, create, delete and rename, then switch notifications on and off. The constructor
 * builds the watcher and hooks every supplied callback. Start and Stop only flip whether events
 * are raised, so callbacks fire only between them. The filter properties read and rewrite the
 * watcher's name-and-extension filter, and Dispose releases the watcher.
 */
using System;
using System.IO;

namespace UtilitiesLib
{
    public class FolderListener : IDisposable
    {
        /// <summary>
        /// Index 1 of the filter split on '.': with the default "*.*" this reads "*", and setting
        /// "txt" rebuilds the filter as "*.txt".
        /// </summary>
        public string FilterExtension
        {
            get
            {
                string[] split = SplitFilter();
                return split[1];
            }

            set
            {
                string[] split = SplitFilter();
                split[1] = value;

                m_Watcher.Filter = string.Join(".", split);
            }
        }

        /// <summary>
        /// Index 0 of the same split: setting "log" on "*.txt" gives "log.txt", and any further
        /// dot-separated parts survive the join unchanged.
        /// </summary>
        public string FilterFilename
        {
            get
            {
                string[] split = SplitFilter();
                return split[0];
            }

            set
            {
                string[] split = SplitFilter();
                split[0] = value;

                m_Watcher.Filter = string.Join(".", split);
            }
        }

        /// <summary>
        /// Each event has two optional hooks. The plain Action ignores sender and arguments, and
        /// the other receives them; when both are given, both are subscribed and both run.
        /// </summary>
        public FolderListener(string path, Action changed = null, Action<object, FileSystemEventArgs> changedEvent = null,
                              Action created = null, Action<object, FileSystemEventArgs> createdEvent = null,
                              Action deleted = null, Action<object, FileSystemEventArgs> deletedEvent = null,
                              Action renamed = null, Action<object, RenamedEventArgs> renamedEvent = null,
                              bool includeSubDirectories = false, NotifyFilters notifyFilters = _defaultFilters)
        {
            // Null or empty paths are rejected with a message-less ArgumentException before any
            // watcher is built.
            if (path == "" || path == null)
            {
                throw new ArgumentException();
            }

            m_Watcher = new FileSystemWatcher(path);
            // Starting from a match-everything filter means the filter properties find both a name
            // part and an extension part.
            m_Watcher.Filter = "*.*";
            m_Watcher.IncludeSubdirectories = includeSubDirectories;
            m_Watcher.NotifyFilter = notifyFilters;

            if (changed != null)
            {
                m_Watcher.Changed += new FileSystemEventHandler((object o, FileSystemEventArgs a) => changed());
            }

            if (changedEvent != null)
            {
                m_Watcher.Changed += new FileSystemEventHandler(changedEvent);
            }

            if (created != null)
            {
                m_Watcher.Created += new FileSystemEventHandler((object o, FileSystemEventArgs a) => created());
            }

            if (createdEvent != null)
            {
                m_Watcher.Created += new FileSystemEventHandler(createdEvent);
            }

            if (deleted != null)
            {
                m_Watcher.Deleted += new FileSystemEventHandler((object o, FileSystemEventArgs a) => deleted());
            }

            if (deletedEvent != null)
            {
                m_Watcher.Deleted += new FileSystemEventHandler(deletedEvent);
            }

            if (renamed != null)
            {
                m_Watcher.Renamed += new RenamedEventHandler((object o, RenamedEventArgs a) => renamed());
            }

            if (renamedEvent != null)
            {
                m_Watcher.Renamed += new RenamedEventHandler(renamedEvent);
            }
        }

        /// <summary>
        /// Any exception from enabling, including the one raised after Dispose has cleared the
        /// watcher, is swallowed and reported as false.
        /// </summary>
        public bool Start()
        {
            try
            {
                m_Watcher.EnableRaisingEvents = true;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Disabling keeps the subscriptions, so a later Start resumes the same callbacks; failures
        /// also come back as false.
        /// </summary>
        public bool Stop()
        {
            try
            {
                m_Watcher.EnableRaisingEvents = false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        private string[] SplitFilter()
        {
            return m_Watcher.Filter.Split('.');
        }
        #region IDisposable Support

        /// <summary>
        /// The flag makes repeated Dispose calls no-ops. The watcher is released only on the
        /// explicit path and then set to null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_DisposedValue)
            {
                if (disposing)
                {
                    m_Watcher.Dispose();
                    m_Watcher = null;
                }
                m_DisposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        private FileSystemWatcher m_Watcher;
        private bool m_DisposedValue;

        /// <summary>
        /// Notification set used when the caller passes none: directory and file names, last access
        /// and last write.
        /// </summary>
        private const NotifyFilters _defaultFilters = NotifyFilters.DirectoryName
                                                        | NotifyFilters.FileName
                                                        | NotifyFilters.LastAccess
                                                        | NotifyFilters.LastWrite;
    }
}
