/*
 * Declares a public events stream of GEMALTOStatusUpdate items, each wrapping one
 * CheckLicenseStatus result from the license poller.
 */
using Flow.Reactive.Streams.Ephemeral;
using InTouch.DTO;

namespace InTouch.App.Flow.Presentation.MainPage.Streams
{
    internal class GEMALTOStatusStream : EventsStream<GEMALTOStatusUpdate>
    {
        public override bool Public => true;
    }
    internal class GEMALTOStatusUpdate : StreamData
    {
        public GEMALTOStatusUpdate(CheckLicenseStatus status)
        {
            Status = status;
        }
        public CheckLicenseStatus Status { get; }
    }
}
