/*
 * Choices for scanner processing, named SPINIMAGE and NOALIGNMENT.
 */
namespace DataModel.Settings
{
    public enum ScannerProcessingMethod
    {
        SPINIMAGE, NOALIGNMENT
    }
}
