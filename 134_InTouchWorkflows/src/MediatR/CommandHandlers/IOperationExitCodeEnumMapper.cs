/*
 * Contract that turns a status value of type TStatus into an operation exit code.
 */
using InTouch.DTO;

namespace InTouch.Workflows.MediatR.CommandHandlers
{
    public interface IOperationExitCodeEnumMapper<in TStatus>
    {
        OperationExitCodeEnum Map(TStatus status);
    }
}
