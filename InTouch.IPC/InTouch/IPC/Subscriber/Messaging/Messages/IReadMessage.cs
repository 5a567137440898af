namespace InTouch.IPC.Subscriber.Messaging.Messages
{
    /// <summary>
    /// A subscriber reads the messages of each type T it implements this for.
    /// </summary>
    public interface IReadMessage<in T>
    {
        void Read(T message);
    }
}
