/*
 * Holds everything an operation needs to run: manifest, context, id, cancellation source and
 * option flags. The public constructor overloads all funnel into the first constructor, which
 * fills unspecified options with defaults; the protected one adds resume support.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DTO;
using System;
using System.Threading;

namespace InTouch.Workflows.MediatR
{
    /// <summary>
    /// This class encapsulates all information needed to execute any operation
    /// </summary>
    public class WorkflowPayload
    {
        public WorkflowPayload(Manifest manifest, OperationContext context, Guid id, bool skipPrerequisitesExecution, string cache, CancellationTokenSource cancellation, bool checkLatestRelated, bool repairRelatedApps = false, bool canExecuteWhileSystemIsHealing = false)
        {            
            Manifest = manifest;
            Context = context;
            Id = id;
            SkipPrerequisitesExecution = skipPrerequisitesExecution;
            Cache = cache;
            RepairRelatedApps = repairRelatedApps;
            Cancellation = cancellation;
            CheckLatestRelated = checkLatestRelated;
            CanExecuteWhileSystemIsHealing = canExecuteWhileSystemIsHealing;
        }

        /// <summary>
        /// Chains through the overload below with healing-time execution off, ending with no cache,
        /// prerequisites executed and no related-app repair.
        /// </summary>
        public WorkflowPayload(Manifest manifest, OperationContext context, Guid id, CancellationTokenSource cancellation,bool checkLatestRelated) : this(manifest, context, id, cancellation, checkLatestRelated, canExecuteWhileSystemIsHealing: false) { }

        /// <summary>
        /// Defaults the cache to an empty string and sets prerequisites to be executed.
        /// </summary>
        public WorkflowPayload(Manifest manifest, OperationContext context, Guid id, CancellationTokenSource cancellation, bool checkLatestRelated, bool canExecuteWhileSystemIsHealing) : this(manifest, context, id, false, "", cancellation, checkLatestRelated, canExecuteWhileSystemIsHealing: canExecuteWhileSystemIsHealing) { }

        /// <summary>
        /// Same defaults, but lets the caller request repair of related apps.
        /// </summary>
        public WorkflowPayload(Manifest manifest, OperationContext context, bool repairRelatedApps, Guid id, CancellationTokenSource cancellation, bool checkLatestRelated) : this(manifest, context, id, false, "", cancellation, checkLatestRelated, repairRelatedApps) { }

        /// <summary>
        /// Keeps the caller's cache; repair and healing-time execution stay off.
        /// </summary>
        public WorkflowPayload(Manifest manifest, OperationContext context, Guid id, string cache, CancellationTokenSource cancellation, bool checkLatestRelated) : this(manifest, context, id, false, cache, cancellation, checkLatestRelated) { }

        /// <summary>
        /// Overload of the healing and update payloads: no cache and no related apps, and whether an
        /// interrupted run may be resumed.
        /// </summary>
        protected WorkflowPayload(Manifest manifest, OperationContext context, Guid guid, bool isSupportingResume, CancellationTokenSource cancellation) : this(manifest, context, guid, cancellation, checkLatestRelated: false)
        {
            // Only this constructor sets resume support; every public overload leaves it false.
            IsSupportingResume = isSupportingResume;
        }

        public bool IsSupportingResume { get; }

        public Manifest Manifest { get; }

        public OperationContext Context { get; }

        public Guid Id { get; }

        public bool SkipPrerequisitesExecution { get; }

        public bool RepairRelatedApps { get; }

        /// <summary>
        /// The only settable property, so the cache can change after construction; all other values
        /// are fixed.
        /// </summary>
        public string Cache { get; set; }

        public bool CheckLatestRelated { get; }

        public bool CanExecuteWhileSystemIsHealing { get; }

        /// <summary>
        /// Holding the source rather than a token lets holders of the payload trigger cancellation
        /// as well as observe it.
        /// </summary>
        public CancellationTokenSource Cancellation { get; }        
    }
}
