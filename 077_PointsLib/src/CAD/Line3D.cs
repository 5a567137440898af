using System;
using System.Linq;

namespace PointsLib.CAD
{
    /// <summary>
    /// Segment between two 3D points; equality ignores direction.
    /// </summary>
    public class Line3D
    {
        #region Fields

        private I3DCoordinate m_Vertex1;
        private I3DCoordinate m_Vertex2;

        #endregion

        #region Properties

        public I3DCoordinate Vertex1
        {
            get { return m_Vertex1; }
        }

        public I3DCoordinate Vertex2
        {
            get { return m_Vertex2; }
        }

        /// <summary>
        /// Coordinate system independant method to get the length of the line between two points
        /// </summary>
        public double Length
        {
            get
            {
                // Example: points (0,0,0) and (1,2,2) give sqrt(1 + 4 + 4) = 3.
                return Math.Sqrt(Math.Pow(m_Vertex1.X - m_Vertex2.X, 2) +
                                 Math.Pow(m_Vertex1.Y - m_Vertex2.Y, 2) +
                                 Math.Pow(m_Vertex1.Z - m_Vertex2.Z, 2));
            }
        }

        #endregion

        #region Constructors

        public Line3D(I3DCoordinate p1, I3DCoordinate p2)
        {
            m_Vertex1 = p1;
            m_Vertex2 = p2;
        }

        #endregion

        public Line3D Clone()
        {
            // Shares the vertex objects rather than copying them.
            return new Line3D(this.m_Vertex1, this.m_Vertex2);
        }

        /// <summary>
        /// Gets the hashcode defined by the line verticies
        /// </summary>
        public override int GetHashCode()
        {
            // Order-independent, so a reversed line hashes the same as the original,
            // consistent with Equals.
            int hashCode = 13;
            hashCode = (hashCode * 3) + Vertex1.X.GetHashCode();
            hashCode = (hashCode * 3) + Vertex1.Y.GetHashCode();
            hashCode = (hashCode * 3) + Vertex1.Z.GetHashCode();
            int hashCode2 = 13;
            hashCode2 = (hashCode2 * 3) + Vertex2.X.GetHashCode();
            hashCode2 = (hashCode2 * 3) + Vertex2.Y.GetHashCode();
            hashCode2 = (hashCode2 * 3) + Vertex2.Z.GetHashCode();

            return hashCode + hashCode2;
        }

        /// <summary>
        /// Evaluates if any two lines are equal its case insensitive to the direction of the line
        /// e.g. the line from A to B is still equal to the line from B to A
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            Line3D line = obj as Line3D;
            if (line != null)
            {
                // Exact floating-point comparison on all six coordinates.
                if (line.m_Vertex1.X == this.m_Vertex1.X && line.m_Vertex1.Y == this.m_Vertex1.Y && line.m_Vertex1.Z == this.m_Vertex1.Z && line.m_Vertex2.X == this.m_Vertex2.X && line.m_Vertex2.Y == this.m_Vertex2.Y && line.m_Vertex2.Z == this.m_Vertex2.Z)
                {
                    return true;
                }

                //identical to line just direction reversed
                if (line.m_Vertex1.X == this.m_Vertex2.X && line.m_Vertex1.Y == this.m_Vertex2.Y && line.m_Vertex1.Z == this.m_Vertex2.Z && line.m_Vertex2.X == this.m_Vertex1.X && line.m_Vertex2.Y == this.m_Vertex1.Y && line.m_Vertex2.Z == this.m_Vertex1.Z)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
