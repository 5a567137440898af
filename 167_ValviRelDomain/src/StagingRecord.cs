using System;

namespace InTouch.Domain
{
    /// <summary>
    /// One staging (or unstaging) of an installed version of an app on a channel.
    /// </summary>
    public class StagingRecord
    {
        public int Id { get; set; }
        public int ApplicationId { get; set; }
        public virtual Application Application { get; set; }
        public int ChannelId { get; set; }
        public virtual Channel Channel { get; set; }
        public int InstalledVersionId { get; set; }
        public virtual InstalledVersion InstalledVersion { get; set; }
        public DateTimeOffset Date { get; set; }
        public StageStatus Status { get; set; }
    }
}
