/*
 * Keeps licences in a DynamicData source cache keyed by Id, next to a behaviour subject that holds
 * the cache state. Initialize replaces the whole contents and then marks the cache Initialized.
 * Reset clears it and marks it Uninitiated. AddOrUpdate and Remove change entries without touching
 * the state.
 */
using System.Reactive.Subjects;
using DynamicData;
using Velnonor.Licensing.Core.Infrastructure;

namespace Velnonor.Licensing.Core.RealtimeCache
{
    public class RealTimeCache : IRealTimeCache, IRealTimeCachePublisher, IDisposable
    {
        /// <summary>
        /// A licence whose Id is already stored replaces the stored one.
        /// </summary>
        private readonly SourceCache<LicenseModel, string> _licenses = new(l => l.Id);
        private readonly BehaviorSubject<CacheState> _cacheState = new(RealtimeCache.CacheState.Uninitiated);

        public IObservableCache<LicenseModel, string> Licenses => _licenses;

        public CacheState CurrentCacheState => _cacheState.Value;

        public IObservable<CacheState> CacheState => _cacheState;

        public void Initialize(List<LicenseModel> licenses)
        {
            // Clear and add run in one edit, so subscribers get a single change set and never see
            // an empty cache in between.
            _licenses.Edit(cache =>
            {
                cache.Clear();
                cache.AddOrUpdate(licenses);
            });
            // The state is raised after the contents are in place, so a subscriber reacting to
            // Initialized reads the full list.
            _cacheState.OnNext(RealtimeCache.CacheState.Initialized);
        }

        public void AddOrUpdate(List<LicenseModel> licenses) => _licenses.AddOrUpdate(licenses);

        public void Remove(List<string> licenseIds) => _licenses.RemoveKeys(licenseIds);

        public void Reset()
        {
            _licenses.Clear();
            _cacheState.OnNext(RealtimeCache.CacheState.Uninitiated);
        }

        public void Dispose()
        {
            _licenses.Dispose();
            _cacheState.Dispose();
        }
    }
}
