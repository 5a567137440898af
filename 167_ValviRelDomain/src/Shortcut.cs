/*
 * A shortcut of one installed version, with its name, target path, arguments and description.
 */
namespace InTouch.Domain
{
    public class Shortcut
    {
        public int Id { get; set; }
        public int InstalledVersionId { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string Args { get; set; }
        public string Description { get; set; }
    }
}
