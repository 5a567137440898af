/*
 * Declares two enums: whether a view is unset, 2D or 3D, and which camera movement is locked.
 */
using System.Diagnostics.CodeAnalysis;

namespace UserInterfaceLibrary.Graphics
{
    public enum DimensionType
    {
        NotSet,
        TwoDimensional,
        ThreeDimensional
    }

    public enum CameraLocks
    { 
        All = 0,
        Translation = 1,
        Rotation = 2,
        HorizontalRotation = 3,
        VerticalRotation = 4,
    }
}
