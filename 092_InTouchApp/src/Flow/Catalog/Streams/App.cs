/*
 * Models one catalog entry and derives its displayed state from a staged installation, a corrupted
 * attempt, a failed attempt, and per-channel entitlement and trial licenses. Current prefers
 * corruption, then the staged install, then the failure. Channel, version and status follow from
 * Current, or from the licenses when there is none.
 */
using InTouch.Conventions;
using InTouch.Domain;
using InTouch.DTO;
using InstallationStatus = InTouch.DTO.InstallationStatus;
namespace InTouch.App.Flow.Catalog.Streams {
    public class App {
        public App(string name) {
            Name = name;
        }
        public string Name { get; }

        /// <summary>
        /// Keyed by channel; the empty defaults keep the ordering and merging below free of null
        /// dictionaries.
        /// </summary>
        internal IReadOnlyDictionary<string, IReadOnlyCollection<LicenseInfo>> Entitlements { get; set; } = new Dictionary<string, IReadOnlyCollection<LicenseInfo>>();
        internal IReadOnlyDictionary<string, IReadOnlyCollection<LicenseInfo>> Trials { get; set; } = new Dictionary<string, IReadOnlyCollection<LicenseInfo>>();

        public OperationAttempt Corrupted { get; set; }
        public OperationAttempt Failure { get; set; }
        public Installation Staged { get; set; }
        public System.Windows.Media.Imaging.BitmapImage BannerResource { get; set; }

        public bool IsCorrupted => Corrupted is not null;
        public bool IsFailing => Failure is not null;
        public bool IsInstalled => Staged is not null;

        public Installation Current => IsCorrupted
            ? Corrupted
            : IsInstalled
                ? Staged
                : Failure;

        public OperationAttempt CurrentFailure => IsCorrupted
            ? Corrupted
            : Failure;

        /// <summary>
        /// Orders by position in ChannelConventions.Channels; a channel missing from that list gets
        /// index -1 and sorts first.
        /// </summary>
        private IDictionary<string, IReadOnlyCollection<LicenseInfo>> OrderedEntitlements =>
            Entitlements.OrderBy(e => ChannelConventions.Channels.ToList().IndexOf(e.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        private IDictionary<string, IReadOnlyCollection<LicenseInfo>> OrderedTrials =>
            Trials.OrderBy(e => ChannelConventions.Channels.ToList().IndexOf(e.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        /// <summary>
        /// Trials are concatenated before entitlements, so a channel with trial [t] and entitlement
        /// [e] merges to [t, e]; a null list counts as empty.
        /// </summary>
        public IReadOnlyDictionary<string, IReadOnlyCollection<LicenseInfo>> AvailableVersions => OrderedTrials
            .Concat(OrderedEntitlements)
            .ToLookup(kvp => kvp.Key, kvp => kvp.Value ?? new List<LicenseInfo>())
            .ToDictionary(
                grp => grp.Key,
                grp => grp.Aggregate((agg, cur) => agg.Concat(cur).ToList()) as IReadOnlyCollection<LicenseInfo>
            );

        public string Channel => Current?.Channel ?? LatestAvailableChannel;

        /// <summary>
        /// With no licenses at all, this falls back to ChannelConventions.Stable.
        /// </summary>
        public string LatestAvailableChannel =>
            AvailableVersions.FirstOrDefault().Value?.FirstOrDefault()?.Channel ?? ChannelConventions.Stable;

        public string Version => Current?.Version ?? Entitlement?.BuildVersion ?? "undefined";
        public string Exe => Staged?.Exe;
        public string ExeArgs => Staged?.ExeArgs;

        /// <summary>
        /// The first license on the active channel, which can be a trial because trials are merged
        /// first.
        /// </summary>
        public LicenseInfo Entitlement =>
            !AvailableVersions.ContainsKey(Channel)
                ? null
                : AvailableVersions?[Channel].FirstOrDefault();

        public string CommercialVersion =>
            Current?.CommercialVersion ?? Entitlement?.CommercialVersion;

        public InstallationStatus Status =>
            Current?.Status ?? InstallationStatus.Unknown;
        public bool IsService =>
            Staged is not null && Staged.Type is not ApplicationTypes.Executable;
            
        public IEnumerable<string> RelatedApps =>
            Entitlement?.RelatedApps ?? Array.Empty<string>();

        /// <summary>
        /// MemberwiseClone is shallow, so the dictionaries and attempt objects stay shared with the
        /// original; reassign them in the callback instead of mutating them.
        /// </summary>
        public App Update(Action<App> update) {
            var copy = (App) MemberwiseClone();
            update(copy);
            return copy;
        }
    }
}
