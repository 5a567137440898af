namespace InTouch.Domain
{
    /// <summary>
    /// A named file of an installed version, pointing at the stored file by its hash.
    /// </summary>
    public abstract class Link
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Hash { get; set; }
        public virtual File File { get; set; }
        public int InstalledVersionId { get; set; }
    }
}
