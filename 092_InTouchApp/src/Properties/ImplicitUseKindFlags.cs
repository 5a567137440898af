using System;

namespace InTouch.App.Properties;

// ReSharper disable InconsistentNaming
[Flags]
public enum ImplicitUseKindFlags
{
    /// <summary>Only entity marked with attribute considered used.</summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

    /// <summary>Indicates implicit access to a member.</summary>
    Access = 1,

    /// <summary>Indicates implicit assignment to a member.</summary>
    Assign = 2,

    /// <summary>
    /// Indicates implicit instantiation of a type with fixed constructor signature.
    /// That means any unused constructor parameters won't be reported as such.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,

    /// <summary>Indicates implicit instantiation of a type.</summary>
    InstantiatedNoFixedConstructorSignature = 8
}
