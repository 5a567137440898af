/*
 * Draws the edges of every triangle in a triangulation as one-pixel lines in that triangle's
 * colour. Vertices are mapped to 2D through the triangulation's point projection and then scaled
 * to pixels. The scale uses Width - 1 and Height - 1, so the projection's maximum lands on the
 * last pixel index. For example, a width of 101 over an X extent of 0 to 50 gives 2 pixels per
 * unit, and X = 50 maps to column 100. Both the Bitmap getter and Save draw lazily when the valid
 * flag is false, and drawing sets it. The background is not filled, so areas outside the edges are
 * left as the new bitmap's initial pixels.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using PointsLib.Triangulations;
using PointsLib.CAD;

namespace PointsLib.Rendering
{
	public class TriangulationBitmapRenderer<T> : BitmapRenderer where T:IColourableTriangle
	{
		protected ITriangulation<T> _triangulation;
		/// <summary>
		/// Taken from the triangulation at construction and used both for the extent and to map
		/// each vertex to 2D.
		/// </summary>
		protected IProjection<I2DCoordinate, I3DCoordinate> _point_set;
		bool _bitmap_valid;

		public IProjection<I2DCoordinate, I3DCoordinate> Projection
		{
			get 
			{
				return _point_set;
			}
			private set 
			{
				_point_set = value;
			}
		}

		public override Bitmap Bitmap
		{
			get
			{
				if(!_bitmap_valid)
				{
					// This writes the base field directly, since this property's own setter would
					// do the same.
					_bitmap = new Bitmap(this.Width, this.Height);
					this.Graphics = Graphics.FromImage(_bitmap);
					drawBitmap();
				}
				return _bitmap;
			}

			protected set
			{
				_bitmap = value;
			}
		}

		public TriangulationBitmapRenderer(ITriangulation<T> triangulation, int width, int height, ImageFormat format)
		{
			if (triangulation == null) { throw new ArgumentNullException("triangulation"); }
			_triangulation = triangulation;
			this.Width = width;
			this.Height = height;
			this.Format = format;

			// The extent is read once here, so later changes to the point set's bounds do not
			// rescale the image.
			_point_set = triangulation.TriangulablePointSet;
			ScalingX = (this.Width - 1) / (_point_set.MaxX - _point_set.MinX);
			ScalingY = (this.Height - 1) / (_point_set.MaxY - _point_set.MinY);
			_bitmap_valid = false;
		}

		public void Save(string filename)
		{
			// Drawing here before reading Bitmap has the same effect as the getter's lazy check.
			if(!_bitmap_valid)
			{
				base.Bitmap = new Bitmap(Width, Height);
				this.Graphics = Graphics.FromImage(base.Bitmap);
				drawBitmap();
			}
			this.Bitmap.Save(filename, this.Format);
		}

		void drawBitmap()
		{
		    var triangles = _triangulation.Triangles.ToList();
            
            if(triangles == null) { throw new InvalidOperationException(); }

			triangles.ForEach(tri =>
			{
				// Each triangle gets its own one-pixel pen in its own colour. Edges shared by two
				// triangles are drawn twice, and the later colour shows.
				Pen pen = new Pen(tri.Colour, 1);
				// Each vertex is mapped back to its 2D position through the projection before it
				// is scaled.
				I2DCoordinate pt1 = _point_set.Corresponding2DPoint(tri.Vertex1);
				I2DCoordinate pt2 = _point_set.Corresponding2DPoint(tri.Vertex2);
				I2DCoordinate pt3 = _point_set.Corresponding2DPoint(tri.Vertex3);

				int x1 = (int)((pt1.X - _point_set.MinX) * this.ScalingX);
				int y1 = (int)((pt1.Y - _point_set.MinY) * this.ScalingY);
				int x2 = (int)((pt2.X - _point_set.MinX) * this.ScalingX);
				int y2 = (int)((pt2.Y - _point_set.MinY) * this.ScalingY);
				int x3 = (int)((pt3.X - _point_set.MinX) * this.ScalingX);
				int y3 = (int)((pt3.Y - _point_set.MinY) * this.ScalingY);

				// The three calls draw edges 1–2, 1–3 and 2–3, which close the triangle.
				this.Graphics.DrawLine(pen, x1, y1, x2, y2);
				this.Graphics.DrawLine(pen, x1, y1, x3, y3);
				this.Graphics.DrawLine(pen, x2, y2, x3, y3);
			});

			_bitmap_valid = true;
		}
	}
}
