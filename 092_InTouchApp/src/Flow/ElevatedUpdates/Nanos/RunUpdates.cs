/*
 * Runs queued elevated updates whenever the ElevatedUpdates query holds items. It passes them all
 * to the setup service's HostAsAdmin and records one UpdateResult per update, carrying that call's
 * boolean result.
 */
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using InTouch.App.Flow.ElevatedUpdates.Services;
using InTouch.App.Flow.ElevatedUpdates.Streams.Internal;

namespace InTouch.App.Flow.ElevatedUpdates.Nanos;

internal class RunUpdates : QueryNano<Streams.Internal.ElevatedUpdates>
{
    private readonly ISetupService _setup;

    public RunUpdates(ISetupService setup)
    {
        _setup = setup;
    }

    public override IObservable<Unit> Connect()
    {
        return Query
            .Where(updates => updates.Items.Any())
            .Select(updates => (SetupAsAdmin: _setup.HostAsAdmin(updates.Items.ToList()), updates))
            .Update<(bool SetupAsAdmin, Streams.Internal.ElevatedUpdates Setups), UpdateResults>(
                this, static (setupAsAdmin, updateResults) =>
                {
                    // HostAsAdmin is called once for the whole list, so every update in the batch
                    // gets the same flag.
                    setupAsAdmin.Setups.Items.ToList()
                        .ForEach(setup => updateResults.Add(new UpdateResult(setup, setupAsAdmin.SetupAsAdmin)));
                });
    }
}
