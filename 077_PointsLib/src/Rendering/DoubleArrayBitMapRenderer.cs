/*
 * Renders a 2D array of doubles as a greyscale bitmap, with the first index as the pixel column
 * and the second as the row. The constructor finds the array's minimum and maximum, builds a
 * greyscale map over that span, and sets every pixel at once, so the bitmap is complete when
 * construction returns.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using PointsLib;
using PointsLib.Monitoring.Colour;

namespace PointsLib.Rendering
{
   public class DoubleArrayBitMapRenderer : BitmapRenderer
   {
      double[,] _image_array;

      public DoubleArrayBitMapRenderer(double[,] image_array, ImageFormat format)
      {
         if (format == null) { throw new ArgumentNullException("format"); }
         _image_array = image_array;
         this.Format = format;
         drawBitmap();
      }

      void drawBitmap()
      {
         int width = _image_array.GetLength(0);
         // The second dimension becomes the bitmap height, despite the name.
         int cols = _image_array.GetLength(1);
         this.Bitmap = new Bitmap(width, cols);
         // The scan is seeded from element [0,0], so an empty array throws
         // IndexOutOfRangeException here.
         double max = _image_array[0, 0];
         double min = _image_array[0, 0];
         foreach (double element in _image_array)
         {
            if (element > max) { max = element; }
            if (element < min) { min = element; }
         }

         ColourMap c_map = new ColourMapGreyScale(min, max);

         Enumerable.Range(0, width).Iterate(r =>
         {
            Enumerable.Range(0, cols).Iterate(c =>
                {
                   // SetPixel is called once per element, so the cost grows with the array's size.
                   this.Bitmap.SetPixel(r, c, c_map.GetColor(_image_array[r, c]));
                });
         });
      }
   }
}
