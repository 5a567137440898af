/*
 * Exposes one factory method that wraps three 2-D vertices in a private triangle type, so callers
 * only ever see the I2DTriangle interface.
 */
using PointsLib.Triangulations;

namespace PointsLib
{
    /// <summary>
    /// Creates 2-D triangles for callers outside the library.
    /// </summary>
    public static class Triangles2DSystem
    {
        public static I2DTriangle make2DTriangle(I2DCoordinate vertex1, I2DCoordinate vertex2, I2DCoordinate vertex3)
            => new Triangle2D(vertex1, vertex2, vertex3);

        /// <summary>
        /// Only make2DTriangle can create one. The vertices are stored as given and in order, with
        /// no check for null or repeated points.
        /// </summary>
        private sealed class Triangle2D : I2DTriangle
        {
            public I2DCoordinate Vertex1 { get; }
            public I2DCoordinate Vertex2 { get; }
            public I2DCoordinate Vertex3 { get; }

            public Triangle2D(I2DCoordinate vertex1, I2DCoordinate vertex2, I2DCoordinate vertex3)
            {
                Vertex1 = vertex1;
                Vertex2 = vertex2;
                Vertex3 = vertex3;
            }
        }
    }
}
