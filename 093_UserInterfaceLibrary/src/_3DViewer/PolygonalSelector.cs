using PointsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// Helper class for constructing <see cref="Polygon2DSelection"/> instances through
    /// an ordered series of <see cref="I2DCoordinate"/>s.
    /// </summary>
    public class PolygonalSelector
    {
        /// <summary>
        /// An ordered boundary in screen space. m_First and m_Last track the end points, so
        /// repeated clicks can be ignored and a closing click on the first vertex can be detected.
        /// </summary>
        private List<I2DCoordinate> m_Points;
        private I2DCoordinate m_First, m_Last;
        private Camera m_Camera;

        /// <summary>
        /// The camera being used.
        /// </summary>
        public Camera Camera => m_Camera;

        /// <summary>
        /// The ordered collection of points forming the selection. Once regions 
        /// have been specified, this enumerates the boundary vertices.
        /// </summary>
        public IEnumerable<I2DCoordinate> Points => m_Points;

        /// <summary>
        /// Initialise a new instance.
        /// </summary>
        /// <param name="camera">The camera to be used.</param>
        public PolygonalSelector(Camera camera)
        {
            m_Camera = camera;
            m_Points = new List<I2DCoordinate>();
        }

        /// <summary>
        /// Initialise a copy-instance.
        /// </summary>
        /// <param name="copy">The instance to copy.</param>
        public PolygonalSelector(PolygonalSelector copy)
        {
            // A fresh camera from the same pose and focus, so later moves of the source camera do
            // not change this copy.
            m_Camera = new Camera(copy.Camera.Pose, copy.Camera.Focus);
            m_Points = copy.Points.Select(x => (I2DCoordinate)new PointXY(x.X, x.Y)).ToList();
            m_First = copy.m_First;
            m_Last = copy.m_Last;
        }

        /// <summary>
        /// Add another point to the boundary.
        /// </summary>
        /// <param name="vertex">The point to add.</param>
        public void AddPoint(I2DCoordinate vertex)
        {
            // The first vertex is always accepted.
            if (m_First == null)
            {
                m_First = vertex;
                m_Points.Add(vertex);
                return;
            }
            // The second vertex is skipped if it repeats the first; this blocks a zero-length
            // first edge.
            if (m_Last == null && !vertex.Equals(m_First))
            {
                m_Last = vertex;
                m_Points.Add(vertex);
                return;
            }

            // Consecutive duplicates are ignored, including a repeat of the lone first vertex. A
            // vertex equal to m_First is accepted here and marks the boundary as closed.
            if (m_Last != null && !vertex.Equals(m_Last))
            {
                m_Last = vertex;
                m_Points.Add(vertex);
            }
        }

        /// <summary>
        /// Remove the last point (if any) from the points.
        /// </summary>
        public void RemoveLastPoint()
        {
            // Never removes below three vertices. m_Last follows the new last vertex.
            if(CountPoints > 3)
            {
                m_Points.RemoveAt(m_Points.Count - 1);
                m_Last = m_Points.Last();
            }
        }

        /// <summary>
        /// Clear all the points.
        /// </summary>
        public void Clear()
        {
            m_Points.Clear();
            m_First = null;
            m_Last = null;
        }

        /// <summary>
        /// When the selection is complete, i.e. when the boundary 
        /// is closed, returns a result (delimited by the out argument).
        /// </summary>
        /// <param name="selector">The output selection, when the return value is true.</param>
        /// <returns>True if the selection is complete, false otherwise.</returns>
        public bool GetPolygon(out Polygon2DSelection selector)
        {
            // Fewer than three vertices cannot enclose an area.
            if(CountPoints < 3)
            {
                selector = null;
                return false;
            }

            // A closing vertex that repeats the first is dropped before the polygon is built.
            // Three points with the last equal to the first are only two distinct vertices, so
            // they are rejected.
            if (m_First.Equals(m_Last))
            {
                if(CountPoints == 3)
                {
                    selector = null;
                    return false;
                }
                else
                {
                    // Removes the closing vertex from m_Points itself, and m_Last follows the new
                    // last vertex, so calling this again builds the same polygon.
                    m_Points.RemoveAt(m_Points.Count - 1);
                    m_Last = m_Points.Last();
                }
            }

            // If the Polygon2D constructor throws on the vertex chain, this reports an incomplete
            // selection instead of passing the exception on.
            try
            {
                selector = new Polygon2DSelection(m_Camera, m_Points);
            }
            catch
            {
                //Faulty chain of points
                selector = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// True if zero points have been specified, false otherwise.
        /// </summary>
        public bool IsEmpty() => m_First == null;

        /// <summary>
        /// The number of vertices currently specified.
        /// </summary>
        public int CountPoints => m_Points.Count; 
    }
}
