/*
 * Three-way outcome of an install or repair: success, cancellation or failure.
 */
namespace InTouch.Bootstrap.Services.Tasks.InstallOrRepair;

internal enum InstallResult
{
    Success,
    Canceled,
    Failed
}
