/*
 * Snapshots a camera's translation, horizontal-rotation and vertical-rotation locks when
 * constructed; nothing in the class writes the flags again, so later camera changes do not alter
 * it.
 */
using UserInterfaceLibrary._3DViewer;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer
{
    public class CameraLockState
    {
        public bool LockTranslation { get; private set; }
        public bool LockHorizontalRotation { get; private set; }
        public bool LockVerticalRotation { get; private set; }

        public CameraLockState(ICamera camera) {
            LockTranslation = camera.LockTranslation;
            LockHorizontalRotation = camera.LockHorizontalRotation;
            LockVerticalRotation = camera.LockVerticalRotation;
        }

    }
}
