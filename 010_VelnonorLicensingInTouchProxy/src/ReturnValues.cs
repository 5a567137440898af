namespace Velnonor.Licensing.InTouchProxy;

/// <summary>
/// Could be extended to return a more complex result object.
/// </summary>
internal enum ReturnValues
{
    Ok = 0,
    /// <summary>
    /// Codes are grouped by area in the 0x1000 block: 0x1xxx arguments, 0x2xxx manager, 0x3xxx
    /// service.
    /// </summary>
    UnexpectedError = 0x000001,
    InvalidArguments = 0x001000,
    InvalidOperation = 0x001001,
    LicensingManagerNotStarted = 0x002000,
    LicensingManagerNotInstalled = 0x002001,
    LicensingServiceNotStarted = 0x003000,
}
