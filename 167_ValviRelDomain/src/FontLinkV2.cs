/*
 * A font of one installed version. Its file is found by FileHash and FileContextId together,
 * because a FileV2 is stored once per context.
 */
using System;

namespace InTouch.Domain
{
    public class FontLinkV2
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string FileHash { get; set; }
        public Guid FileContextId { get; set; }
        public virtual FileV2 File { get; set; }
        public int InstalledVersionId { get; set; }
        public virtual InstalledVersion InstalledVersion { get; set; }
    }
}
