/*
 * A RunningOp that also carries a StageStatus, set once in the constructor.
 */
using InTouch.Domain;
using InTouch.DTO;

namespace InTouch.Sqlite.Repositories.Healing
{
    public class RunningStage : RunningOp
    {
        public RunningStage(string app, string version, string channel, StageStatus status, OperationContext context)
            : base(app, version, channel, context)
        {
            Status = status;
        }

        public StageStatus Status { get; }
    }
}
