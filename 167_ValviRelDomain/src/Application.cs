/*
 * An application by name, with each version of it recorded as installed.
 */
using System.Collections.Generic;

namespace InTouch.Domain
{
    public class Application
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public virtual ICollection<InstalledVersion> InstalledVersion { get; set; } = new List<InstalledVersion>();
    }
}
