/*
 * Emits a Unit signal whenever settings are reported as updated; disposable.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace GDPR.Core.Services.Settings
{
    public interface IGlobalSettingsMonitor : IDisposable
    {
        IObservable<Unit> SettingsUpdated { get; }
    }
}
