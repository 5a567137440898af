/*
 * Draws a set of 2D lines in black into a bitmap of a fixed size and saves it. The constructor
 * finds the bounding box over both vertices of every line and derives per-axis scale factors. Save
 * maps each vertex to pixels by subtracting the box minimum and multiplying by the scale. Y is not
 * flipped, so larger Y values appear lower in the image. Each call to Save draws all lines again
 * onto the same bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using PointsLib.CAD;

namespace PointsLib.Rendering
{
    public class LineBitmapRenderer
   {
      protected Bitmap _bitmap;
      protected Graphics _g;
      protected ImageFormat _format;
      protected int _width, _height;
      protected double _spacing_x, _spacing_y;
      protected double _min_x;
      protected double _min_y;
      protected IEnumerable<Line2D> _line_set;

      public LineBitmapRenderer(IEnumerable<Line2D> line_set, int width, int height, ImageFormat format)
      {
         _line_set = line_set;
         _width = width;
         _height = height;
         _format = format;
         _bitmap = new Bitmap(_width, _height);
         _g = Graphics.FromImage(_bitmap);
         // a and b are the maximum and minimum X over both vertices, and c and d the same for Y.
         // An empty line set makes Max throw InvalidOperationException.
         double a = Math.Max(_line_set.Max(ln => ln.Vertex1.X), _line_set.Max(ln => ln.Vertex2.X));
         double b = Math.Min(_line_set.Min(ln => ln.Vertex1.X), _line_set.Min(ln => ln.Vertex2.X));
         double c = Math.Max(_line_set.Max(ln => ln.Vertex1.Y), _line_set.Max(ln => ln.Vertex2.Y));
         double d = Math.Min(_line_set.Min(ln => ln.Vertex1.Y), _line_set.Min(ln => ln.Vertex2.Y));
         _min_x = b;
         _min_y = d;

         // Pixels per data unit. For example, a width of 500 over an X extent of 0 to 10 gives 50,
         // so X = 2 maps to column 100.
         _spacing_x = _width / (a - b);
         _spacing_y = _height / (c - d);
      }

      public void Save(string filename)
      {
         Pen _pen = new Pen(Color.Black, 1);
         foreach (Line2D ln in _line_set)
         {
            // The cast truncates toward zero, so fractional pixel positions round down for
            // non-negative offsets.
            int x1 = (int)((ln.Vertex1.X - _min_x) * _spacing_x);
            int y1 = (int)((ln.Vertex1.Y - _min_y) * _spacing_y);
            int x2 = (int)((ln.Vertex2.X - _min_x) * _spacing_x);
            int y2 = (int)((ln.Vertex2.Y - _min_y) * _spacing_y);
            _g.DrawLine(_pen, x1, y1, x2, y2);
         }
         // Saved with the format given to the constructor.
         _bitmap.Save(filename, _format);
      }
   }
}
