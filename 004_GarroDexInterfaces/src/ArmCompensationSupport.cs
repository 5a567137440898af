using System;

namespace GarroDex.Interfaces
{
    /// <summary>
    /// A bit set: callers mask for FactoryCompensationIsSupported and SecondFactoryCompensationIsSupported.
    /// NoSupport is 0.
    /// </summary>
    [Flags]
    public enum ArmCompensationSupport
    {
        NoSupport = 0x0,
        FactoryCompensationIsSupported = 0x1,
        SecondFactoryCompensationIsSupported = 0x2
    }
}
