/*
 * Signals that installing related apps failed, and passes its argument strings unchanged to the
 * WorkflowException base.
 */
using InTouch.IPC.DTOs.Exceptions;

namespace InTouch.Workflows.Exceptions
{
    public class RelatedAppsInstallationFailedException : WorkflowException
    {
        public RelatedAppsInstallationFailedException(IReadOnlyCollection<string> arguments)
            : base(arguments)
        {
        }
    }
}
