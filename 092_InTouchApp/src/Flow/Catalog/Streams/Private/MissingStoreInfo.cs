/*
 * Store event with just the app name and an empty license list, so the base indexing runs over
 * nothing.
 */
using InTouch.DTO;
namespace InTouch.App.Flow.Catalog.Streams.Private {
    public class MissingStoreInfo : StoreInfo {
        public MissingStoreInfo(string app) : base(
            new StoreInfoDTO { App = app, LicenseInfoPerChannel = new List<LicenseInfo>() }
        ) { }
    }
}
