/*
 * Wraps one app's library DTO as an event; the scanners read Info, and App mirrors the DTO's Name.
 */
using InTouch.DTO;
using Flow.Reactive.Streams.Ephemeral;

namespace InTouch.App.Flow.Catalog.Streams.Private {
    public class LibraryInfo : StreamData {
        public LibraryInfo(LibraryInfoDTO dto) {
            Info = dto;
        }

        public string App => Info.Name;
        public LibraryInfoDTO Info { get; set; }
    }

    internal class LibraryStream : EventsStream<LibraryInfo> { }
}
