/*
 * Disposable client that registers a system healing intent and reports whether healing is running.
 */
namespace InTouch.ServiceMonitor.Monitor.Healing;

using System.Threading.Tasks;
using System;

public interface IHealingClient : IDisposable
{
    Task RegisterSystemHealingIntent();
    Task<bool> IsRunning();
}
