/*
 * For each available app, extracts the trial licenses that come before its first entitlement in
 * each channel and stores them in the shared catalog. MissingStoreInfo entries are ignored.
 * Licenses are grouped by name and channel and filtered, then regrouped per name into a
 * channel-to-licenses dictionary that Update writes into the catalog.
 */
using Flow.Reactive;
using Flow.Reactive.Services;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Catalog.Streams.Private;
using InTouch.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Catalog.Nanos
{
    internal class TrialsScanner : EventListenerNano<StoreInfo>
    {
        /// <summary>
        /// Example for one name and channel with licenses at Index 0 Trial, 1 Entitled, 2
        /// TrialExpired: firstEntitlementIdx is 1, so only Index 0 is kept. With no Entitled entry
        /// the bound is int.MaxValue and every trial is kept. Channels are unique within a name
        /// after the first grouping, so ToDictionary sees no duplicate keys.
        /// </summary>
        public override IObservable<System.Reactive.Unit> Connect() =>
            Listen
                .Where(notification => notification is not MissingStoreInfo)
                .Select(storeInfo => storeInfo
                    .LicenseInfoPerChannel
                    .ToList()
                    .Select(licenseInfo => licenseInfo))
                .Select(indexedLicenseInfo =>
                    (from l in indexedLicenseInfo
                    group l by new { l.Name, l.Channel } into g

                    let firstEntitlement = g
                        .ToList()
                        .FirstOrDefault(static item => item.Status == LicenseStatus.Entitled)

                    let firstEntitlementIdx = firstEntitlement?.Index ?? int.MaxValue

                    let items = g
                        .ToList()
                        .Where(item => IsTrial(item) && item.Index < firstEntitlementIdx)
                        .Select(item => item)
                    select (g.Key.Name, g.Key.Channel, Licenses: items.ToList())
                    into g
                    group g by g.Name into g
                    select (g.Key, g
                        .Where(x => x.Licenses.Count > 0)
                        .ToDictionary(
                            x => x.Channel,
                            x => (IReadOnlyCollection<LicenseInfo>)x.Licenses.AsReadOnly() ?? new LicenseInfo[] { }))
                    ).ToList())
                .Update<List<(string AppName, Dictionary<string, IReadOnlyCollection<LicenseInfo>> Trials)>, Flow.Catalog.Streams.Catalog>(this, (trials, catalog) =>
                {
                    foreach (var (appName, trialPerChannel) in trials)
                    {
                        // Apps with no qualifying trials in any channel are skipped, leaving their
                        // existing catalog entry and Trials unchanged.
                        if (trialPerChannel.Count is 0)
                            continue;

                        var app = catalog.Ensure(appName);

                        app.Trials = trialPerChannel;
                        catalog.UpdateOrInsert(appName, app);
                    }
                });

        private static bool IsTrial(LicenseInfo licenseInfo) =>
            licenseInfo.Status is LicenseStatus.Trial or LicenseStatus.TrialExpired;
    }
}
