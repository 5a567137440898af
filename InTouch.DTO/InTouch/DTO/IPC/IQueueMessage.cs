namespace InTouch.DTO.IPC;

/// <summary>
/// Marks a message the InTouch programs send each other over the message broker.
/// </summary>
public interface IQueueMessage
{
}
