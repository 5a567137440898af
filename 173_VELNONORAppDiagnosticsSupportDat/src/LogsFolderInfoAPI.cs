/*
 * Offers one entry point for registering and looking up an application's log folder and for
 * producing a support data file. Instance() lazily builds a dependency injection container from
 * installers in the entry assembly and two library assemblies, takes the two services from it, and
 * caches the result. Callers get the object through Instance() and then call its members. Each
 * member passes its work to one service and catches exceptions, logging them and returning a
 * fallback: false, an empty string, null or a Faulted result.
 */
using VELNONOR.AppDiagnostics.SupportData.Files.Model;
using VELNONOR.AppDiagnostics.SupportData.Files.Services;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Installers.Extensions;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;
using VELNONOR.AppDiagnostics.SupportData.Logs.DataContracts;
using VELNONOR.AppDiagnostics.SupportData.Logs.Installers;
using VELNONOR.AppDiagnostics.SupportData.Logs.Services;
using VELNONOR.Utils;
using Velnonor.Logging;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Threading;

namespace VELNONOR.AppDiagnostics.SupportData.Api.Services
{
    /// <summary>
    /// Contract that callers hold, so they do not depend on the concrete class or its container
    /// setup.
    /// </summary>
    public interface ILogsFolderInfoApi
    {
        bool RegisterLogFolderPath(string applicationCode, string logFolderPath);
        string GetLogFolderPath(string applicationCode);
        SessionOperationResult GenerateSupportDataFile(FileGenerationInfo fileGenerationInfo, 
                                                       CancellationToken token,
                                                       IProgress<SessionOperationProgressInfo> progressReport = null, 
                                                       AdditionalFileSupportServices additionalFileSupportServices = null);
        IEnumerable<string> GetNameOfAllServices(AdditionalFileSupportServices additionalFileSupportServices = null);
    }

    public class LogsFolderInfoApi : ILogsFolderInfoApi
    {
        /// <summary>
        /// Cached instance shared by every caller. It stays null until the first call to Instance()
        /// builds it.
        /// </summary>
        private static ILogsFolderInfoApi _logsFolderInfoApi;

        private readonly ILogFolderInfoService _logFolderInfoService;
        private readonly ISupportDataFileGeneratorService _supportDataFileGeneratorService;

        /// <summary>
        /// Private, so code outside this assembly cannot create the object without services and
        /// must go through Instance().
        /// </summary>
        private LogsFolderInfoApi()
        {
        }

        /// <summary>
        /// Both services are required. The guards run before the fields are set, so an object is
        /// never left with a missing service.
        /// </summary>
        internal LogsFolderInfoApi(ILogFolderInfoService logFolderInfoService, ISupportDataFileGeneratorService supportDataFileGeneratorService) : this()
        {
            ArgumentGuard.ArgumentNotNull(logFolderInfoService, nameof(logFolderInfoService));
            ArgumentGuard.ArgumentNotNull(supportDataFileGeneratorService, nameof(supportDataFileGeneratorService));

            _logFolderInfoService = logFolderInfoService;
            _supportDataFileGeneratorService = supportDataFileGeneratorService;
        }       

        public static ILogsFolderInfoApi Instance()
        {
            // The container is built only on the first call. Later calls return the cached object
            // without resolving services again.
            if (_logsFolderInfoApi == null)
            {
                var serviceCollection = new ServiceCollection();
                
                // The application that uses this library may have implemented the installers for IServiceCollection.
                // We should check for implementations in this assembly first                
                serviceCollection.InstallServicesInEntryAssembly();
                // Installers are added in this order: the entry assembly first, then the logs
                // assembly, then the files assembly.
                serviceCollection.InstallServicesInAssembly(typeof(ServicesInstaller).Assembly);
                serviceCollection.InstallServicesInAssembly(typeof(VELNONOR.AppDiagnostics.SupportData.Files.Installers.ServicesInstaller).Assembly);

                // ValidateOnBuild makes BuildServiceProvider throw if a registered service cannot
                // be constructed. ValidateScopes rejects scoped services resolved from the root
                // provider.
                var serviceProviderOptions = new ServiceProviderOptions
                {
                    ValidateOnBuild = true,
                    ValidateScopes = true
                };

                var serviceProvider = serviceCollection.BuildServiceProvider(serviceProviderOptions);
                // GetService returns null for an unregistered type. The constructor guards then
                // throw, so Instance() fails instead of caching an object with a missing service.
                var logFolderInfoService = serviceProvider.GetService<ILogFolderInfoService>();                
                var supportDataFileGeneratorService = serviceProvider.GetService<ISupportDataFileGeneratorService>();
                _logsFolderInfoApi = new LogsFolderInfoApi(logFolderInfoService, supportDataFileGeneratorService);
            }

            return _logsFolderInfoApi;
        }

