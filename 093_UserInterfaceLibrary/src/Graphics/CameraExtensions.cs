/*
 * Extension methods that turn an abstract camera and viewport into OpenTK view and projection
 * matrices, and then use them to unproject a mouse position into world space or to build a library
 * Camera. MouseToWorld chains Normalise, ModelViewMatrix and ProjectionMatrixWithTargetZFar. Both
 * projection entry points share the private ProjectionMatrix overload and differ only in the far
 * plane they pass. Orthographic extents come from FocalDistances, which scales the viewport's
 * pixel size by GetScalingFactor.
 */
using System;

using PointsLib;
using PointsLib.Shapes;

using OpenTK.Mathematics;


namespace UserInterfaceLibrary.Graphics
{
    public static class CameraExtensions
    {
        /// <summary>
        /// Width over Height as a double, for example 1920 by 1080 gives about 1.778; a null
        /// viewport or a zero Height falls back to 1.0 instead of dividing by zero.
        /// </summary>
        public static double GetAspect(this IViewPort self)
        {
            if (self == null || self.Height == default)
            {
                return 1.0;
            }

            return (double)self.Width / self.Height;
        }

        public static I2DCoordinate Normalise(this IViewPort self, I2DCoordinate point)
        {
            // Maps a pixel position from 0..size onto -1..1; with Width 800, X 200 gives 2 * 0.25
            // - 1 = -0.5.
            double normalise(double pos, double size) => 2.0 * (pos / size) - 1.0;
            return new PointXY(normalise(point.X, self.Width), normalise(point.Y, self.Height));
        }

        public static I3DCoordinate MouseToWorld(this IViewPort view, ICamera camera, I2DCoordinate point2d)
        {
            // Perspective divide; a W whose magnitude is below float.Epsilon is replaced by
            // positive float.Epsilon so the divisions stay finite.
            static Vector4 correctEpsilon(Vector4 vec)
            {
                if ((Math.Abs(vec.W)) < float.Epsilon)
                {
                    vec.W = float.Epsilon;
                }

                vec.X /= vec.W;
                vec.Y /= vec.W;
                vec.Z /= vec.W;
                
                return vec;
            }

            point2d = view.Normalise(point2d);

            // Y is negated because Normalise sends pixel row 0 to -1, and it must become +1 at the
            // top in clip space; Z = 1 is the far plane, which here is the target distance.
            var point = new Vector4((float)point2d.X, -(float)point2d.Y, 1.0f, 1.0f);

            // The matrices are multiplied in row-vector order to match TransformRow below, and the
            // inverse carries clip space back to world space.
            var inverseTransform = OpenTK.Mathematics.Matrix4.Mult(camera.ModelViewMatrix(), camera.ProjectionMatrixWithTargetZFar(view)).Inverted();

            var point3d = correctEpsilon(Vector4.TransformRow(point, inverseTransform));

            return CoordinateFactory.Create3DCartesian(point3d.X, point3d.Y, point3d.Z);
        }

        public static Matrix4 ModelViewMatrix(this ICamera camera)
        {

            return Matrix4.LookAt(
                VectorExtensions.ToOpenTKVector3(camera.CameraPosition),
                VectorExtensions.ToOpenTKVector3(camera.Target),
                VectorExtensions.ToOpenTKVector3(camera.WorldUp));
        }

        public static Matrix4 ProjectionMatrix(this ICamera camera, IViewPort view)
        {
            return camera.ProjectionMatrix(view, (float)camera.FarClipDistance);
        }

        public static Matrix4 ProjectionMatrixWithTargetZFar(this ICamera camera, IViewPort view)
        {
            // Using DistanceToTarget as the far plane makes unprojected points at Z = 1 land at
            // the target's depth; .Value throws if the distance is null.
            return camera.ProjectionMatrix(view, (float)camera.DistanceToTarget.Value);
        }

        public static Camera CreateProjectionCamera(this ICamera camera, IViewPort view)
        {
            IPerspective c;
            // Any mode other than Perspective falls through to orthographic here, whereas the
            // private ProjectionMatrix throws for unrecognised modes.
            if (camera.ProjectionMode == ProjectionType.Perspective)
            {
                c = new Perspective(camera.NearClipDistance, camera.FarClipDistance, view.GetAspect(), camera.FieldOfViewY);
            }
            else
            {
                var fWidth = 0.0;
                var fHeight = 0.0;
                camera.FocalDistances(view, out fWidth, out fHeight);

                c = new Orthographic(fWidth, fHeight, camera.NearClipDistance, camera.FarClipDistance);
            }

            return new Camera(camera.ModelViewMatrix().ToLibRigidTransform(), c);
        }

        /// <summary>
        /// Example: FieldOfViewWidthAtTarget 10 on an 800 by 600 view gives a scale of 0.0125, so
        /// fWidth is 10 and fHeight is 7.5.
        /// </summary>
        public static void FocalDistances(this ICamera camera, IViewPort view, out double fWidth, out double fHeight)
        {
            var l_dScalingFactor = camera.GetScalingFactor(view);

            fWidth = view.Width * l_dScalingFactor;
            fHeight = view.Height * l_dScalingFactor;
        }

        public static double GetScalingFactor(this ICamera camera, IViewPort view)
        {
            // World units per pixel at the target, so a nonzero view Width is required.
            return camera.FieldOfViewWidthAtTarget / view.Width;
        }

        private static Matrix4 ProjectionMatrix(this ICamera camera, IViewPort view, float zFar)
        {
            var a = view.GetAspect();
            var fWidth = 0.0;
            var fHeight = 0.0;

            switch (camera.ProjectionMode)
            {
                case ProjectionType.Perspective:
                    // OpenTK expects the vertical field of view in radians.
                    return Matrix4.CreatePerspectiveFieldOfView((float)(double)camera.FieldOfViewY, (float)a, (float)camera.NearClipDistance, zFar);
                case ProjectionType.Othographic:
                    camera.FocalDistances(view, out fWidth, out fHeight);
                    return Matrix4.CreateOrthographic((float)fWidth, (float)fHeight, (float)camera.NearClipDistance, zFar);
            }

            throw new NotImplementedException($"Projection type is not recognised: {camera.ProjectionMode}");
        }
    }
}
