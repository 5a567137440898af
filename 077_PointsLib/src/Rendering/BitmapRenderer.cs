/*
 * Shared state for the bitmap renderers: the target bitmap, its Graphics, pixel size, image format
 * and per-axis scale factors. Subclasses override Width, Height and Bitmap to add validation and
 * lazy redrawing, and draw through the protected Graphics property.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PointsLib.Rendering
{
    public abstract class BitmapRenderer
    {
        /// <summary>
        /// Protected, so subclasses can replace the bitmap directly without going through the
        /// overridable Bitmap property.
        /// </summary>
        protected Bitmap _bitmap;
        private Graphics _g;
        private int _width, _height;
        ImageFormat _format;
        double _spacing_x, _spacing_y;

        protected Graphics Graphics
        {
            get
            {
                return _g;
            }
            set { _g = value; }
        }

        public virtual Int32 Width
        {
            get
            {
                return _width;
            }
            set { _width = value; }
        }

        public virtual Int32 Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                
            }
        }

        /// <summary>
        /// Pixels per data unit on X. Subclasses set it as width divided by the data extent, then
        /// multiply (coordinate - minimum) by it to get a pixel column.
        /// </summary>
        public double ScalingX
        {
            get { return _spacing_x; }
            set { _spacing_x = value; }
        }

        public double ScalingY
        {
            get { return _spacing_y; }
            set { _spacing_y = value; }
        }

        /// <summary>
        /// Virtual so that a renderer can draw on first read. The setter is protected, so only
        /// renderers choose the bitmap.
        /// </summary>
        public virtual Bitmap Bitmap
        {
            get
            {
                return _bitmap;
            }
            protected set
            {
                _bitmap = value;
            }
        }

        public ImageFormat Format
        {
            get
            {
                return _format;
            }
            protected set
            {
                _format = value;
            }
        }
    }
}
