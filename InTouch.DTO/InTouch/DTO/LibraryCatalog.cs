using InTouch.DTO.IPC;

namespace InTouch.DTO;

/// <summary>
/// The apps this machine has: what is staged and what was last tried, per app.
/// </summary>
public class LibraryCatalog : List<LibraryInfoDTO>, IQueueMessage
{
}

public class LibraryInfoDTO
{
    public string Name { get; set; }
    public Installation Current { get; set; }
    public OperationAttempt LastAttempt { get; set; }
}
