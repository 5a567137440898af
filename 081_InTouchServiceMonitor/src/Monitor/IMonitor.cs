/*
 * Numbers each monitor kind and gives it a description key. Every monitor exposes its kind and a
 * stream of availability flags.
 */
namespace InTouch.ServiceMonitor.Monitor;

using System;
using System.ComponentModel;

public enum MonitorSource
{
    [Description("MonitorSource_Service")]
    Service = 1,
    [Description("MonitorSource_Server")]
    Server = 2,
    [Description("MonitorSource_Healing")]
    Healing = 3,
    [Description("MonitorSource_MessagingBroker")]
    MessagingBroker = 4
}

public interface IMonitor : IDisposable
{
    MonitorSource Source { get; }
    IObservable<bool> IsAvailable { get; }
}
