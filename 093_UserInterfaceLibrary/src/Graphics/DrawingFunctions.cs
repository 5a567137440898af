/*
 * Draws a vertical rectangle that stands over a 2D line segment and spans minZ to maxZ, as one
 * closed line strip pushed to the graphics context, and returns the resulting line buffer object.
 */
using System.Collections.Generic;
using System.Drawing;
using PointsLib;
using PointsLib.Shapes;


namespace UserInterfaceLibrary.Graphics
{
    internal static class DrawingFunctions
    {
        public static ILinesVAO DrawSquareOnZAxis(IGraphics context, Color colour, I2DLine line, float maxZ, float minZ)
        {
            var start = line.Start;
            var end = line.End;

            // The fifth point repeats the first so that the strip closes the rectangle: up at
            // start, across at maxZ, down at end, back at minZ.
            List<I3DCoordinate> points = new List<I3DCoordinate>()
            {
                CoordinateFactory.Create3DCartesian(start.X, start.Y, minZ),
                CoordinateFactory.Create3DCartesian(start.X, start.Y, maxZ),
                CoordinateFactory.Create3DCartesian(end.X, end.Y, maxZ),
                CoordinateFactory.Create3DCartesian(end.X, end.Y, minZ),
                CoordinateFactory.Create3DCartesian(start.X, start.Y, minZ)
            };

            return context.PushLineStrips(points, colour);
        }
    }
}
