/*
 * Defines lookup and change operations over stored log-folder entries, keyed by application code,
 * which LogFolderInfoService builds on.
 */
using System.Collections.Generic;
using VELNONOR.AppDiagnostics.SupportData.Logs.DataContracts;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Persistence.Context
{
    public interface ILogsContext
    {
        bool ExistsWithApplicationCode(string applicationCode);

        LogFolderInfo GetByApplicationCode(string applicationCode);

        IEnumerable<LogFolderInfo> GetAll();

        void Add(LogFolderInfo info);

        void Update(LogFolderInfo info);

        void Delete(LogFolderInfo info);
    }
}
