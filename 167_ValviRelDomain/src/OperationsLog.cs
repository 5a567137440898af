using System;

namespace InTouch.Domain
{
    /// <summary>
    /// One operation requested on an app (install, update, uninstall...), kept for healing and
    /// reporting.
    /// </summary>
    public class OperationsLog
    {
        public int Id { get; set; }
        public string Guid { get; set; }
        public string App { get; set; }
        public string Version { get; set; }
        public string Channel { get; set; }
        public OperationType Type { get; set; }
        public DateTimeOffset Date { get; set; }
        public string Cache { get; set; }
    }
}
