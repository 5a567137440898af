using PointsLib;
using PointsLib.Triangulations;
using System.Collections.Generic;

namespace PointsLib.TriangulationTools
{
    using I3DCoordinateFactory = CoordinateFactory;

    /// <summary>
    /// A directed edge: (a,b) and (b,a) are distinct. Endpoint comparisons use == on the interface,
    /// which is reference equality. Two coordinates with the same X, Y and Z but different
    /// instances do not match.
    /// </summary>
    internal class Edge<T> where T : ITriangle
    {
        #region Variables

        /// <summary>
        /// Start of the edge.
        /// </summary>
        I3DCoordinate _start;

        /// <summary>
        /// End of the edge.
        /// </summary>
        I3DCoordinate _end;

        /// <summary>
        /// First of hash values.
        /// </summary>
        private const int FIRSTPRIME = 104723;

        /// <summary>
        /// Second of hash values.
        /// </summary>
        private const int SECONDPRIME = 104729;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the start of the edge.
        /// </summary>
        public I3DCoordinate Start
        {
            get
            {
                return _start;
            }
        }

        /// <summary>
        /// Gets the end of the edge.
        /// </summary>
        public I3DCoordinate End
        {
            get
            {
                return _end;
            }
        }

        /// <summary>
        /// Returns the reversed edge.
        /// </summary>
        public Edge<T> Reverse
        {
            get
            {
                // Builds a new edge with the endpoints swapped. It does not compare equal to this
                // edge.
                return new Edge<T>(this._end, this._start);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new edge.
        /// </summary>
        /// <param name="start">The start of the edge</param>
        /// <param name="end">The end of the edge</param>
        public Edge(I3DCoordinate start, I3DCoordinate end)
        {
            _start = start;
            _end = end;
        }

        #endregion

        /// <summary>
        /// Checks if an edge is part of a given triangle.
        /// </summary>
        /// <param name="tri">The triangle to check.</param>
        /// <returns>Is this edge part of the triangle</returns>
        public bool IsOn(ITriangle tri)
        {
            // Matches only the triangle's own winding, V1→V2→V3→V1. The reversed edge of a shared
            // side will match the neighbouring triangle instead.
            if (this._start == tri.Vertex1 && this._end == tri.Vertex2)
            {
                return true;
            }
            else if (this._start == tri.Vertex2 && this._end == tri.Vertex3)
            {
                return true;
            }
            else if (this._start == tri.Vertex3 && this._end == tri.Vertex1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Given a triangle returns us the edges 
        /// </summary>
        /// <param name="tri">The triangle</param>
        /// <returns>Returns a list of edges that correspond to the triangle as input</returns>
        public static IEnumerable<Edge<T>> Edges(T tri)
        {
            // Edges follow the same winding order that IsOn checks.
            return new List<Edge<T>>
            {
                new Edge<T>(tri.Vertex1,tri.Vertex2),
                new Edge<T>(tri.Vertex2,tri.Vertex3),
                new Edge<T>(tri.Vertex3,tri.Vertex1)
            };
        }

        /// <summary>
        /// Checks whether the given object is an equal edge.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>Whether the two edges are equal.</returns>
        public override bool Equals(object obj)
        {
            // An exact type match is required, so an edge with a different T never equals this
            // one.
            if (obj.GetType() != typeof(Edge<T>))
            {
                return false;
            }
            else
            {
                return this.Start == ((Edge<T>)obj).Start && this.End == ((Edge<T>)obj).End;
            }
        }

        /// <summary>
        /// Order-dependent, consistent with the directed Equals. The integer arithmetic wraps on
        /// overflow, which is fine for a hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = FIRSTPRIME;
            hash = hash * SECONDPRIME + Start.GetHashCode();
            hash = hash * SECONDPRIME + End.GetHashCode();
            return hash;
        }
    }
}
