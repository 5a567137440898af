/*
 * Names the operations a command-line command can select for the runner.
 */
namespace Velnonor.Licensing.InTouchProxy;

internal enum Operations
{
    None,
    LicensingManager,
    StartService
}
