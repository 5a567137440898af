/*
 * Adds a Version string to the members inherited from Link.
 */
namespace InTouch.Domain
{
    public class FontLink : Link
    {
        public string Version { get; set; }
    }
}
