/*
 * Carries a set of running operations into the mediator so its handler can return the root
 * operations among them.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Healing;
using MediatR;
using System.Collections.Generic;

namespace InTouch.Workflows.MediatR.Queries
{
    public class GetRootOperationsQuery : IQuery<IReadOnlyCollection<RunningOp>>
    {
        public IReadOnlyCollection<RunningOp> Operations { get; }

        public GetRootOperationsQuery(IReadOnlyCollection<RunningOp> operations)
        {
            Operations = operations;
        }
    }
}
