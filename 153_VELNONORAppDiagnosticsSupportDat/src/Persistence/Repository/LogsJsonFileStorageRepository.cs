/*
 * Persists the log-folder entry list in one JSON file whose folder and name come from
 * IDataServicesConfigurations. File access is serialized across threads and processes with a named
 * system mutex. Every file check, folder creation, read, write and delete runs inside
 * ExecuteFuncOnMutex, which takes the mutex, runs the step and releases it in a finally block.
 * Failures are logged rather than thrown: a failed read gives an empty list and a failed write
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Helper;
using VELNONOR.AppDiagnostics.SupportData.Logs.DataContracts;
using VELNONOR.AppDiagnostics.SupportData.Logs.Providers;
using Velnonor.Logging;
using VELNONOR.Utils;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Persistence.Repository
{
    internal class LogsJsonFileStorageRepository : IRepository, IDisposable
    {
        private readonly IDataServicesConfigurations _dataServicesConfigurations;
        private readonly IJsonFileDeSerializer _jsonFileDeSerializer;
        private bool _disposed;
        /// <summary>
        /// The mutex is named, so instances built with the same repository name share one lock,
        /// also across processes.
        /// </summary>
        private Mutex _syncObject;

        public LogsJsonFileStorageRepository(IDataServicesConfigurations dataServicesConfigurations,
                                             IJsonFileDeSerializer jsonFileDeSerializer)
        {
            ArgumentGuard.ArgumentNotNull(dataServicesConfigurations, nameof(dataServicesConfigurations));
            ArgumentGuard.ArgumentNotNull(jsonFileDeSerializer, nameof(jsonFileDeSerializer));

            _dataServicesConfigurations = dataServicesConfigurations;
            _jsonFileDeSerializer = jsonFileDeSerializer;
            TraceUtil.TraceIt($"Creating LogsJsonFileStorageRepository with FilePath [{DbFilePath}]");

            // For RepositoryName "Tool.db" the mutex name is "Tool.dbLockMutex".
            CreateOrOpenSyncObject(DbFileName + MutexName);
        }

        private const string MutexName = "LockMutex";
        private string DbFolderPath => _dataServicesConfigurations.RepositoryPath;
        private string DbFileName => _dataServicesConfigurations.RepositoryName;
        private string DbFilePath => Path.Combine(DbFolderPath, DbFileName);

        public IList<LogFolderInfo> Read()
        {
            IList<LogFolderInfo> info = null;
            // The existence check and the read take the mutex separately. If the file disappears
            // between them, the read throws inside ReadFromRepository, the error is logged, and
            // the caller still gets an empty list.
            if (RepositoryFileExists())
            {
                info = ExecuteFuncOnMutex(ReadFromRepository);
            }
            else
            {
                TraceUtil.TraceIt($"Warning=> Cannot read from repository, [{DbFileName}] does not exist");
            }

            // A missing file and a null deserialization result both become a new empty list, so
            // callers never see null.
            return info ?? new List<LogFolderInfo>();
        }

        public bool Write(IList<LogFolderInfo> info)
        {
            // Creates the folder first, under its own mutex acquisition, so the StreamWriter can
            // create the file inside it.
            EnsureRepositoryFolderExists();
            return ExecuteFuncOnMutex(() => WriteToRepository(info));
        }

        public void Delete()
        {
            if (RepositoryFileExists())
            {
                DeleteRepositoryFile();
                TraceUtil.TraceIt($"Deleted repository, [{DbFileName}] (Exists [{File.Exists(DbFilePath)}])");
            }
        }

        private void CreateOrOpenSyncObject(string mutexName)
        {
            // Reuses a mutex that another instance or process already created. Otherwise it
            // creates one that is not initially owned, so the first WaitOne takes it.
            if (!Mutex.TryOpenExisting(mutexName, out _syncObject))
            {
                _syncObject = new Mutex(false, mutexName);
            }
        }

        /// <summary>
        /// A mutex is owned by a thread, so funcToExecute must run synchronously on the calling
        /// thread for ReleaseMutex to succeed. WaitOne blocks with no timeout.
        /// </summary>
        private T ExecuteFuncOnMutex<T>(Func<T> funcToExecute)
        {
            try
            {
                _syncObject.WaitOne();
                return funcToExecute();
            }
            finally
            {
                _syncObject.ReleaseMutex();
            }
        }

        private void EnsureRepositoryFolderExists()
        {
            ExecuteFuncOnMutex(() =>
                               {
                                   IoHelper.CreateFolderWithPermissions(DbFolderPath);
                                   return File.Exists(DbFilePath);
                               });
        }

        private bool RepositoryFileExists()
        {
            return ExecuteFuncOnMutex(() => File.Exists(DbFilePath));
        }

        private void DeleteRepositoryFile()
        {
            ExecuteFuncOnMutex(() =>
                               {
                                   IoHelper.DeleteFile(DbFilePath);
                                   return !File.Exists(DbFilePath);
                               });
        }

        /// <summary>
        /// Any exception, including a missing file or invalid JSON, is logged and becomes null.
        /// </summary>
        private IList<LogFolderInfo> ReadFromRepository()
        {
            IList<LogFolderInfo> info = null;
            try
            {
                info = _jsonFileDeSerializer.DeserializeFromFile(DbFilePath);
                TraceUtil.TraceIt($"Read from repository [{DbFileName}]");
            }
            catch (Exception ex)
            {
                Log.For(this).Error(ex);
            }

            return info;
        }

        /// <summary>
        /// Returns true only when serialization completed; the trace also reports whether the file
        /// now exists.
        /// </summary>
        private bool WriteToRepository(IList<LogFolderInfo> info)
        {
            try
            {
                _jsonFileDeSerializer.SerializeToFile(DbFilePath, info);
                TraceUtil.TraceIt($"Write to repository [{DbFileName}] (Exists [{File.Exists(DbFilePath)}])");
                return true;
            }
            catch (Exception ex)
            {
                Log.For(this).Error(ex);
                return false;
            }
        }

        [ExcludeFromCodeCoverage]
        protected virtual void Dispose(bool disposing)
        {
            // Only the first explicit Dispose closes the mutex handle; later calls do nothing.
            if (!_disposed && disposing)
            {
                _syncObject.Dispose();
            }

            _disposed = true;
        }

        [ExcludeFromCodeCoverage]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
