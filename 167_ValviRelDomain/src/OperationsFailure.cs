using System;

namespace InTouch.Domain
{
    /// <summary>
    /// The last failed operation of an app: its exit code and the parameters of its message.
    /// </summary>
    public class OperationsFailure
    {
        public int Id { get; set; }
        public DateTimeOffset Date { get; set; }
        public string Parameters { get; set; }
        public string Channel { get; set; }
        public int InstalledVersionId { get; set; }
        public virtual InstalledVersion InstalledVersion { get; set; }
        public string Code { get; set; }
        public OperationType Type { get; set; }
    }
}
