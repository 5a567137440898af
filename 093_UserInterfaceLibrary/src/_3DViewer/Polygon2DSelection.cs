using PointsLib;
using PointsLib.Shapes;
using System.Collections.Generic;

namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// Represents an enclosing area formed by an ordered collection of
    /// vertices that define a 2D polygon.
    /// </summary>
    public class Polygon2DSelection
    {
        /// <summary>
        /// Projection uses this camera at test time, so moving the camera after construction
        /// changes which points count as inside.
        /// </summary>
        private Camera m_Camera;
        private Polygon2D m_Polygon;

        /// <summary>
        /// Construct an instance for the given 2D boundary within space
        /// as seen by the specified camera.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="boundaryPoints">The points.</param>
        public Polygon2DSelection(Camera camera, IEnumerable<I2DCoordinate> boundaryPoints)
        {
            m_Camera = camera;
            m_Polygon = new Polygon2D(boundaryPoints);
        }

        /// <summary>
        /// True if the specified point is included in the area, false otherwise.
        /// </summary>
        /// <param name="point">The point.</param>
        public bool Contains(I3DCoordinate point) => m_Polygon.IsInPolygon(m_Camera.Project(point));
    }
}
