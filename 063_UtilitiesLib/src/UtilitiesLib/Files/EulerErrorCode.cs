/*
 * Result codes for reading a file of values; Valid is zero, so the default value means success.
 */
namespace UtilitiesLib.Files
{
    public enum EulerErrorCode
    {
        Valid,
        UnknownError,
        FileDoesNotExist,
        UnableToReadFile,
        IncorrectNumberOfLines,
        IncorrectNumberOfValues,
        NonNumericValues
    }
}
