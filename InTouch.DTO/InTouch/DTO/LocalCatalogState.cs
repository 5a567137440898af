namespace InTouch.DTO;

/// <summary>
/// The catalog state the client asks for at "catalog/localState". The service has no such route
/// and nothing reads a member of it, so it carries none.
/// </summary>
public class LocalCatalogState
{
}
