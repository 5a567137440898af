/*
 * Converts values to and from JSON text with System.Text.Json, returning null instead of parsing
 * when the input is blank.
 */
using System.Text;
using System.Text.Json;

namespace InTouch.Sqlite.Services;

internal class Serializer : ISerializer
{
    public async Task<string> SerializeAsync<T>(T value, CancellationToken cancellationToken = default)
    {
        using var stream = new MemoryStream();
        await JsonSerializer.SerializeAsync(stream, value, cancellationToken: cancellationToken);
        // Rewind after writing, or the reader would start at the end and return an empty string.
        stream.Position = 0;
        // StreamReader defaults to UTF-8, which matches the encoding the JSON serializer writes.
        using var reader = new StreamReader(stream);
        return await reader.ReadToEndAsync();
    }

    public async Task<T?> DeserializeAsync<T>(string value, CancellationToken cancellationToken = default) where T : class
    {
        // Null, empty or whitespace-only text yields null rather than a JSON parse error.
        if(string.IsNullOrWhiteSpace(value))
            return null;

        using var stream = new MemoryStream(Encoding.UTF8.GetBytes(value));
        return await JsonSerializer.DeserializeAsync<T>(stream, cancellationToken: cancellationToken);
    }

    public T? Deserialize<T>(string value, CancellationToken cancellationToken = default) where T : class
    {
        return !string.IsNullOrWhiteSpace(value) ? JsonSerializer.Deserialize<T>(value) : null;
    }
}
