/*
 * Persisted table mapping an app name to its list of operation reports. Keys are matched without
 * regard to letter case, but the casing first stored is kept. Ensure must run before Update for a
 * new app, because Update resolves the stored key and fails if none exists.
 */
using Flow.Reactive.Streams.Persisted.Table;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InTouch.App.Flow.Operations.Streams;

internal class ServiceSideOperationsHistory : TablePersistedData<string, ICollection<ServiceSideOperationReport>>
{
    /// <summary>
    /// Falls back to the name as given when no stored key matches.
    /// </summary>
    public ICollection<ServiceSideOperationReport> this[string app] => GetData(GetAKey(app));

    public ICollection<ServiceSideOperationReport> Ensure(string app)
    {
        if (!ExistsKey(app))
            UpdateOrInsert(app, new List<ServiceSideOperationReport>());

        // Returns the stored list itself, so adding to it changes table data before Update is
        // called.
        return GetData(Key(app));
    }

    public void Update(string app, ICollection<ServiceSideOperationReport> reports)
    {
        UpdateOrInsert(Key(app), reports);
    }

    /// <summary>
    /// Single throws when no stored key matches or when two keys differ only in letter case.
    /// </summary>
    private string Key(string app) => GetAllKeys().Single(k => k.Equals(app, StringComparison.InvariantCultureIgnoreCase));

    private string GetAKey(string app) => GetAllKeys().SingleOrDefault(k => k.Equals(app, StringComparison.InvariantCultureIgnoreCase)) ?? app;

    private bool ExistsKey(string app) => GetAllKeys().SingleOrDefault(k => k.Equals(app, StringComparison.InvariantCultureIgnoreCase)) is not null;
}
