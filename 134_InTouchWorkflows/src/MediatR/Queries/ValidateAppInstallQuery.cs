/*
 * Validates a request to install a specific app version. The query carries app name, version,
 * channel, cache and context, and the handler plugs app-specific checks into a shared
 * install-validation base handler. Each check reports a ValidateInstallResult, and a manifest is
 * returned alongside it when one is found.
 */
using System;
using System.Threading;
using MediatR;
using InTouch.MediatR.Definitions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DTO;
using Semver;
using InTouch.Workflows.Services.OperationManager;
using InTouch.Sqlite.Repositories.Healing;
using InTouch.DataServicesClient.MediatR.Queries;

namespace InTouch.Workflows.MediatR.Queries
{    
    public class ValidateAppInstallQueryHandler : ValidateInstallQueryHandler<ValidateAppInstallQuery>
    {
        #region constructor

        public ValidateAppInstallQueryHandler(IMediator mediatR, IManageRunningOperations operationsManager, IHealingRepository healingRepository) : base(mediatR, operationsManager, healingRepository)
        {
        }

        #endregion

        protected override (bool, ValidateInstallResult) CanExecuteOperation(ValidateAppInstallQuery payload)
        {
            // A false answer from the operations manager for this app name maps to
            // WorkflowAlreadyExists; true maps to Valid.
            var valid = OperationsManager.CanExecuteOperationFor(payload.AppName);
            return (valid, (valid) ? ValidateInstallResult.Valid : ValidateInstallResult.WorkflowAlreadyExists);
        }

        protected override bool ExistsRemoteManifest(ValidateAppInstallQuery payload, CancellationToken cancellationToken, bool checkLatest, out Manifest manifest)
        {
            // Blocks on the manifest query's result; a null manifest makes the method return
            // false, and the out manifest is then null.
            manifest = this.MediatR.Send(new GetManifestQuery(payload.AppName, payload.Version, payload.Channel, payload.Cache), cancellationToken).Result;
            return manifest != null;
        }

        protected override bool ValidArguments(ValidateAppInstallQuery payload, out (ValidateInstallResult,Manifest) valueTuple )
        {
            // A null or empty version passes this check. A non-empty one that is not a semantic
            // version under any style, such as "abc", fails with VersionInvalid and no manifest.
            if (!String.IsNullOrEmpty(payload.Version) && !SemVersion.TryParse(payload.Version, SemVersionStyles.Any, out SemVersion _))
            {
                valueTuple = (ValidateInstallResult.VersionInvalid, null);
                return false;
            }

            // The base rules run only once the version is acceptable.
            return base.ValidArguments(payload, out valueTuple);
        }
    }

    public class ValidateAppInstallQuery: ValidateInstallQuery
    {
        internal string Version { get; }

        public ValidateAppInstallQuery(string appName, string version, string channel, OperationContext operationContext, string cache, bool checkLatestRelated)
            : base(appName, channel, operationContext, cache, checkLatestRelated)
        {
            Version = version;
        }
    }

    /// <summary>
    /// Shared request shape for install validation; its result pairs a ValidateInstallResult with
    /// the manifest that was found.
    /// </summary>
    public abstract class ValidateInstallQuery : IQuery<(ValidateInstallResult result, Manifest manifest)>
    {
        #region properties

        internal string AppName { get; }
        internal string Channel { get; }
        internal string Cache { get; }
        internal OperationContext OperationContext { get; }
        internal bool CheckLatestRelated { get; }

        #endregion

        protected ValidateInstallQuery(string appName, string channel, OperationContext operationContext, string cache, bool checkLatestRelated)
        {
            AppName = appName;
            Channel = channel;
            OperationContext = operationContext;
            Cache = cache;
            CheckLatestRelated = checkLatestRelated;
        }
    }
}
