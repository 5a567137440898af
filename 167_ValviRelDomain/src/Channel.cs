/*
 * A named channel that staging records refer to by ChannelId.
 */
namespace InTouch.Domain
{
    public class Channel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
