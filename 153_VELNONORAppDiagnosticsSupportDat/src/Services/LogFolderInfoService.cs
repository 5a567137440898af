/*
 * Turns the context's lookup and change calls into status results. A lookup returns Found with the
 * entry, FailedApplicationCodeNotFound, or GeneralFailure. Registration adds a new entry or
 * updates the existing one for the same code. Exceptions from the context or repository are logged
 * and mapped to GeneralFailure instead of propagating.
 */
using System;
using VELNONOR.AppDiagnostics.SupportData.Logs.DataContracts;
using VELNONOR.AppDiagnostics.SupportData.Logs.Persistence.Context;
using Velnonor.Logging;
using VELNONOR.Utils;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Services
{
    internal class LogFolderInfoService : ILogFolderInfoService
    {
        private readonly ILogsContext _logsContext;

        public LogFolderInfoService(ILogsContext logsContext)
        {
            ArgumentGuard.ArgumentNotNull(logsContext, nameof(logsContext));
            _logsContext = logsContext;
        }

        public (OperationResultStatus operationResult, LogFolderInfo info) GetLogFolderPath(string applicationCode)
        {
            try
            {
                // Checks existence first so a missing code gives the not-found status instead of
                // an EntityNotFoundException. The two calls read the repository separately, so an
                // entry removed between them surfaces as GeneralFailure.
                var result = _logsContext.ExistsWithApplicationCode(applicationCode);
                LogFolderInfo info = null;
                if (result)
                {
                    info = _logsContext.GetByApplicationCode(applicationCode);
                }

                return info == null ? (OperationResultStatus.FailedApplicationCodeNotFound, null) :
                           (OperationResultStatus.Found, info);
            }
            catch (Exception e)
            {
                Log.For(this).Error(e, $"Failed Retrieving the Log folder path for the supplied application code [{applicationCode}]");
            }

            return (OperationResultStatus.GeneralFailure, null);
        }

        public RegistryLogFolderPathResultStatus RegisterLogFolderPath(LogFolderInfo logFolderInfo)
        {
            try
            {
                // An upsert keyed by application code. Update writes only when the stored entry
                // differs, yet Registered is returned either way.
                if (_logsContext.ExistsWithApplicationCode(logFolderInfo.ApplicationCode))
                {
                    _logsContext.Update(logFolderInfo);
                }
                else
                {
                    _logsContext.Add(logFolderInfo);
                }

                return RegistryLogFolderPathResultStatus.Registered;
            }
            catch (Exception ex)
            {
                Log.For(this).Error(ex, $"Failed to register the Log Folder Path [{logFolderInfo.LogFolderPath}] for the given application [{logFolderInfo.ApplicationCode}]");
                return RegistryLogFolderPathResultStatus.GeneralFailure;
            }
        }
    }
}
