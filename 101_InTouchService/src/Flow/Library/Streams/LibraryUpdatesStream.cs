/*
 * Public persisted LibraryUpdates stream whose initial state is a new LibraryUpdates built on each
 * read.
 */
using Flow.Reactive.Streams.Persisted;
using InTouch.DTO;

namespace InTouch.Service.Flow.Library.Streams
{
    internal class LibraryUpdatesStream : PersistedStream<LibraryUpdates>
    {
        public override LibraryUpdates InitialState => new LibraryUpdates();

        public override bool Public => true;
    }
}
