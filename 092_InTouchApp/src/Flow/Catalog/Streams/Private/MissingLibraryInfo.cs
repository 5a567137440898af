/*
 * Event carrying a DTO with only the name set; both scanners filter it out.
 */
using InTouch.DTO;
namespace InTouch.App.Flow.Catalog.Streams.Private {
    public class MissingLibraryInfo : LibraryInfo {
        public MissingLibraryInfo(string app) : base(
            new LibraryInfoDTO { Name = app }
        ) { }
    }
}
