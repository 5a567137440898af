/*
 * Creates polygons (from edges or from vertices) and lines through static calls. It returns
 * Polygon2D and Line2D only as I2DPolygon and I2DLine, and the argument checks are those of the
 * constructors.
 */
using PointsLib.Triangulations;
using System.Collections.Generic;

namespace PointsLib.Shapes
{
    public static class ShapeFactory
    {
        public static I2DPolygon Create2DPolygon(IEnumerable<I2DLine> edges)
        {
            return new Polygon2D(edges);
        }
        public static I2DPolygon Create2DPolygon(IEnumerable<I2DCoordinate> vertices)
        {
            return new Polygon2D(vertices);
        }

        public static I2DLine Create2DLine(I2DCoordinate start, I2DCoordinate end)
        {
            return new Line2D(start, end);
        }
    }
}
