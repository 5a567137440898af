/*
 * A persisted table of report lists, keyed by app name, where lookups ignore case. Ensure
 * guarantees that a list exists before callers add to it.
 */
using System.Collections.Generic;
using System.Linq;
using Flow.Reactive.Streams.Persisted.Table;

namespace InTouch.App.Flow.Operations.Streams;

internal class OperationsHistory : TablePersistedData<string, ICollection<OperationReport>>
{
    public ICollection<OperationReport> this[string app] => GetData(GetAKey(app));

    /// <summary>
    /// The existence check ignores case. A missing app is inserted under the exact casing passed
    /// in, and the list is then read back through the key that matches.
    /// </summary>
    public ICollection<OperationReport> Ensure(string app)
    {
        if (!ExistsKey(app))
        {
            UpdateOrInsert(app, new List<OperationReport>());
        }
        
        return GetData(Key(app));
    }
    
    public void Update(string app, ICollection<OperationReport> reports)
        => UpdateOrInsert(Key(app), reports);

    /// <summary>
    /// Single throws when no stored key matches. It also throws when two stored keys differ only in
    /// case.
    /// </summary>
    private  string Key(string app) 
        => GetAllKeys().Single(k => k.Equals(app, System.StringComparison.InvariantCultureIgnoreCase));

    /// <summary>
    /// Unlike Key, this falls back to the raw app name when no stored key matches, so the indexer
    /// does not throw on an unknown app.
    /// </summary>
    private  string GetAKey(string app) 
        => GetAllKeys().SingleOrDefault(k => k.Equals(app, System.StringComparison.InvariantCultureIgnoreCase)) ?? app;

    private  bool ExistsKey(string app) 
        => GetAllKeys().SingleOrDefault(k => k.Equals(app, System.StringComparison.InvariantCultureIgnoreCase)) != null;
}
