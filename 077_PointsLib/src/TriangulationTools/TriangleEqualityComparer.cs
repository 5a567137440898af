using System.Collections.Generic;
using PointsLib.Triangulations;

namespace PointsLib.TriangulationTools
{
    /// <summary>
    /// Triangles are equal when they share the same three vertex instances in any of the six
    /// orderings. Instances come from Create because the constructor is private.
    /// </summary>
    internal class TriangleEqualityComparer<T> : IEqualityComparer<T> where T : PointsLib.Triangulations.ITriangle
    {
        /// <summary>
        /// First hash seed.
        /// </summary>
        private const int FIRSTPRIME = 104723;

        /// <summary>
        /// Second hash seed.
        /// </summary>
        private const int SECONDPRIME = 104729;
        
        /// <summary>
        /// Returns whether two triangles are equal.
        /// </summary>
        /// <param name="first">The first triangle</param>
        /// <param name="second">The second triangle</param>
        /// <returns>Whether the two triangles are equal.</returns>
        public bool Equals(T first, T second)
        {
            // Each branch fixes which of the second triangle's vertices matches first.Vertex1 and
            // tries both placements of the other two. All vertex tests use reference ==.
            if (first.Vertex1 == second.Vertex1)
            {
                if (first.Vertex2 == second.Vertex2)
                    return first.Vertex3 == second.Vertex3;
                else if (first.Vertex2 == second.Vertex3)
                    return first.Vertex3 == second.Vertex2;
            }
            if (first.Vertex1 == second.Vertex2)
            {
                if (first.Vertex2 == second.Vertex1)
                    return first.Vertex3 == second.Vertex3;
                else if (first.Vertex2 == second.Vertex3)
                    return first.Vertex3 == second.Vertex1;
            }
            if (first.Vertex1 == second.Vertex3)
            {
                if (first.Vertex2 == second.Vertex2)
                    return first.Vertex3 == second.Vertex1;
                else if (first.Vertex2 == second.Vertex1)
                    return first.Vertex3 == second.Vertex2;
            }
            return false;
        }

        /// <summary>
        /// Combines vertex hashes independent of their order. The integer arithmetic wraps on overflow.
        /// </summary>
        public int GetHashCode(T triangle)
        {
            int hash = FIRSTPRIME;
            hash = hash * SECONDPRIME + triangle.Vertex1.GetHashCode()
                + triangle.Vertex2.GetHashCode() + triangle.Vertex3.GetHashCode();
            return hash;
        }

        private TriangleEqualityComparer()
        { }

        public static TriangleEqualityComparer<T> Create()
        {
            return new TriangleEqualityComparer<T>();
        }
    }
}
