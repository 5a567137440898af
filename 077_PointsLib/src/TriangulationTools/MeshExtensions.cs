using System.Collections.Generic;
using System.Linq;

using MathsLib;

using PointsLib.Triangulations;

namespace PointsLib.TriangulationTools
{
    /// <summary>
    /// Provides us the ability to calculate the volume under a mesh.
    /// </summary>
    public static class MeshExtensions
    {
        // Area 

        /// <summary>
        /// Calculates the area of a mesh.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="mesh"></param>
        /// <returns></returns>
        public static double GetArea<T>(this IEnumerable<T> mesh) where T : ITriangle
        {
            // An empty mesh gives 0.
            return mesh.Sum((T tri) => tri.Area);
        }

        // Volume 

        /// <summary>
        /// Calculate the signed volume of an individual triangle (down to the z=0 plane)
        /// </summary>
        /// <typeparam name="T">The type of triangle</typeparam>
        /// <param name="triangle">The triangle to calculate the volume of.</param>
        /// <returns>The volume of the triangle section under the 0 datum plane (z=0).</returns>
        /// <remarks>
        /// The signed volume of a triangle is calculated by taking the Z of the triangle's normal
        /// times its area, which is its footprint on the XY plane, and multiplying it by the
        /// mean height of its three vertices.
        /// </remarks>
        #region Functional 2
        private static double signedVolume<T>(T triangle) where T : ITriangle
        {
            // Degenerate triangles are skipped so their normal is never used.
            if (triangle.Area == 0)
            {
                return 0;
            }

            // Signed volume of the prism from the triangle down to z=0. Winding sets the sign.
            // Example: unit normal (0,0,1), all vertices at z=2, area 1 gives 1 x 2 = 2.
            return triangle.Normal.Z * triangle.Area * (triangle.Vertex1.Z + triangle.Vertex2.Z + triangle.Vertex3.Z) / 3;
        }
        #endregion

        /// <summary>
        /// Calculates the volume of a mesh. All fully defined triangles will project directly down to the XY plane (z=0), 
        /// so the volume calculated is the volume under the mesh.
        /// </summary>
        /// <typeparam name="T">The type of the underlying triangles.</typeparam>
        /// <param name="mesh">The mesh</param>
        /// <returns>The volume under the mesh, project direct from the XY plane.</returns>
        #region Functional 1
        public static double GetVolume<T>(this IEnumerable<T> mesh) where T : ITriangle
        {
            // Adds signed volumes, so opposite-facing triangles cancel. An empty mesh gives 0.
            return mesh.Sum((T tri) => signedVolume(tri));
        }
        #endregion
    }
}
