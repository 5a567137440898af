/*
 * Names a text resource for one installed version. The text itself is stored once under
 * ResourceHash.
 */
namespace InTouch.Domain
{
    public class ResourceLink
    {
        public int Id { get; set; }
        public int InstalledVersionId { get; set; }
        public string Name { get; set; }
        public string ResourceHash { get; set; }
        public virtual Resource Resource { get; set; }
    }
}
