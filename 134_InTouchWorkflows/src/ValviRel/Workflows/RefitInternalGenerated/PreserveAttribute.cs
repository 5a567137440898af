/*
 * Declares a sealed attribute that can be placed on classes, members, enums, delegates and similar
 * targets. It holds two public boolean fields and is excluded from code coverage.
 */
using System;

namespace InTouch.Workflows.RefitInternalGenerated {
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct)]
    
    sealed class PreserveAttribute : System.Attribute {
        
        public bool AllMembers;
    
        public bool Conditional;
    }
}
