/*
 * Answers the root-operations query by passing the query's operations straight to the healing
 * repository and returning its result; which operations count as roots is decided by the
 * repository.
 */
using InTouch.Sqlite.Repositories.Healing;
using MediatR;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace InTouch.Workflows.MediatR.Queries;

/// <summary>
///     Gets the root operations of the given operations
/// </summary>
public class GetRootOperationsQueryHandler : InTouch.MediatR.Definitions.IQueryHandler<GetRootOperationsQuery, IReadOnlyCollection<RunningOp>>
{
    private readonly IHealingRepository _healingRepository;

    public GetRootOperationsQueryHandler(IHealingRepository healingRepository)
    {
        _healingRepository = healingRepository;
    }

    public Task<IReadOnlyCollection<RunningOp>> Handle(GetRootOperationsQuery request, CancellationToken cancellationToken)
    {
        // The repository call runs synchronously, so its result is wrapped in an already completed
        // task.
        return Task.FromResult(_healingRepository.GetRootOperations(request.Operations));           
    }
}
