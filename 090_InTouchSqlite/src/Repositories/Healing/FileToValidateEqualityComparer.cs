/*
 * Treats two FileToValidate objects as equal when the raw Name and DestinationPath both match,
 * comparing Name undecoded; two nulls count as equal.
 */
namespace InTouch.Sqlite.Repositories.Healing;

public class FileToValidateEqualityComparer : IEqualityComparer<FileToValidate>
{
    public bool Equals(FileToValidate x, FileToValidate y)
    {
        if (x == null && y == null)
        {
            return true;
        }
        if (x == null || y == null)
        {
            return false;
        }

        return x.Name == y.Name && x.DestinationPath == y.DestinationPath;
    }

    public int GetHashCode(FileToValidate x)
    {
        // This hashes the same two fields that Equals compares, so equal objects share a hash; a
        // null argument or field throws.
        return (x.DestinationPath.GetHashCode() ^ x.Name.GetHashCode()).GetHashCode();
    }
}
