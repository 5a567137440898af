using System;

namespace InTouch.Domain
{
    /// <summary>
    /// The result of running one prerequisite file for an installed version.
    /// </summary>
    public class PreRequisiteLog
    {
        public int Id { get; set; }
        public DateTimeOffset Date { get; set; }
        public string FileHash { get; set; }
        public virtual File File { get; set; }
        public int InstalledVersionId { get; set; }
        public virtual InstalledVersion InstalledVersion { get; set; }
        public PreRequisiteResult Result { get; set; }
    }
}
