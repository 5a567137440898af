using Velnonor.Licensing.InTouchUtilities;

namespace Velnonor.Licensing.InTouchProxy.Runners;

/// <summary>
/// Start service runner.
/// </summary>
internal class StartServiceRunner : IRunner
{
    /// <summary>
    /// Run.
    /// </summary>
    /// <returns>Execution result.</returns>
    public ReturnValues Run()
    {
        // Any failure to start the service gives LicensingServiceNotStarted; no other code is
        // produced here.
        return WindowsServices.StartLicensingService()
            ? ReturnValues.Ok
            : ReturnValues.LicensingServiceNotStarted;
    }
}
