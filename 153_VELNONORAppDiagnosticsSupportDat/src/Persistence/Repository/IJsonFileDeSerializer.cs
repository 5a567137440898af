/*
 * Abstracts reading and writing the whole list of log-folder entries as one JSON file at a given
 * path.
 */
using System.Collections.Generic;
using VELNONOR.AppDiagnostics.SupportData.Logs.DataContracts;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Persistence.Repository
{
    internal interface IJsonFileDeSerializer
    {
        IList<LogFolderInfo> DeserializeFromFile(string filePath);

        void SerializeToFile(string filePath, IList<LogFolderInfo> dbEntities);
    }
}
