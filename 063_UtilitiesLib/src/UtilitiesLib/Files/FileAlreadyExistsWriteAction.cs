/*
 * What to do when a write target already exists.
 */
namespace UtilitiesLib.Files
{
    public enum FileAlreadyExistsWriteAction
    {
        Overwrite,
        IncrementFileName,
        Fail
    }
}
