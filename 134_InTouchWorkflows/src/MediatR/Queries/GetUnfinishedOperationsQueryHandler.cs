/*
 * Builds the list of unfinished operations by reading running stages and running installations
 * from the healing repository. Each record becomes a RunningOp carrying its app, version, channel
 * and context.
 */
using InTouch.Sqlite.Repositories.Healing;
using MediatR;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace InTouch.Workflows.MediatR.Queries
{
    /// <summary>
    /// Gets the list of unfinished intouch operations
    /// </summary>
    public class GetUnfinishedOperationsQueryHandler:InTouch.MediatR.Definitions.IQueryHandler<GetUnfinishedOperationsQuery, IReadOnlyCollection<RunningOp>>
    {
        private readonly IHealingRepository _healingRepository;

        public GetUnfinishedOperationsQueryHandler(IHealingRepository healingRepository)
        {
            _healingRepository = healingRepository;
        }

        public Task<IReadOnlyCollection<RunningOp>> Handle(GetUnfinishedOperationsQuery request, CancellationToken cancellationToken)
        {
            var aggregateOperations = new List<RunningOp>();
            var runningStages = _healingRepository.GetRunningStages();
            var runningInstallations = _healingRepository.GetRunningInstallations();
            // Stages are added before installations and nothing is de-duplicated, so an app that
            // is both staging and installing yields two entries.
            aggregateOperations.AddRange(runningStages.Select(r => new RunningOp(r.App, r.Version, r.Channel, r.Context)));
            aggregateOperations.AddRange(runningInstallations.Select(r => new RunningOp(r.App, r.Version, r.Channel, r.Context)));
            // The work is synchronous; the cast exposes the list as a read-only collection inside
            // a completed task.
            return Task.FromResult((IReadOnlyCollection<RunningOp>)aggregateOperations);           
        }
    }
}
