/*
 * Pairs a file name with its destination path; DecodedName URL-decodes the name, so "a%20b" reads
 * "a b".
 */
namespace InTouch.Sqlite.Repositories.Healing;

using System.Web;

public class FileToValidate(string name, string destinationPath)
{
    public string Name { get; } = name;

    public string DecodedName => HttpUtility.UrlDecode(Name);

    public string DestinationPath { get; } = destinationPath;
}
