/*
 * Query with no parameters; its handler decides whether InTouch itself can be uninstalled.
 */
using InTouch.MediatR.Definitions;

namespace InTouch.Workflows.MediatR.Queries;

public class ValidateInTouchUninstallQuery : IQuery<ValidateInTouchUninstallResult>
{
}
