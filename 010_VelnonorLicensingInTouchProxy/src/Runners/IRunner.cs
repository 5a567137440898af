/*
 * Common contract for operation runners that return a ReturnValues result.
 */
namespace Velnonor.Licensing.InTouchProxy.Runners;

internal interface IRunner
{
    internal ReturnValues Run();
}
