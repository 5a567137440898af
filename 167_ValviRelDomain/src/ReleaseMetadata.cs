/*
 * Pairs a Release object with three related records held only as integer ids.
 */
namespace InTouch.Domain
{
    public class ReleaseMetadata
    {
        public int Id { get; set; }
        public Release Release { get; set; }

        public int ReleaseNotesId { get; set; }
        public int WhatsNewId { get; set; }
        public int EULAId { get; set; }
    }
}
