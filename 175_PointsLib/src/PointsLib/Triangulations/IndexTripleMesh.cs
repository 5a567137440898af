/*
 * Stores a triangle collection together with a vertex array and a dictionary from coordinates to
 * integer indices. The two methods turn a triangle into an IndexTriangle by looking up each of its
 * vertices in that dictionary; each lookup gives a found flag and an index. IndexTriangle uses
 * PointIndexLookup and keeps the indices as they are. IndexTriangleZeroToN uses PointIndexProbe
 * and adds 1 to each index. Both need exactly three vertices, each of them found, or they throw
 * KeyNotFoundException.
 */
using Builders;
using Microsoft.FSharp.Collections;
using PointsLib.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Triangulations
{
    /// <summary>
    /// A data type to encode an indexed mesh with doubles
    /// </summary>
    [Serializable]
    public partial class IndexTripleMesh<TTriangle> where TTriangle:ITriangle
    {
        internal IEnumerable<TTriangle> mesh;

        /// <summary>
        /// Maps each vertex coordinate to the index that the two indexing methods report for it.
        /// </summary>
        internal Dictionary<I3DCoordinate, int> indexDictionary;

        internal I3DCoordinate[] vertices;

        // index the triangle vertices
        public IndexTriangle IndexTriangle(TTriangle triangle)
        {
            var lookup = new MeshClosures.PointIndexLookup(indexDictionary);
            // Produces one (found, index) pair per vertex, in the triangle's vertex order.
            var indexedVertices = ListModule.Map<I3DCoordinate, Tuple<bool, int>>(lookup, SeqModule.ToList(triangle.Vertices));
            // The nested checks accept a list with exactly three pairs whose found flags are all
            // true; lists of two or four pairs, or a single missing vertex, fall through to the
            // throw.
            if (indexedVertices.TailOrNull != null)
            {
                var firstNode = indexedVertices;
                if (firstNode.HeadOrDefault.Item1 && firstNode.TailOrNull.TailOrNull != null)
                {
                    var secondNode = firstNode.TailOrNull;
                    if (secondNode.HeadOrDefault.Item1 && secondNode.TailOrNull.TailOrNull != null)
                    {
                        var thirdNode = secondNode.TailOrNull;
                        // A null tail of the third node's tail means the third node is the last
                        // node, which rules out a fourth vertex.
                        if (thirdNode.HeadOrDefault.Item1 && thirdNode.TailOrNull.TailOrNull == null)
                        {
                            var i3 = thirdNode.HeadOrDefault.Item2;
                            var i2 = secondNode.HeadOrDefault.Item2;
                            var i1 = firstNode.HeadOrDefault.Item2;
                            // The indices keep the triangle's vertex order, so rotating the
                            // vertices gives a triangle that IndexTriangle.Equals treats as
                            // different.
                            return new IndexTriangle(i1, i2, i3);
                        }
                    }   
                }
            }
            // Raised both for a missing vertex and for a triangle without exactly three vertices.
            throw new KeyNotFoundException("triangle");
        }
        // index the triangle vertices
        public IndexTriangle IndexTriangleZeroToN(TTriangle triangle)
        {
            // Same matching as IndexTriangle, but each lookup goes through PointIndexProbe.
            var lookup = new MeshClosures.PointIndexProbe(indexDictionary);
            var indexedVertices = ListModule.Map<I3DCoordinate, Tuple<bool, int>>(lookup, SeqModule.ToList(triangle.Vertices));
            if (indexedVertices.TailOrNull != null)
            {
                var firstNode = indexedVertices;
                if (firstNode.HeadOrDefault.Item1 && firstNode.TailOrNull.TailOrNull != null)
                {
                    var secondNode = firstNode.TailOrNull;
                    if (secondNode.HeadOrDefault.Item1 && secondNode.TailOrNull.TailOrNull != null)
                    {
                        var thirdNode = secondNode.TailOrNull;
                        if (thirdNode.HeadOrDefault.Item1 && thirdNode.TailOrNull.TailOrNull == null)
                        {
                            var i3 = thirdNode.HeadOrDefault.Item2;
                            var i2 = secondNode.HeadOrDefault.Item2;
                            var i1 = firstNode.HeadOrDefault.Item2;
                            // Shifts each index up by one, e.g. found indices 0, 1, 2 become 1, 2,
                            // 3.
                            return new IndexTriangle(i1 + 1, i2 + 1, i3 + 1);
                        }
                    }
                }
            }
            throw new KeyNotFoundException("triangle");
        }


        /// <summary>
        /// Returns the stored array itself, so changes a caller makes to it are seen by this mesh.
        /// </summary>
        public I3DCoordinate[] Vertices => vertices;
        public IEnumerable<TTriangle> Triangles => mesh;

        /// <summary>
        /// Lets the element type be inferred from the argument instead of being written out.
        /// </summary>
        public static IndexTripleMesh<T> Make<T>(IEnumerable<T> mesh) where T:ITriangle => new IndexTripleMesh<T>(mesh);
    }
}
