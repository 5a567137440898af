/*
 * Separates progress with a known percentage from open-ended, perpetual progress.
 */
namespace Utilities.ProgressUpdater.Interfaces
{
    public enum ProgressReportType
    {
        Perpetual,
        Percentage,
    }
}
