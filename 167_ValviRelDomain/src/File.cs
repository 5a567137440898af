using System;

namespace InTouch.Domain
{
    /// <summary>
    /// A file of the legacy repository, stored under its hash.
    /// </summary>
    public class File
    {
        public string Hash { get; set; }
        public Guid? ContextId { get; set; }
        public long Size { get; set; }
        public StorageLocationType StorageLocation { get; set; }
    }
}
