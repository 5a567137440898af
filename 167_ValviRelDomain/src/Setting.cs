/*
 * A key and value not tied to any installed version.
 */
namespace InTouch.Domain
{
    public class Setting
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
