/*
 * Stores the complete list of log-folder entries as a unit: read it all, overwrite it all, or
 * delete the store.
 */
using System.Collections.Generic;
using VELNONOR.AppDiagnostics.SupportData.Logs.DataContracts;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Persistence.Repository
{
    public interface IRepository
    {
        IList<LogFolderInfo> Read();
        bool Write(IList<LogFolderInfo> info);
        void Delete();
    }
}
