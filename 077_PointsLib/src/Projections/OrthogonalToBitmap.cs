using System;
using System.Drawing;
using System.Drawing.Imaging;
using LocalisationLib;
using PointsLib.Monitoring;

namespace PointsLib.Projections
{
    /// <summary>
    /// Objects of this class can render a bitmap or image of the points projected on to a plane
    /// </summary>
    public class OrthogonalToBitmap : IBitmapRenderingMethodolgy
    {
        private Maths.OrientedPlane _plane;

        private I3DPointSet<IMonitorable> _points_to_project;

        private int _resolution;

        /// <summary>
        /// Initializes a new instance of the OrthogonalToBitmap class
        /// </summary>
        /// <param name="plane">The plane to project on to</param>
        /// <param name="points_to_project">The points to be used</param>
        /// <param name="resolution">The longest length of the rendered bitmaps</param>
        public OrthogonalToBitmap(Maths.OrientedPlane plane, I3DPointSet<IMonitorable> points_to_project, int resolution)
        {
            if (plane == null)
            {
                throw new ArgumentNullException("plane");
            }
            else if (points_to_project == null)
            {
                throw new ArgumentNullException("points_to_project");
            }
            else if (resolution <= 0)
            {
                throw new ArgumentException(LocalisationLib.Rendering.RESOLUTION_MUST_BE_GREATER_THAN_ZERO);
            }

            this._plane = plane;
            this._points_to_project = points_to_project;
            this._resolution = resolution;
        }

        /// <summary>
        /// Gets the projection
        /// </summary>
        public IProjection<I2DCoordinate, IMonitorable> Projection
        {
            // This property is never assigned, so it stays null, and CreateBitmap builds its own
            // projection.
            get;
        }

        /// <summary>
        /// Creates the bitmap object
        /// </summary>
        /// <returns>The created bitmap</returns>
        public Bitmap CreateBitmap()
        {
            // Y is negated so that larger plane Y values appear higher in the bitmap, whose rows
            // grow downwards.
            IProjection<I2DCoordinate, IMonitorable> projectionW = Projection2DFactory.CreateCustomOrthographicProjection<IMonitorable, I2DCoordinate>(this._points_to_project, (x, y) => CoordinateFactory.Create2DCartesian(x, -y), this._plane);

            /// 3) Calculate the ratio of the width to height of the scan
            double scan_ratio = Math.Abs(projectionW.MaxX - projectionW.MinX) / Math.Abs(projectionW.MaxY - projectionW.MinY);
            int width, height;

            // The longer side gets the full resolution; for example a ratio of 2 at resolution
            // 1000 gives a bitmap of 1000 by 500.
            if (scan_ratio >= 1)
            {
                width = this._resolution;
                height = (int)Math.Round(this._resolution / scan_ratio);
            }
            else if (scan_ratio < 1)
            {
                height = this._resolution;
                width = (int)Math.Round(this._resolution * scan_ratio);
            }
            else
            {
                throw new InvalidOperationException("range ratio undefined");
            }

            /// 4) Create the renderer and bitmap
            var render = new Rendering.PointCloudBitmapRenderer<IMonitorable>(projectionW, width, height, ImageFormat.Bmp) { PointRenderSize = 5 };

            return render.Bitmap;
        }
    }
}
