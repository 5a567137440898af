/*
 * Turns 3D points into 2D image coordinates. A Camera pairs a rigid pose with an IPerspective, and
 * its Project first moves the point through the pose and then hands the result to the
 * perspective's Project. Orthographic scales X and the negated Y by stored factors and ignores
 * depth. Perspective divides by depth and scales by values taken from the field of view and the
 * aspect ratio. Camera also carries F#-style structural equality, hashing and printing, all built
 * from its two fields.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace PointsLib
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class Orthographic : IPerspective
    {
        internal double width;

        internal IComparable nearPlaneDistance;

        internal double height;

        internal IComparable farPlaneDistance;

        /// <summary>
        /// Factors that Project multiplies the point's coordinates by; Project reads these rather
        /// than width or height directly.
        /// </summary>
        internal double m_ScaledHeight;

        internal double m_ScaledWidth;

        public double Width
        {
            get
            {
                return width;
            }
        }

        public double Height
        {
            get
            {
                return height;
            }
        }

        public IComparable NearPlaneDistance
        {
            get
            {
                return nearPlaneDistance;
            }
        }

        public IComparable FarPlaneDistance
        {
            get
            {
                return farPlaneDistance;
            }
        }

        /// <summary>
        /// Depth is ignored, so points that differ only in Z map to the same 2D point. Y is negated
        /// before scaling: with m_ScaledWidth 2 and m_ScaledHeight 3, the point (1, 1, 5) projects
        /// to (2, -3).
        /// </summary>
        public I2DCoordinate Project(I3DCoordinate point)
        {
            double x = point.X * m_ScaledWidth;
            double y = -point.Y * m_ScaledHeight;
            return Point2D.Create(x, y);
        }

        I2DCoordinate IPerspective.Project(I3DCoordinate point)
        {
            return Project(point);
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class Perspective : IPerspective
    {
        internal double nearPlaneDistance;

        internal MathsLib.Angle fieldOfView;

        internal double farPlaneDistance;

        internal double aspect;

        /// <summary>
        /// Cotangent of half the field of view; a 90 degree view gives tan(45°) = 1, so YScale is
        /// 1.
        /// </summary>
        public double YScale
        {
            get
            {
                return 1.0 / System.Math.Tan(0.5 * fieldOfView.InRadians);
            }
        }

        /// <summary>
        /// YScale divided by the aspect ratio, so a wider aspect shrinks X; with a 90 degree view
        /// and aspect 2 this is 0.5.
        /// </summary>
        public double XScale
        {
            get
            {
                return 1.0 / System.Math.Tan(0.5 * fieldOfView.InRadians) / aspect;
            }
        }

        public double NearPlaneDistance
        {
            get
            {
                return nearPlaneDistance;
            }
        }

        public double FarPlaneDistance
        {
            get
            {
                return farPlaneDistance;
            }
        }

        public double AspectRatio
        {
            get
            {
                return aspect;
            }
        }

        public MathsLib.Angle FieldOfView
        {
            get
            {
                return fieldOfView;
            }
        }

        /// <summary>
        /// Divides X and Y by Z and then scales them by the same expressions as XScale and YScale,
        /// recomputed inline; X is negated. Example: a 90 degree view, aspect 2 and the point (2,
        /// 1, 4) give x = -(2/4)*0.5 = -0.25 and y = (1/4)*1 = 0.25. A Z of zero divides by zero,
        /// which for doubles yields an infinity or NaN rather than an exception.
        /// </summary>
        public I2DCoordinate Project(I3DCoordinate point)
        {
            double x = -(point.X / point.Z) * (1.0 / System.Math.Tan(0.5 * fieldOfView.InRadians) / aspect);
            double y = point.Y / point.Z * (1.0 / System.Math.Tan(0.5 * fieldOfView.InRadians));
            return Point2D.Create(x, y);
        }

        I2DCoordinate IPerspective.Project(I3DCoordinate point)
        {
            return Project(point);
        }
    }

    /// <summary>
    /// Immutable pairing of a pose and a perspective; instances compare and hash by both fields
    /// rather than by reference.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Camera : IEquatable<Camera>, IStructuralEquatable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Maths.RigidTransform poseTransform;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IPerspective projection;

        public Camera(Maths.RigidTransform pose, IPerspective focus)
        {
            this.poseTransform = pose;
            this.projection = focus;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public Maths.RigidTransform Pose
        {
            [DebuggerNonUserCode]
            get
            {
                return poseTransform;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public IPerspective Focus
        {
            [DebuggerNonUserCode]
            get
            {
                return projection;
            }
        }

        public override string ToString()
        {
            // Renders the record through F# %+A structured formatting.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Camera, string>>(new PrintfFormat<FSharpFunc<Camera, string>, Unit, string, string, Camera>("%+A")).Invoke(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                // Each step adds the field hash to the running hash shifted left 6 plus the
                // running hash shifted right 2, then adds the constant. The running hash starts at
                // 0, so this first step reduces to the constant plus the projection's hash; the
                // pose is mixed in second.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, projection) + ((hash << 6) + (hash >> 2)));
                return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, poseTransform) + ((hash << 6) + (hash >> 2)));
            }
            return 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        public sealed override int GetHashCode()
        {
            // Delegates to the comparer overload, passing F#'s default generic equality comparer.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                var other = obj as Camera;
                if (other != null)
                {
                    // Compares the pose first and only compares the projection when the poses
                    // match; an obj that is not a Camera yields false.
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, poseTransform, other.poseTransform))
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, projection, other.projection);
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        public I2DCoordinate Project(I3DCoordinate point)
        {
            // The pose is applied before the projection, so the perspective sees the transformed
            // point and not the input point; reversing the order would project untransformed
            // coordinates.
            return projection.Project(poseTransform.Apply(point));
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Equals(Camera obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Uses F# ER equality for both fields, pose first and then projection.
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(poseTransform, obj.poseTransform))
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(projection, obj.projection);
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override bool Equals(object obj)
        {
            // An obj that is not a Camera becomes null through the as cast, and the typed overload
            // then returns false.
            return Equals(obj as Camera);
        }
    }
}
