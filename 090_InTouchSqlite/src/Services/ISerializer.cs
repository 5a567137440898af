/*
 * Turns values into strings and back; deserializing exists in async and sync forms, limits T to
 * classes and may return null.
 */
namespace InTouch.Sqlite.Services;

public interface ISerializer
{
    Task<string> SerializeAsync<T>(T value, CancellationToken cancellationToken = default);
    Task<T?> DeserializeAsync<T>(string value, CancellationToken cancellationToken = default) where T : class;
    T? Deserialize<T>(string value, CancellationToken cancellationToken = default) where T : class;
}
