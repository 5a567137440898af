/*
 * Persisted stream of license data whose initial state is a freshly constructed instance.
 */
using Flow.Reactive.Streams;
using Flow.Reactive.Streams.Persisted;
using InTouch.Workflows.Flow.Licenses.Streams;

namespace InTouch.Service.Flow.Store.Streams;

internal class GEMALTOLicensesStream : PersistedStream<GEMALTOLicenses>
{
	public override GEMALTOLicenses InitialState => new();
}
