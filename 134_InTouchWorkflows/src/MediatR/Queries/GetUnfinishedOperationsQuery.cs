/*
 * Parameterless request whose handler lists running stages and running installations as
 * operations.
 */
using MediatR;
using InTouch.Sqlite.Repositories.Healing;
using System.Collections.Generic;
using InTouch.MediatR.Definitions;

namespace InTouch.Workflows.MediatR.Queries
{
    public class GetUnfinishedOperationsQuery : IQuery<IReadOnlyCollection<RunningOp>>
    {
    }
}
