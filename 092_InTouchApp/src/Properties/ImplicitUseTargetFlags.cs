using System;

// ReSharper disable InconsistentNaming
namespace InTouch.App.Properties;

[Flags]
public enum ImplicitUseTargetFlags
{
    /// <summary>
    /// Default refers to Itself, declared below, so its value is 1.
    /// </summary>
    Default = Itself,
    Itself = 1,

    /// <summary>Members of entity marked with attribute are considered used.</summary>
    Members = 2,

    /// <summary>Entity marked with attribute and all its members considered used.</summary>
    WithMembers = Itself | Members
}
