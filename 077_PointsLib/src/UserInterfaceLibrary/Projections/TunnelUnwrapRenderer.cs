/*
 * Unrolls a 3D point set onto the surface of a cylinder and draws the result as a bitmap. The
 * constructor checks its inputs, then builds a single cylinder projection that the object keeps
 * and exposes through Projection. CreateBitmap reads that projection's X and Y extents to pick an
 * image size, then hands the projection to a point-cloud renderer. Each call to CreateBitmap
 * builds a fresh renderer.
 */
using MathsLib;
using PointsLib;
using PointsLib.Monitoring;
using PointsLib.Projections;
using PointsLib.Rendering;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace UserInterfaceLibrary.Projections {
    public class TunnelUnwrapRenderer : IBitmapRenderingMethodolgy {

        public IProjection<I2DCoordinate, IMonitorable> Projection {
            get { return _projection; }
        }

        /// <summary>
        /// Both direction vectors are passed on normalised, so only their directions reach the
        /// projection; the radius must be strictly positive.
        /// </summary>
        public TunnelUnwrapRenderer(I3DPointSet<IMonitorable> data, double radius, Vector3d axis, I3DCoordinate axis_origin, Vector3d zero_angle_direction) { 

            if (data == null) { throw new ArgumentNullException(nameof(data)); }
            if (axis_origin == null) { throw new ArgumentNullException(nameof(axis_origin)); }
            if (zero_angle_direction == null) { throw new ArgumentNullException(nameof(zero_angle_direction)); }
            if (axis == null) { throw new ArgumentNullException(nameof(axis)); }

            if (radius <= 0) { throw new ArgumentException(LocalisationLib.Mathematics.MUST_BE_GREATER_THAN_ZERO, nameof(radius)); }

            // The dot product is taken before normalisation, so the 1e-6 tolerance applies to the
            // raw vectors and scales with their lengths; for unit vectors it allows roughly
            // 0.00006 degrees away from a right angle.
            if (Math.Abs(axis.Dot(zero_angle_direction)) >= 1e-6) { throw new ArgumentException("Axes not sufficiently orthogonalised"); }

            _projection = Projection2DFactory.CreateCylinderProjection(data,
                (x, y) => { return CoordinateFactory.Create2DCartesian(x, -y); }, 
                radius, axis.Normalised, axis_origin, zero_angle_direction.Normalised);
        }

        private IProjection<I2DCoordinate, IMonitorable> _projection;

        #region IBitmapRenderingMethodolgy Members

        public Bitmap CreateBitmap() {

            // The longer side of the image is fixed at max_pixels and the shorter side is scaled
            // by the Y-to-X extent ratio. For example, X extent 20 and Y extent 5 give ratio 0.25,
            // so width 1024 and height 256; X extent 20 and Y extent 40 give ratio 2, so height
            // 1024 and width 512.
            double range = Math.Abs(_projection.MaxX - _projection.MinX);
            double range_ratio = Math.Abs(_projection.MaxY - _projection.MinY) / range;
            int width, height;

            int max_pixels = 1024;
            if (range_ratio >= 1) {
                height = max_pixels;
                width = (int)Math.Round(max_pixels / range_ratio);
            } else if (range_ratio < 1) {
                width = max_pixels;
                height = (int)Math.Round(max_pixels * range_ratio);
            } else {
                throw new InvalidOperationException("range ratio undefined");
            }

            PointCloudBitmapRenderer<IMonitorable> renderer =
                new PointCloudBitmapRenderer<IMonitorable>(_projection, width, height, ImageFormat.Bmp);
            renderer.PointRenderSize = 5;

            return renderer.Bitmap;
        }

        #endregion
    }
}
