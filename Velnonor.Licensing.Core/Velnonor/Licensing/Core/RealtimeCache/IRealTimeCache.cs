using DynamicData;
using Velnonor.Licensing.Core.Infrastructure;

namespace Velnonor.Licensing.Core.RealtimeCache
{
    public enum CacheState
    {
        Uninitiated,
        Initialized,
    }

    /// <summary>
    /// The licences the service currently reports, keyed by licence id.
    /// </summary>
    public interface IRealTimeCache
    {
        IObservableCache<LicenseModel, string> Licenses { get; }

        CacheState CurrentCacheState { get; }

        /// <summary>Current state first, then every change.</summary>
        IObservable<CacheState> CacheState { get; }
    }

    public interface IRealTimeCachePublisher
    {
        void Initialize(List<LicenseModel> licenses);

        void AddOrUpdate(List<LicenseModel> licenses);

        void Remove(List<string> licenseIds);

        /// <summary>Empties the cache and returns it to <see cref="CacheState.Uninitiated"/>.</summary>
        void Reset();
    }
}