        /// <summary>
        /// Returns true if the creation of the storage file is successful
        /// </summary>
        public bool RegisterLogFolderPath(string applicationCode, string logFolderPath)
        {
            // Checking the untrimmed value first keeps Trim() from running on null. The trimmed
            // check covers whitespace-only input such as "   ".
            ArgumentGuard.ArgumentNotNullOrEmptyString(applicationCode, nameof(applicationCode));
            ArgumentGuard.ArgumentNotNullOrEmptyString(applicationCode.Trim(), nameof(applicationCode));

            ArgumentGuard.ArgumentNotNullOrEmptyString(logFolderPath, nameof(logFolderPath));
            ArgumentGuard.ArgumentNotNullOrEmptyString(logFolderPath.Trim(), nameof(logFolderPath));

            bool success;
            try
            {
                // The untrimmed values are stored. Trimming is only used for validation.
                var LogFolderInfo = new LogFolderInfo(applicationCode, logFolderPath);
                // Only the Registered status counts as success. Any other status, or an exception,
                // gives false.
                success = (_logFolderInfoService.RegisterLogFolderPath(LogFolderInfo) == RegistryLogFolderPathResultStatus.Registered);
            }
            catch (Exception ex)
            {
                Velnonor.Logging.Log.For(this).Error(ex);
                success = false;
            }

            return success;
        }

        public string GetLogFolderPath(string applicationCode)
        {
            ArgumentGuard.ArgumentNotNullOrEmptyString(applicationCode, nameof(applicationCode));
            ArgumentGuard.ArgumentNotNullOrEmptyString(applicationCode.Trim(), nameof(applicationCode));

            // Returned unchanged when the service does not find the code or throws, so callers
            // check for an empty string rather than null.
            var logFolderPath = string.Empty;
            try
            {
                // Both parts are checked because a Found status alone does not make this method
                // read the info object.
                var (resultStatus, logFolderInfo) = _logFolderInfoService.GetLogFolderPath(applicationCode);
                // The path is taken only when the status is Found and the info is non-null.
                if ((resultStatus == OperationResultStatus.Found) && (logFolderInfo != null))
                {
                    logFolderPath = logFolderInfo.LogFolderPath;
                }
            }
            catch (Exception ex)
            {
                Velnonor.Logging.Log.For(this).Error(ex);
            }

            return logFolderPath;
        }

        public IEnumerable<string> GetNameOfAllServices(AdditionalFileSupportServices additionalFileSupportServices = null)
        {
            // Unlike the other members, a failure here gives null rather than an empty sequence.
            IEnumerable<string> names = null;
            try
            {
                // A null additionalFileSupportServices is passed through as-is.
                names = _supportDataFileGeneratorService.GetNameOfAllServices(additionalFileSupportServices);
            }
            catch (Exception ex)
            {
                Velnonor.Logging.Log.For(this).Error(ex);
            }

            return names;
        }

        public SessionOperationResult GenerateSupportDataFile(FileGenerationInfo fileGenerationInfo,
                                                              CancellationToken token,
                                                              IProgress<SessionOperationProgressInfo> progressReport = null,
                                                              AdditionalFileSupportServices additionalFileSupportServices = null)
        {
            // This guard sits outside the try, so a null argument throws to the caller instead of
            // being turned into a Faulted result.
            ArgumentGuard.ArgumentNotNull(fileGenerationInfo, nameof(fileGenerationInfo));

            try
            {
                // The token and progress reporter go straight to the service. An
                // OperationCanceledException thrown by the service is caught below and also
                // becomes a Faulted result.
                return _supportDataFileGeneratorService.GenerateSupportDataFile(fileGenerationInfo, token, progressReport, additionalFileSupportServices);                
            }
            catch (Exception ex)
            {
                // Logging happens before the fallback is built, so the exception details are kept
                // only in the log.
                Velnonor.Logging.Log.For(this).Error(ex);
                // Errors become a Faulted result with an empty message, so the caller still
                // receives a result object.
                return new SessionOperationResult(SessionOperationResult.OperationStatusResult.Faulted, string.Empty);
            }
        }
    }
}
