/*
 * Signals that prerequisite installation failed, and passes its argument strings unchanged to the
 * WorkflowException base.
 */
using InTouch.IPC.DTOs.Exceptions;

namespace InTouch.Workflows.Exceptions
{
    public class PreRequisitesInstallationFailedException : WorkflowException
    {
        public PreRequisitesInstallationFailedException(IReadOnlyCollection<string> arguments)
            : base(arguments)
        {
        }
    }
}
