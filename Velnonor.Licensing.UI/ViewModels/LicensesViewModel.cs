/*
 * Mirrors the cache's licence list as a bindable collection of LicenseViewModel rows, converting
 * each change as it arrives. Changes are applied on the main-thread scheduler, so WPF sees
 * collection edits from its own thread. Dispose ends the subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using Velnonor.Licensing.Core.RealtimeCache;
using Velnonor.Licensing.UI.Helpers;
using VELNONOR.Rx.Extensions;
using VELNONOR.Rx.Extensions.Schedulers;

namespace Velnonor.Licensing.UI.ViewModels
{
    /// <summary>
    /// The licences the service currently reports, kept up to date from the real-time cache.
    /// </summary>
    public class LicensesViewModel : IDisposable
    {
        private readonly CompositeDisposable _disposables = new();
        private readonly ReadOnlyObservableCollection<LicenseViewModel> _licenses;

        public LicensesViewModel(IRealTimeCache realTimeCache, ISchedulerProvider schedulerProvider)
        {
            // Transform runs before ObserveOn, on whichever thread the cache publishes from. Bind
            // comes after ObserveOn because it edits the collection the UI is bound to.
            realTimeCache.Licenses.Connect()
                .Transform(l => l.ToViewModel())
                .ObserveOn(schedulerProvider.MainThread)
                .Bind(out _licenses)
                .Subscribe()
                .AddToDisposables(_disposables);
        }

        public ReadOnlyObservableCollection<LicenseViewModel> Licenses => _licenses;

        public void Dispose() => _disposables.Dispose();
    }
}
