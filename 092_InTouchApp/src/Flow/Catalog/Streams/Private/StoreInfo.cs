/*
 * Wraps one app's store DTO as an event and stamps each license with its position in the
 * per-channel list.
 */
using InTouch.DTO;
using Flow.Reactive.Streams.Ephemeral;

namespace InTouch.App.Flow.Catalog.Streams.Private {
    public class StoreInfo : StreamData {
        public StoreInfo(StoreInfoDTO dto) {
            App = dto.App;
            LicenseInfoPerChannel = dto.LicenseInfoPerChannel;

            // Stamps positions in list order, so three licenses get Index 0, 1 and 2.
            LicenseInfoPerChannel
                .Select((item, index) => (item, index))
                .ToList()
                .ForEach(t => t.item.Index = t.index);
        }

        public string App { get; }
        public IReadOnlyCollection<LicenseInfo> LicenseInfoPerChannel { get; }
    }

    internal class StoreInfoStream : EventsStream<StoreInfo> { }
}
