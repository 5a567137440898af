/*
 * Persisted payload holding one InTouchStatus, which the status observers overwrite.
 */
using InTouch.DTO;

using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.Status.Streams;

class InTouchState : PersistedStreamData {
  public InTouchStatus Status { get; set; }
}
