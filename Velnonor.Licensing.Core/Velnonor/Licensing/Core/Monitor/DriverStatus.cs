namespace Velnonor.Licensing.Core.Monitor
{
    /// <summary>
    /// State of the licence driver behind the licensing service; equal when every value is.
    /// </summary>
    public record DriverStatus(bool Alive, int StatusCode, string LocalizedDescription, bool AreLicensesInitialized)
    {
        public static DriverStatus EmptyDriverStatus { get; } = new(false, 0, string.Empty, false);
    }

    /// <summary>
    /// Driver state plus how often the monitor tried to start the service, and whether it may
    /// try again.
    /// </summary>
    public record ServiceStatus(DriverStatus DriverStatus, int NumberOfTimesTriedToStartService, bool CanTryToStartService);
}
