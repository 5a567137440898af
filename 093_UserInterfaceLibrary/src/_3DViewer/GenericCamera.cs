using MathsLib;

using PointsLib;

using System;
using System.Linq;
using System.Linq.Expressions;

using UserInterfaceLibrary.Graphics;
using UtilitiesLib;
using UtilitiesLib.Extensions;

namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// Camera looking from CameraPosition towards Target. When TargetFocused, the target stays
    /// fixed and the camera moves around it. Otherwise, moving the camera carries the target along
    /// with it.
    /// </summary>
    public class GenericCamera : ICamera, IDisposable
    {
        #region Creation/Destruction

        public static class Factory
        {
            public static ICamera CreateCamera(Vector3d? target = null, Vector3d? position = null)
            {
                return new GenericCamera(position, target);
            }

            public static ICamera CreateCameraWithDirection(Vector3d direction, Vector3d? position = null)
            {
                // TargetFocused is applied by the initialiser after the constructor has run, so
                // construction itself always runs unfocused.
                return new GenericCamera(position, ((position ?? s_DefaultPosition) + direction)){TargetFocused = false};
            }

            public static ICamera CreateCameraWithTarget(Vector3d target, Vector3d? position = null)
            {
                return new GenericCamera(position, target) {TargetFocused = true};
            }
        }

        private GenericCamera(
            Vector3d? position = null, 
            Vector3d? target = null)
        {
            // CameraPosition must be set before SetTarget, because SetTarget derives direction,
            // pitch, yaw and axes from the offset between the two. With neither argument the
            // camera sits at the origin looking along +Y.
            ProjectionMode = s_DefaultProjectionMode;
            TargetFocused = false;
            CameraPosition = position ?? s_DefaultPosition;
            SetTarget(target ?? (s_DefaultPosition + s_DefaultWorldForwardDirection));
        }

        private GenericCamera(GenericCamera other) : 
            this(position: (other.CameraPosition).Copy(),target: (other.Target).Copy())
        {
            // The clone copies position, target, projection and focus mode. Pitch, yaw and axes
            // are re-derived by SetTarget rather than copied. Locks and the pushed lock state
            // start cleared.
            SetProjection(other.ProjectionMode);
            TargetFocused = other.TargetFocused;
        }

        #endregion
        #region Methods

        //  lock is a keyword
        public void Lock(CameraLocks lockType)
        {
            Lock(lockType, true);
        }

        public void Unlock(CameraLocks lockType)
        {
            Lock(lockType, false);
        }

        public void ResetLocks(CameraLockState locks)
        {
            LockTranslation = locks.LockTranslation;
            LockVerticalRotation = locks.LockVerticalRotation;
            LockHorizontalRotation = locks.LockHorizontalRotation;
        }

        /// <summary>
        /// There is one slot only. A second push overwrites the first, and restore empties the
        /// slot, so a restore with nothing pushed does nothing.
        /// </summary>
        public void PushCurrentLockBehaviour()
        {
            m_PushedLockBehaviour = new CameraLockState(this);
        }

        public void RestorePushedLockBehaviour()
        {
            if (m_PushedLockBehaviour is not null)
            {
                ResetLocks(m_PushedLockBehaviour);
                m_PushedLockBehaviour = null;
            }
        }

        public void SetProjection(ProjectionType projection)
        {
            ProjectionMode = projection;
            OnCameraChange?.Invoke();
        }

        /// <summary>
        /// Order matters here. The direction is taken from the raw target and used to nudge a
        /// Z-aligned target, then re-derived from the corrected target. Pitch and yaw must be
        /// recomputed before the axes, because the axes read WorldUp, which depends on Pitch.
        /// </summary>
        public void SetTarget(Vector3d target)
        {
            //dont set target at the position we're already at
            if (CameraPosition.Equals(target))
            {
                //if we don't set the target to be in some direction from the camera we'll end up with a camera target that 
                //is located at the same place as the camera position, which in turn will mean a null normalisation of the
                //direction vector and no rotation allowed on the camera because of it
                Target = (CameraPosition + m_CameraDirection);
                OnCameraChange?.Invoke();
                return;
            }
            m_CameraDirection = OffsetToCamera(target).Normalised;
            //if we dont do this, then calculating the camera direction from two 3D points being in a Z-aligned line
            //segment will mean the camera direction will align to world Z which will break camera rotation and other stuff
            Target = target.CorrectWhenZAligned(m_CameraDirection);
            m_CameraDirection = OffsetToCamera(Target).Normalised;
            RecalculatePitchAndYaw();
            RecalculateCameraAxis();
            OnCameraChange?.Invoke();
        }

        /// <summary>
        /// When focused, the camera moves around the fixed target and LockTranslation is not
        /// consulted. A position equal to the target falls through to the unfocused path.
        /// </summary>
        public void SetPosition(Vector3d position)
        {
            if (TargetFocused is true && position != Target)
            {
                //reset direction because the position has effectively changed
                m_CameraDirection = (Target - position).Normalised;
                //if we dont do this, then calculating the camera direction from two 3D points being in a Z-aligned line
                //segment will mean the camera direction will align to world Z which will break camera rotation and other stuff
                CameraPosition = position.CorrectWhenZAligned(m_CameraDirection);
                m_CameraDirection = OffsetToCamera(Target).Normalised;
                RecalculatePitchAndYaw();
                RecalculateCameraAxis();
                OnCameraChange?.Invoke();
                return;
            }

            // Unfocused moves drag the target along, one unit ahead on the current direction. When
            // translation is locked nothing moves, but the change event still fires.
            if (LockTranslation is false)
            {
                CameraPosition = position;
                Target = (CameraPosition + m_CameraDirection);
            }
            OnCameraChange?.Invoke();
        }

        /// <summary>
        /// Keeps the current camera-to-target distance. A focused camera moves around its target;
        /// otherwise the target moves. If the camera sits on its target the length is zero and
        /// nothing moves.
        /// </summary>
        public void SetDirection(Vector3d direction) 
        {
            var actualisedDirection = direction.Normalised * OffsetToCamera(Target).Magnitude;
            if (TargetFocused)
            {
                UpdateCameraPosition(actualisedDirection);
            }
            else
            {
                UpdateCameraTarget(actualisedDirection);
            }
            RecalculatePitchAndYaw();
            OnCameraChange?.Invoke();
        }

        /// <summary>
        /// Sets an absolute orientation, applied only when neither rotation axis is locked. Unlike
        /// Rotate, a single lock blocks both angles, and no event fires.
        /// </summary>
        public void SetRotation(Angle vertical, Angle horizontal)
        {
            if(LockVerticalRotation is false && LockHorizontalRotation is false)
            {
                RecalculateRotate(vertical, horizontal,false);
            }
        }

        /// <summary>
        /// The step is a fraction of the current distance to the target: move 1 at distance 100
        /// gives 100 / 25 = 4 units.
        /// </summary>
        public void MoveForwardAndBackward(double move)
        {
            if (LockTranslation is false)
            {
                var offset = OffsetToCamera(Target).Magnitude;
                var translation = m_CameraDirection * (move * offset / s_ForwardBackwardScalar);

                if (TargetFocused)
                {
                    //dont move past target
                    if(move > 0 && (offset - translation.Magnitude <= 1))
                    {
                        return;
                    }
                    SetPosition(CameraPosition + translation);
                }
                else
                {
                    // SetPosition has already moved the target; SetTarget then re-derives pitch,
                    // yaw and axes from the new pair.
                    SetPosition(CameraPosition + translation);
                    SetTarget(CameraPosition + m_CameraDirection);
                }

                // Handlers may see more than one change event per call, since SetPosition and
                // SetTarget each raise their own.
                OnCameraChange?.Invoke();
            }
        }

        public void PanLeftRight(double move)
        {
            Pan(0, move);
        }

        public void PanUpDown(double move)
        {
            Pan(move, 0);
        }

        public void Pan(double moveUpDown, double moveLeftRight)
        {
            if(LockTranslation is false)
            {
                // The offset is computed once from the starting distance: at distance 200,
                // moveLeftRight 1 shifts 200 / 100 = 2 units along the right axis. Position is
                // moved before target.
                var translation = (m_CameraUp * moveUpDown + m_CameraRight * moveLeftRight) * OffsetToCamera(Target).Magnitude / s_PanScalar;
                SetPosition(CameraPosition + translation);
                SetTarget(TargetFocused ? Target + translation : Target);
                OnCameraChange?.Invoke();
            }
        }
        public void RotateVertical(Angle delta)
        {
            // Zero deltas and locked axes return without raising a change event.
            if (LockVerticalRotation is false && delta != 0)
            {
                RecalculateRotate(delta, 0, true);
            }
        }

        public void RotateHorizontal(Angle delta)
        {
            if (LockHorizontalRotation is false && delta != 0)
            {
                RecalculateRotate(0, delta, true);
            }
        }

        public void Rotate(Angle deltaVertical, Angle deltaHorizontal)
        {
            //only do this to make the comparison easier later on
            //I.e. if we are locked, set to 0, and then we dont go in the changes to rotation
            //otherwise, it would could fire change
            if (LockVerticalRotation)
            {
                deltaVertical = 0;
            }
            if(LockHorizontalRotation)
            {
                deltaHorizontal = 0;
            }
            //only rotate if we've asked to rotate
            //just a little optimisation because we need
            //to recalculate rotation matricies all over the place
            if(deltaVertical != 0 || deltaHorizontal != 0)
            {
                RecalculateRotate(deltaVertical, deltaHorizontal, true);
            }
            // This fires even when nothing rotated. When something did rotate, RecalculateRotate
            // has already fired once.
            OnCameraChange?.Invoke();    
        }

        /// <summary>
        /// Places the camera so a sphere fits the vertical field of view. At 45 degrees, tan(22.5°)
        /// is about 0.414, so radius 10 puts the camera about 24.1 units from the centre, behind it
        /// along the chosen direction. Locks and focus mode are not consulted.
        /// </summary>
        public void MoveToExtent(double boundingSphereRadius, Vector3d centreOfBoundingSphere, Vector3d? cameraDirection = null)
        {
            var distanceToGetBoundingSphereToFitCurrentFoV = boundingSphereRadius / Math.Tan(FieldOfViewY / 2);
            // Assigned directly rather than through SetTarget, so the direction comes from
            // projectDirection alone.
            Target = (centreOfBoundingSphere);
            var projectDirection = cameraDirection?.Normalised ?? m_CameraDirection;
            UpdateCameraPosition(projectDirection * distanceToGetBoundingSphereToFitCurrentFoV);
            RecalculatePitchAndYaw();
            OnCameraChange?.Invoke();
        }

        public ICamera Clone()
        {
            return new GenericCamera(this);
        }

        /// <summary>
        /// Only another GenericCamera is copied; any other ICamera is ignored and no event fires.
        /// Fields are copied as they stand with nothing recomputed, and the pushed lock state is
        /// left as it was.
        /// </summary>
        public void ResetFrom(ICamera camera)
        {
            if (camera is GenericCamera other)
            {
                m_CameraDirection = other.m_CameraDirection;
                m_CameraRight = other.m_CameraRight;
                m_CameraUp = other.m_CameraUp;
                m_Yaw = other.m_Yaw;
                m_Pitch = other.m_Pitch;
                LockTranslation = other.LockTranslation;
                LockHorizontalRotation = other.LockHorizontalRotation;
                LockVerticalRotation = other.LockVerticalRotation;
                ProjectionMode = other.ProjectionMode;
                CameraPosition = other.CameraPosition;
                Target = other.Target;
                TargetFocused = other.TargetFocused;
                OnCameraChange?.Invoke();
            }
        }

        #endregion
        #region Properties

        public Vector3d GetCameraDirection()
        {
            return m_CameraDirection;
        }

        private Vector3d OffsetToCamera(Vector3d t)
        {
            return t - CameraPosition;
        }

        /// <summary>
        /// Null when the camera is not focused on its target.
        /// </summary>
        public double? DistanceToTarget => TargetFocused ? OffsetToCamera(Target).Magnitude : null;

        /// <summary>
        /// A single turn is added or taken off, so inputs from -2π up to 4π land in [0, 2π).
        /// </summary>
        private Angle Pitch 
        { 
            get => m_Pitch;
            set 
            {
                if (value < 0)
                {
                    m_Pitch = value + Math.Tau;
                    return;
                }
                //Dont want arbitrarily high pitch values
                if (value >= MathsLib.Angle.Pi * 2)
                {
                    m_Pitch = value - Math.Tau;
                    return;
                }
                m_Pitch = value;
            }
        }

        /// <summary>
        /// Also wraps by a single turn, but keeps exactly 2π as it is, so its range is [0, 2π].
        /// </summary>
        private Angle Yaw 
        { 
            get => m_Yaw;
            set
            {
                if (value < 0)
                {
                    m_Yaw = value + Math.Tau;
                    return;
                }
                //Dont want arbitrarily high yaw values
                if (value > MathsLib.Angle.Pi * 2)
                {
                    m_Yaw = value - Math.Tau;
                    return;
                }
                m_Yaw = value;
            }
        }

        public bool LockTranslation { get; private set; }
        public bool LockHorizontalRotation { get; private set; }
        public bool LockVerticalRotation { get; private set; }
        public ProjectionType ProjectionMode { get; private set; }
        public Angle FieldOfViewY => Angle.CreateFromDegrees(45);
        public double FieldOfViewWidthAtTarget => Math.Tan(FieldOfViewY / 2) * OffsetToCamera(Target).Magnitude * 2;
        public double FarClipDistance => s_FarClipDistance;
        /// <summary>
        /// Only Perspective and Othographic are handled; reading this with any other projection
        /// throws.
        /// </summary>
        public double NearClipDistance => ProjectionMode switch
        { 
            ProjectionType.Perspective => s_PerspectiveNearClipDistance, 
            ProjectionType.Othographic => s_OrthographicNearClipDistance,
            _ => throw new NotImplementedException($"Projection type {ProjectionMode} was not recognised")
        };
        /// <summary>
        /// Pitches above π/2, up to the bound below, flip up to -Z; every other pitch keeps +Z. The
        /// pitch and yaw calculation and the camera axes all read this.
        /// </summary>
        public Vector3d WorldUp { 
            get 
            {
                //flip up if we're upside down
                if (Pitch.InPositiveRadians > Math.PI / 2)
                {
                    //The value of 4.71238898038469 is because of floating point error
                    //When doing some mathematics on the Pitch depending on the starting
                    //angle that the camera is set to. If it is close to approximating
                    //to upside down rather than is upside down then the WorldUp vector
                    //will be flipped to the wrong value. It's close enough mathematically
                    //to be ok.
                    if (Pitch.InPositiveRadians <= 4.71238898038469)
                        return Vector3d.Zhat * -1;
                }
                
                return Vector3d.Zhat;
            }
        }
        public Vector3d CameraPosition { get; private set; }
        public Vector3d Target { get; private set; }
        public bool TargetFocused { get; set; }
  
        public Action? OnCameraChange { get; set; }

        #endregion
        #region Privates
       
        /// <summary>
        /// Pitch is the polar angle of the direction minus that of the default forward (0, 1, 0),
        /// which is π/2. Looking along +Y gives 0; looking straight up gives -π/2, stored as 3π/2.
        /// Both angles read WorldUp, so they depend on the pitch held before this call.
        /// </summary>
        private void RecalculatePitchAndYaw()
        {
            //Convert the camera direction and default world direction to a lat/long representation
            //to do so we use our existance on the globe, and find the angle between that as the pitch
            //then we take the longitude and take the angle between which is the yaw

            //vectors along the projection on the XY plane
            var xyCameraDirection = new Vector2d(m_CameraDirection.X, m_CameraDirection.Y);
            var xyDefaultDirection = new Vector2d(s_DefaultWorldForwardDirection.X, s_DefaultWorldForwardDirection.Y);

            Pitch = Angle.CreateFromRadians(
                    (System.Math.Atan2(
                        xyCameraDirection.Magnitude * WorldUp.Z, 
                        m_CameraDirection.Z
                    ) - System.Math.Atan2(
                        xyDefaultDirection.Magnitude,
                        s_DefaultWorldForwardDirection.Z
                    )
                ));

            var yawVector = new Vector2d(
                s_DefaultWorldForwardDirection.X, 
                s_DefaultWorldForwardDirection.Y * WorldUp.Z);

            Yaw = (Angle)xyCameraDirection.AngleBetween(yawVector);
        }

        /// <summary>
        /// Right is WorldUp crossed with the direction, and up is rebuilt from both so the three
        /// axes are orthogonal. A direction parallel to WorldUp gives a zero cross product, which
        /// is why directions pass through CorrectWhenZAligned first.
        /// </summary>
        private void RecalculateCameraAxis()
        {
            m_CameraRight = WorldUp.Cross(m_CameraDirection).Normalised;
            m_CameraUp = (m_CameraDirection.Cross(m_CameraRight)).Normalised;
        }

        /// <summary>
        /// The translation points from camera to target, so the camera ends up at Target minus it.
        /// A zero vector leaves position, direction and axes untouched.
        /// </summary>
        private void UpdateCameraPosition(Vector3d translation)
        {
            if (TryUpdateCameraDirection(ref translation))
            {
                CameraPosition = (Target - translation);
            }
        }

        private void UpdateCameraTarget(Vector3d translation)
        {
            if (TryUpdateCameraDirection(ref translation))
            {
                Target = (CameraPosition + translation);
            }
        }

        /// <summary>
        /// Passed by ref so the caller places the camera or target with the corrected vector, not
        /// the one it passed in.
        /// </summary>
        private bool TryUpdateCameraDirection(ref Vector3d direction)
        {
            if (direction.IsZero())
            {
                return false;
            }
            
            //if we dont do this, then calculating the camera direction from two 3D points being in a Z-aligned line
            //segment will mean the camera direction will align to world Z which will break camera rotation and other stuff
            direction = direction.CorrectWhenZAligned(direction);
            m_CameraDirection = direction.Normalised;
            RecalculateCameraAxis();
            return true;
        }

        private void RecalculateRotate(Angle deltaVertical, Angle deltaHorizontal, bool IsIncrementalChange)
        {
            // Non-incremental calls set pitch and yaw absolutely, with yaw mirrored when upside
            // down. Incremental calls add the deltas, scaled by a sensitivity of 1.
            if(IsIncrementalChange is false)
            {
                Pitch = deltaVertical;
                Yaw = (deltaHorizontal) * WorldUp.Z;
            }
            else
            {
                Pitch = Pitch + (deltaVertical * s_CameraSensitivity);
                Yaw = Yaw + (deltaHorizontal * s_CameraSensitivity);
            }
            var rotated = CalculateRotatedCameraToTargetTranslation();
            if (TargetFocused)
            {
                UpdateCameraPosition(rotated);
            }
            else
            {
                UpdateCameraTarget(rotated);
            }
            OnCameraChange?.Invoke();
        }

        /// <summary>
        /// Rotates +Y by yaw about Z, then by pitch about the horizontal axis at right angles to
        /// it, and scales the result to the current camera-target distance. A zero distance yields
        /// a zero vector, which TryUpdateCameraDirection rejects.
        /// </summary>
        private Vector3d CalculateRotatedCameraToTargetTranslation()
        {
            var originalPoint = s_DefaultWorldForwardDirection;

            //YAW
            var yawRotationMatrix = RotationRealMatrix.ArbitraryAxisRotationMatrix(
                Yaw,
                Vector3d.Zhat
            );            
            var yaw = yawRotationMatrix * originalPoint;
            //PITCH
            //It is important that this axis is orthonormal to the vector we're looking to rotate, and to z hat
            //Because if it isn't then the rotation matrix around it is Not a rotation matrix. Combining that in
            //the next step leaves you with a representation of the camera orientation that isn't just rotations
            //(if this axis wasn't orthonormal to the vector being rotated or z hat, then pitching the camera would
            //then alter the position of the camera to the point where the the point the camera is rotating around
            //would not be at the rotated camera's pivot point)
            var pitchAxis = yaw.Cross(Vector3d.Zhat).Normalised;

            var pitchRotationMatrix = RotationRealMatrix.ArbitraryAxisRotationMatrix(Pitch, pitchAxis);
            var pitch = pitchRotationMatrix * yaw;

            var distance = OffsetToCamera(Target).Magnitude;
            var rotated = (pitch).Normalised * distance;

            return rotated;
        }

        /// <summary>
        /// Lock a type of camera
        /// </summary>
        /// <param name="lockType">The type of lock to toggle</param>
        /// <param name="isLocked">Whether or not to lock or unlock the type of camera</param>
        /// <exception cref="NotImplementedException">If the lockType is not recognised</exception>
        private void Lock(CameraLocks lockType, bool isLocked)
        {
            // All and Rotation set several flags at once. An unknown value throws before any flag
            // changes.
            switch (lockType)
            {
                case CameraLocks.All:
                    LockTranslation = isLocked;
                    LockHorizontalRotation = isLocked;
                    LockVerticalRotation = isLocked;
                    break;
                case CameraLocks.Translation:
                    LockTranslation = isLocked;
                    break;
                case CameraLocks.Rotation:
                    LockHorizontalRotation = isLocked;
                    LockVerticalRotation = isLocked;
                    break;
                case CameraLocks.HorizontalRotation:
                    LockHorizontalRotation = isLocked;
                    break;
                case CameraLocks.VerticalRotation:
                    LockVerticalRotation = isLocked;
                    break;
                default:
                    throw new NotImplementedException($"Lock type {lockType} was not recognised");
            }
        }

        private const float s_CameraSensitivity = 1f;
        private const double s_PerspectiveNearClipDistance = 0.1;
        /// <summary>
        /// A negative near distance puts the orthographic near plane behind the camera position.
        /// </summary>
        private const double s_OrthographicNearClipDistance = -100;
        //should more or less be half the width of the testing data, but there's
        //no real need for accessing whether this is computed properly or not
        //there's no real need to have a camera that has the far clipping
        //plane that far away
        private const double s_FarClipDistance = 5000000;
        private const double s_ForwardBackwardScalar = 25.0;
        private const double s_PanScalar = 100.0;
        private readonly ProjectionType s_DefaultProjectionMode = ProjectionType.Othographic;
        private readonly static Vector3d s_DefaultPosition = new Vector3d(0,0,0);
        private readonly static Vector3d s_DefaultWorldForwardDirection = new Vector3d(0, 1, 0);

        private MathsLib.Angle m_Yaw = 0.0; //with respect to world up
        private MathsLib.Angle m_Pitch = 0.0;

        private Vector3d m_CameraDirection;
        private Vector3d m_CameraUp;
        private Vector3d m_CameraRight;

        private CameraLockState? m_PushedLockBehaviour;

        #endregion

        #region IDisposable

        private bool disposedValue;

        /// <summary>
        /// Only detaches the change handler. The camera still works after disposal, and later
        /// changes notify nobody unless a handler is set again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    OnCameraChange = null;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
