namespace InTouch.Domain
{
    /// <summary>
    /// An app another version needs, at least at MinVersion.
    /// </summary>
    public class RelatedAppRequisite
    {
        public int Id { get; set; }
        public int ApplicationId { get; set; }
        public virtual Application Application { get; set; }
        public int? InstalledVersionId { get; set; }
        public string MinVersion { get; set; }
    }
}
