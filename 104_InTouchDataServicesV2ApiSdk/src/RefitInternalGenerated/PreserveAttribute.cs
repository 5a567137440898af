/*
 * Defines a sealed internal marker attribute, allowed on types and most member kinds, that carries
 * two boolean flags and no logic; compiler warnings are disabled for the whole file.
 */
#pragma warning disable

namespace InTouch.DataServicesV2.Api.Sdk.RefitInternalGenerated
{
    using global::System;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct)]
    sealed class PreserveAttribute : Attribute
    {
        public PreserveAttribute() : base() { }
        /// <summary>
        /// Both flags default to false and, being public fields, can be set as named arguments,
        /// e.g. [Preserve(AllMembers = true)].
        /// </summary>
        public bool AllMembers;
        public bool Conditional;
    }
}
