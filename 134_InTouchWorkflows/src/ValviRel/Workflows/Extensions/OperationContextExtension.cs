/*
 * Maps each OperationContext value to the OperationType of the same name, one case per value. Any
 * other value throws instead of falling back to a default type.
 */
using System;
using InTouch.Domain;
using InTouch.DTO;
using InTouch.IPC.DTOs.OperationEvents;

namespace InTouch.Workflows.Extensions
{
    public static class OperationContextExtension
    {
        public static OperationType ConvertToOperationType(this OperationContext context)
        {
            switch (context)
            {
                case OperationContext.Product:
                    return OperationType.Product;
                case OperationContext.Update:
                    return OperationType.Update;
                case OperationContext.Rollback:
                    return OperationType.Rollback;
                case OperationContext.Repair:
                    return OperationType.Repair; 
                case OperationContext.Uninstall:
                    return OperationType.Uninstall;
                default:
                    // Reached by values with no case, such as an integer cast to OperationContext.
                    // The exception carries both the parameter name and the value that was
                    // rejected.
                    throw new ArgumentOutOfRangeException(nameof(context), context, null);
            }
        }
    }
}
