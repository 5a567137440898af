/*
 * Implements entry operations on top of IRepository by reading the full stored list on every call
 * and writing the whole list back after each change. Nothing is cached, so every method sees the
 * latest file contents. Entries are matched by application code with the case-sensitive ==
 * operator, taking the first match. Update and Delete call ExistsWithApplicationCode first and
 * then read again, so each call reads the repository twice.
 */
using System.Collections.Generic;
using System.Linq;
using VELNONOR.AppDiagnostics.SupportData.Logs.DataContracts;
using VELNONOR.AppDiagnostics.SupportData.Logs.Persistence.Exceptions;
using VELNONOR.AppDiagnostics.SupportData.Logs.Persistence.Repository;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Helper;
using VELNONOR.Utils;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Persistence.Context
{
    internal class LogsContext : ILogsContext
    {
        private readonly IRepository _infoRepository;

        public LogsContext(IRepository infoRepository)
        {
            ArgumentGuard.ArgumentNotNull(infoRepository, nameof(infoRepository));
            _infoRepository = infoRepository;
            TraceUtil.TraceIt("Creating LogsContext");
        }

        public bool ExistsWithApplicationCode(string applicationCode)
        {
            var entityExists = GetEntityByApplicationCode(applicationCode) != null;
            var nonExistsMessage = entityExists ? string.Empty : "does not ";
            TraceUtil.TraceIt($"LogsInfo for application [{applicationCode}] {nonExistsMessage}exist on the repository.");

            return entityExists;
        }

        public LogFolderInfo GetByApplicationCode(string applicationCode)
        {
            var entity = GetEntityByApplicationCode(applicationCode);
            // Callers that must avoid this exception check ExistsWithApplicationCode first, as
            // LogFolderInfoService does.
            if (entity == null)
                throw new EntityNotFoundException(applicationCode);

            return entity;
        }

        public IEnumerable<LogFolderInfo> GetAll()
        {
            var entities = Read();
            // Returns an empty sequence, never null, when nothing is stored or the repository
            // returns null.
            if (entities != null && entities.Any())
                return entities;

            return Enumerable.Empty<LogFolderInfo>();
        }

        public void Add(LogFolderInfo info)
        {
            // Appends without checking for an existing entry with the same code. Duplicates are
            // avoided only because LogFolderInfoService checks existence first.
            var entities = Read();
            entities.Add(info);
            Write(entities);
            TraceUtil.TraceIt($"LogsInfo for application [{info.ApplicationCode}] added the repository.");
        }

        public void Update(LogFolderInfo info)
        {
            if (ExistsWithApplicationCode(info.ApplicationCode))
            {
                var entities = Read();
                var entity = entities.First(liDb => liDb.ApplicationCode == info.ApplicationCode);
                // Equals ignores case, so a path that differs only in letter case counts as
                // unchanged and no write happens.
                if (!entity.Equals(info))
                {
                    entity.ApplicationCode = info.ApplicationCode;
                    entity.LogFolderPath = info.LogFolderPath;
                    Write(entities);
                    TraceUtil.TraceIt($"LogsInfo for application [{info.ApplicationCode}] updated in the repository.");
                }
            }
        }

        public void Delete(LogFolderInfo info)
        {
            if (ExistsWithApplicationCode(info.ApplicationCode))
            {
                var entities = Read();
                var entity = entities.First(liDb => liDb.ApplicationCode == info.ApplicationCode);
                entities.Remove(entity);
                Write(entities);
                TraceUtil.TraceIt($"LogsInfo for application [{info.ApplicationCode}] removed from the repository.");
            }
        }

        private IList<LogFolderInfo> Read()
        {
            return _infoRepository.Read();
        }

        private void Write(IList<LogFolderInfo> logsInfo)
        {
            _infoRepository.Write(logsInfo);
        }

        private LogFolderInfo GetEntityByApplicationCode(string applicationCode)
        {
            // Because the registered repository returns an empty list when its file is missing, an
            // unregistered code yields null here rather than an exception.
            var entities = Read();
            if (entities != null && entities.Any())
                return entities.FirstOrDefault(entity => entity.ApplicationCode == applicationCode);

            return null;
        }
    }
}
