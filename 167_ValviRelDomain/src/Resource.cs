namespace InTouch.Domain
{
    /// <summary>
    /// A text resource of a manifest, stored once under its hash.
    /// </summary>
    public class Resource
    {
        public string Hash { get; set; }
        public string Content { get; set; }
    }
}
