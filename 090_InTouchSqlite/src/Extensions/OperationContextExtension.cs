using System;
using InTouch.Domain;
using InTouch.DTO;

namespace InTouch.Sqlite.Extensions;

/// <summary>
/// Maps between the two operation enums one to one, but for Standard, the setup's install; a value
/// added to either enum must be added to both switches.
/// </summary>
public static class OperationContextExtension
{
    public static OperationType ConvertToOperationType(this OperationContext context)
    {
        // Any value outside the known members throws instead of being mapped silently.
        return context switch
        {
            OperationContext.Update => OperationType.Update,
            OperationContext.Delete => OperationType.Delete,
            OperationContext.Install => OperationType.Install,
            OperationContext.Standard => OperationType.Install,
            OperationContext.Uninstall => OperationType.Uninstall,
            OperationContext.Repair => OperationType.Repair,
            _ => throw new ArgumentOutOfRangeException(nameof(context), context, null)
        };
    }

    /// <summary>
    /// Inverse of ConvertToOperationType, so a round trip returns the starting value.
    /// </summary>
    public static OperationContext ConvertToOperationContext(this OperationType type)
    {
        return type switch
        {
            OperationType.Update => OperationContext.Update,
            OperationType.Install => OperationContext.Install,
            OperationType.Uninstall => OperationContext.Uninstall,
            OperationType.Delete => OperationContext.Delete,
            OperationType.Repair => OperationContext.Repair,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }
}
