/*
 * Turns a completed-operation event into a translated error message.
 */
using InTouch.Bootstrap.Services.Translations;
using InTouch.IPC.DTOs.OperationEvents;

namespace InTouch.Bootstrap.Services
{
    public interface ISetupErrorMessageFactory
    {
        Translation Create(OperationCompleted operationCompleted);
    }
}
