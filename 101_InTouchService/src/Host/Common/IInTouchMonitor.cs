/*
 * Declares an asynchronous check whose result says whether the service runs.
 */
namespace InTouch.Service.Host.Common
{
    internal interface IInTouchMonitor
    {
        Task<bool> IsServiceRunningAsync();
    }
}
