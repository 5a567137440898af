/*
 * Public persisted stream of InTouchState, starting at InTouchStatus.Unknown until a status
 * trigger first sets it.
 */
using InTouch.DTO;

using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.Status.Streams;

class InTouchStateStream : PersistedStream<InTouchState> {
  public override bool Public =>
    true;

  public override InTouchState InitialState =>
    new() { Status = InTouchStatus.Unknown };
}
