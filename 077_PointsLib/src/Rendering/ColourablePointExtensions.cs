/*
 * Sets the same RGB colour on every point of a sequence, either from a System.Drawing.Color or
 * from three bytes. Alpha is left unchanged, and a null sequence throws ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using PointsLib;


namespace PointsLib.Rendering
{
   public static class ColourablePointExtensions
   {
      public static void ColourPoints<T>(this IEnumerable<T> point_set, System.Drawing.Color colour)
         where T : IColourable3DPoint
      {
         if (point_set == null) { throw new ArgumentNullException("point_set"); }
         // Only the R, G and B of the Color are copied; its A is ignored.
         point_set.Iterate(pt => { pt.Red = colour.R; pt.Green = colour.G; pt.Blue = colour.B; });
      }


      public static void ColourPoints<T>(this IEnumerable<T> point_set, byte red, byte green, byte blue)
         where T : IColourable3DPoint
      {
         if (point_set == null) { throw new ArgumentNullException("point_set"); }
         point_set.Iterate(pt => { pt.Red = red; pt.Green = green; pt.Blue = blue; });
      }
   }
}
