using System;
using System.Linq;

namespace PointsLib.CAD
{
    /// <summary>
    /// Segment between two 2D points; equality ignores direction.
    /// </summary>
    public class Line2D
    {
        #region Fields

        private I2DCoordinate m_Vertex1;
        private I2DCoordinate m_Vertex2;

        #endregion

        #region Properties

        public I2DCoordinate Vertex1
        {
            get { return m_Vertex1; }
        }
        public I2DCoordinate Vertex2
        {
            get { return m_Vertex2; }
        }

        /// <summary>
        /// Coordinate system independant method to get the length of the linebetween two points
        /// </summary>
        public double Length
        {
            // Euclidean distance; identical vertices give zero.
            get { return Math.Sqrt(Math.Pow(m_Vertex1.X - m_Vertex2.X, 2) + Math.Pow(m_Vertex1.Y - m_Vertex2.Y, 2)); }
        }

        #endregion

        #region Constructors

        public Line2D(I2DCoordinate p1,I2DCoordinate p2)
        {
            m_Vertex1 = p1;
            m_Vertex2 = p2;
        }

        #endregion

        public Line2D Clone()
        {
            // Shares the vertex objects rather than copying them.
            return new Line2D(this.m_Vertex1, this.m_Vertex2);
        }

        /// <summary>
        /// Gets the hashcode defined by the line verticies
        /// </summary>
        public override int GetHashCode()
        {
            // Order-independent, so A to B and B to A hash the same, matching Equals.
            int hashCode1 = 13;
            hashCode1 = (hashCode1 * 3) + Vertex1.X.GetHashCode();
            hashCode1 = (hashCode1 * 3) + Vertex1.Y.GetHashCode();
            int hashCode2 = 13;
            hashCode2 = (hashCode2 * 3) + Vertex2.X.GetHashCode();
            hashCode2 = (hashCode2 * 3) + Vertex2.Y.GetHashCode();

            return hashCode1 ^ hashCode2;
        }

        /// <summary>
        /// Evaluates if any two lines are equal its case insensitive to the direction of the line
        /// e.g. the line from A to B is still equal to the line from B to A
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            Line2D line = obj as Line2D;
            if (line != null)
            {
                // Compares coordinates with exact floating-point equality, not within a tolerance.
                if (line.m_Vertex1.X == this.m_Vertex1.X && line.m_Vertex1.Y == this.m_Vertex1.Y && line.m_Vertex2.X == this.m_Vertex2.X && line.m_Vertex2.Y == this.m_Vertex2.Y)
                {
                    return true;
                }

                //identical to line just direction reversed
                if (line.m_Vertex1.X == this.m_Vertex2.X && line.m_Vertex1.Y == this.m_Vertex2.Y && line.m_Vertex2.X == this.m_Vertex1.X && line.m_Vertex2.Y == this.m_Vertex1.Y)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
