using System;

namespace InTouch.Domain
{
    /// <summary>
    /// A file of the repository, stored under its hash once per file context.
    /// </summary>
    public class FileV2
    {
        public string Hash { get; set; }
        public Guid ContextId { get; set; }
        public long Size { get; set; }
    }
}
