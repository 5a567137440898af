/*
 * A key and value that belong to one installed version.
 */
namespace InTouch.Domain
{
    public class Property
    {
        public int Id { get; set; }
        public int InstalledVersionId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
