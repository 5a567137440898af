using MathsLib;
using System;

namespace UserInterfaceLibrary.Graphics
{
    /// <summary>
    /// Camera contract shared by the rendering backends; disposable, so a clone from Clone must be
    /// disposed by whoever takes it.
    /// </summary>
    public interface ICamera : IDisposable
    {
        public Vector3d GetCameraDirection();

        /// <summary>
        /// Reports the current projection; it changes only through SetProjection.
        /// </summary>
        public ProjectionType ProjectionMode { get; }

        /// <summary>
        /// Gets the angle between the top edge of the viewport 
        /// and the bottom, to the camera position
        /// </summary>
        public Angle FieldOfViewY { get; }

        /// <summary>
        /// Gets the width of the viewport at the distance to target.
        /// </summary>
        public double FieldOfViewWidthAtTarget { get;}

        /// <summary>
        /// Gets the distance to near clip.
        /// </summary>
        public double NearClipDistance { get; }

        /// <summary>
        /// Gets the distance to far clip.
        /// </summary>
        public double FarClipDistance { get; }

        /// <summary>
        /// Gets the distance from the camera to it's target
        /// </summary>
        public double? DistanceToTarget { get; }

        /// <summary>
        /// Gets the current camera position
        /// </summary>
        public Vector3d CameraPosition { get; }

        /// <summary>
        /// Gets the current non-SceneSpace camera target
        /// </summary>
        public Vector3d Target { get; }

        /// <summary>
        /// Gets the current up direction of the camera.
        /// </summary>
        public Vector3d WorldUp { get; }

        /// <summary>
        /// Get/Set a flag to determine if the mouse should be used to control the target point of the
        /// camera or just the direction
        /// </summary>
        public bool TargetFocused { get; set; }

        /// <summary>
        /// Gets or sets the action to perform on change.
        /// </summary>
        public Action OnCameraChange { get; set; }

        /// <summary>
        /// The three lock flags are read-only here and change only through Lock, Unlock, ResetLocks
        /// or the push and restore pair.
        /// </summary>
        public bool LockTranslation { get; }

        public bool LockHorizontalRotation { get; }

        public bool LockVerticalRotation { get; }

        public void Lock(CameraLocks lockType);

        public void Unlock(CameraLocks lockType);

        /// <summary>
        /// Replaces all lock flags at once from a saved state rather than toggling them one by one.
        /// </summary>
        public void ResetLocks(_3DViewer.CameraLockState locks);
        /// <summary>
        /// Push and restore are meant to be used as a pair around a temporary mode, so the earlier
        /// locks come back when it ends.
        /// </summary>
        public void PushCurrentLockBehaviour();
        public void RestorePushedLockBehaviour();


        /// <summary>
        /// Sets the cameras projection type to either OrthoGraphics or Perspective
        /// </summary>
        /// <param name="projection">Is the ProjectionType to set the cameras projection to.</param>
        public void SetProjection(ProjectionType projection);
        public void SetPosition(Vector3d position);
        public void SetTarget(Vector3d target);
        public void SetDirection(Vector3d direction);
        /// <summary>
        /// Sets absolute angles, whereas Rotate and the single-axis rotate methods apply deltas to
        /// the current angles.
        /// </summary>
        public void SetRotation(Angle vertical, Angle horizontal);
        public void MoveForwardAndBackward(double move);
        public void PanLeftRight(double move);
        public void PanUpDown(double move);
        /// <summary>
        /// Combined form of PanUpDown and PanLeftRight; note the argument order is up-down first,
        /// then left-right.
        /// </summary>
        public void Pan(double moveUpDown, double moveLeftRight);
        public void Rotate(Angle deltaVertical, Angle deltaHorizontal);
        public void RotateVertical(Angle delta);
        public void RotateHorizontal(Angle delta);
        /// <summary>
        /// Frames a bounding sphere; a null direction is allowed by the default, leaving the
        /// viewing direction to the implementation.
        /// </summary>
        public void MoveToExtent(double boundingSphereRadius, Vector3d centreOfBoundingSphere, Vector3d cameraDirection = null);
        public ICamera Clone();
        /// <summary>
        /// Copies state from another camera into this one, the counterpart of Clone for restoring a
        /// saved view.
        /// </summary>
        public void ResetFrom(ICamera camera);

    }
}
