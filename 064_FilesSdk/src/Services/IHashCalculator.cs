/*
 * Computes a SHA hash string from a file path, bytes or text.
 */
namespace Files.Sdk.Services
{
    internal interface IHashCalculator
    {
        string ShaFromFile(string filePath);
        string ShaFromBytes(byte[] bytes);
        string ShaFromString(string content);
    }
}
