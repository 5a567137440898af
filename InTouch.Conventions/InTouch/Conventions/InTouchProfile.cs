namespace InTouch.Conventions;

/// <summary>
/// Who runs InTouch; decides the channels offered and the catalog filter.
/// </summary>
public enum InTouchProfile
{
    RegularUser,
    Internal,
    External,
    Release,
    AutodeskMaya,
    AutodeskVRED
}
