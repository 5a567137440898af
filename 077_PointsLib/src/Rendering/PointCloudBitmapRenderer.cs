/*
 * Draws a 2D projection of coloured 3D points into a bitmap. Each projected point is drawn as a
 * small filled square in the colour of its 3D point, over a black background. Scale factors are
 * fixed in the constructor from the projection's extent and the requested size, so point (MinX,
 * MinY) lands at pixel (0, 0). The image is drawn lazily: the Bitmap getter redraws onto a new
 * bitmap whenever the valid flag is false. The flag is cleared only by the constructor and by
 * Invalidate, so changes to the points need an Invalidate call before they show.
 */
using PointsLib.CAD;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace PointsLib.Rendering
{
    public class PointCloudBitmapRenderer<T> : BitmapRenderer where T : IColourable3DPoint
    {
        private IProjection<I2DCoordinate, T> _projection;
        /// <summary>
        /// True once drawBitmap has finished. The Bitmap getter checks it and Invalidate clears it.
        /// </summary>
        bool _bitmap_valid;
        int _point_render_size;

        public override Bitmap Bitmap
        {
            get
            {
                if (!_bitmap_valid)
                {
                    // This goes through the overriding setter to the base field, and a new
                    // Graphics is then bound to that bitmap.
                    this.Bitmap = new Bitmap(this.Width, this.Height);
                    this.Graphics = Graphics.FromImage(base.Bitmap);
                    drawBitmap();
                }

                return base.Bitmap;
            }
            protected set
            {
                base.Bitmap = value;
            }
        }

        public int PointRenderSize
        {
            get { return _point_render_size; }
            set
            {
                // A size below 1 would draw nothing, so the setter rejects it.
                if (value < 1) { throw new System.ArgumentException("value must be greater than 0"); }
                _point_render_size = value;
            }
        }

        /// <summary>
        /// Enumerates the whole projection on each call.
        /// </summary>
        public int PointCount { get { return Projection.Count(); } }

        public IProjection<I2DCoordinate, T> Projection
        {
            get
            {
                return _projection;
            }
            protected set
            {
                _projection = value;
            }
        }

        public PointCloudBitmapRenderer(IProjection<I2DCoordinate, T> projection, int width, int height, ImageFormat format)
        {
            if (width <= 0) { throw new ArgumentException("width"); }
            if (height <= 0) { throw new ArgumentException("height"); }

            _bitmap_valid = false;
            this.Projection = projection;
            this.Width = width;
            this.Height = height;
            this.Format = format;
            // For example, a width of 500 over an X extent of 0 to 10 gives 50 pixels per unit.
            this.ScalingX = this.Width / (this.Projection.MaxX - this.Projection.MinX);
            this.ScalingY = this.Height / (this.Projection.MaxY - this.Projection.MinY);
            // Each point is drawn as a 2 by 2 pixel square by default.
            this.PointRenderSize = 2;
        }

        public void Invalidate()
        {
            _bitmap_valid = false;
        }

        public void Save(string filename)
        {
            // Reading Bitmap draws the image first if it is stale.
            this.Bitmap.Save(filename, this.Format);
        }

        void drawBitmap()
        {
            SolidBrush sb = new SolidBrush(System.Drawing.Color.Black);
            // The whole image is cleared to black, so a redraw does not keep earlier points.
            Graphics.FillRectangle(sb, 0, 0, this.Width, this.Height);

            SolidBrush brush = new SolidBrush(Color.Black);
            foreach (var point2d in this.Projection)
            {
                var point3d = this.Projection.Corresponding3DPoint(point2d);
                // Truncates to the pixel column. For example, X = 2 with MinX 0 and scale 50 gives
                // 100.
                int dx = (int)((point2d.X - this.Projection.MinX) * this.ScalingX);
                int dy = (int)((point2d.Y - this.Projection.MinY) * this.ScalingY);


                // Alpha is not passed, so every point is drawn fully opaque.
                brush.Color = Color.FromArgb(point3d.Red, point3d.Green, point3d.Blue);

                // The square's top-left corner is at the mapped pixel, so points at the maximum
                // extent can spill past the edge and be clipped.
                Graphics.FillRectangle(brush, dx, dy, this.PointRenderSize, this.PointRenderSize);
            }

            _bitmap_valid = true;
        }
    }
}
