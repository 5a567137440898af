/*
 * Persists the state of the refresh process: its current status, the time of its last successful
 * sync, and an error slot for each status step.
 */
using Flow.Reactive.Streams;
using Flow.Reactive.Streams.Persisted;
using InTouch.DTO;
using System.Collections.Concurrent;

namespace InTouch.Service.Flow.Store.Streams;

internal class RefreshInTouchStream : PersistedStream<RefreshInTouchData>
{
	public override RefreshInTouchData InitialState => new();
}

internal class RefreshInTouchData : PersistedStreamData
{
	public RefreshInTouchStatus Status { get; set; }
	public DateTimeOffset? LastSuccessfulSyncDate { get; set; }
	/// <summary>
	/// Keyed by the step's status, and a concurrent dictionary, so steps can record errors
	/// concurrently.
	/// </summary>
	public ConcurrentDictionary<RefreshInTouchStatus, Exception?> ErrorByEachStep { get; set; } = new();
}
