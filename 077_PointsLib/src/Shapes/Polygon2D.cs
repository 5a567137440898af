/*
 * Holds a closed 2D polygon as vertices, edges and a fan of triangles, and answers
 * point-in-polygon queries. From a vertex list it removes repeated vertices and then derives the
 * edges and triangles. From an edge list it chains the edge ends into vertices and then derives
 * the triangles. The triangles fan out from the first vertex. IsInPolygon reads only Vertices, so
 * it needs Vertices to be set first.
 */
using PointsLib.Triangulations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Shapes
{
    public class Polygon2D : I2DPolygon
    {
        /// <summary>
        /// The ordered list of vertices that make up the polygon
        /// </summary>
        public IReadOnlyCollection<I2DCoordinate> Vertices { get; private set; }

        public IReadOnlyCollection<I2DLine> Edges { get; private set; }

        public IReadOnlyCollection<I2DTriangle> Triangles { get; private set; }

        public Polygon2D (IEnumerable<I2DCoordinate> vertices)
        {
            if(vertices == null)
            {
                throw new ArgumentNullException("vertices");
            }
            // Cleaning has to happen first because CreateEdges and CreateTriangles both read
            // Vertices.
            this.Vertices = this.CleanVerticesForTriangles(vertices);
            this.CreateEdges();
            this.CreateTriangles();
        }
        public Polygon2D(IEnumerable<I2DLine> edges)
        {
            if (edges == null)
            {
                throw new ArgumentNullException("edges");
            }

            if(edges.Count() < 3)
            {
                throw new ArgumentException("edges");
            }
            this.Edges = edges.ToList();
            this.CreateVerticesFromEdges();
            this.CreateTriangles();
        }

        /// <summary>
        /// Points on an edge count as inside. Other points use the even-odd rule: a horizontal ray
        /// runs left from the point and the crossings are counted. Each vertex c is paired with the
        /// previous vertex cI, starting with the wrap-around pair from last to first.
        /// </summary>
        public bool IsInPolygon(I2DCoordinate coordinate)
        {
            // With fewer than two vertices there are no edges to cross, so the result is false.
            if (this.Vertices.Count() < 2)
            {
                return false;
            }
            bool inside = false;
            I2DCoordinate i, j;
            double x;
            int cI = this.Vertices.Count() - 1;
            for (int c = 0; c < this.Vertices.Count();c++)
            {
                i = this.Vertices.ElementAt(cI);
                j = this.Vertices.ElementAt(c);
                // A horizontal edge at the point's height contains the point when X lies between
                // its ends, in either order.
                if((j.Y == i.Y) && (coordinate.Y == i.Y))
                {
                    if(i.X <= coordinate.X && coordinate.X <= j.X)
                    {
                        return true;
                    }
                    else if(j.X <= coordinate.X && coordinate.X <= i.X)
                    {
                        return true;
                    }
                }
                // A vertical edge at the point's X contains the point when Y lies between its
                // ends, in either order.
                if ((j.X == i.X) && (coordinate.X == i.X))
                {
                    if (i.Y <= coordinate.Y && coordinate.Y <= j.Y)
                    {
                        return true;
                    }
                    else if (j.Y <= coordinate.Y && coordinate.Y <= i.Y)
                    {
                        return true;
                    }
                }
                // x is where the edge meets the horizontal line through the point. For a
                // horizontal edge this divides by zero, but the crossing test below never counts
                // such an edge, because its Y conditions need one end strictly below the point.
                x = j.X + ((coordinate.Y - j.Y) / (i.Y - j.Y) * (i.X - j.X));
                // This catches points lying exactly on a sloped edge. For example, edge
                // (0,0)-(2,2) and point (1,1) give x = 2 + (-1/-2)*(-2) = 1, which matches.
                if ((j.X != coordinate.X && j.Y != coordinate.Y) && x == coordinate.X
                    && Math.Min(i.Y, j.Y) <= coordinate.Y && coordinate.Y <= Math.Max(i.Y, j.Y))
                {
                    return true; 
                }
                // The half-open test (one end strictly below, the other at or above) counts a
                // vertex shared by two edges only once. Example: the square
                // (0,0),(2,0),(2,2),(0,2) and point (1,1) toggle only on the edge at x 0, so the
                // point is inside.
                if((j.Y < coordinate.Y && i.Y >= coordinate.Y) || (i.Y < coordinate.Y && j.Y >= coordinate.Y))
                {
                    if(x < coordinate.X)
                    {
                        inside = !inside;
                    }
                }
                // cI trails c, so the next pass pairs the next two consecutive vertices.
                cI = c;
            }

            return inside;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt never shifts indices still to be visited. List.Remove
        /// deletes the first element equal to the last one. For example, A,A,B,C,A becomes A,B,C,A
        /// and then B,C,A, the same cycle started one vertex later.
        /// </summary>
        private List<I2DCoordinate> CleanVerticesForTriangles(IEnumerable<I2DCoordinate> vertices)
        {
            List<I2DCoordinate> result = vertices.ToList();

            for (int i = result.Count() -1; i >0; i--)
            {
                if (result[i].Equals(result[i -1]))
                {
                    result.RemoveAt(i);
                }
            }
            if (result.Count() > 1 && result.First().Equals(result.Last()))
            {
                result.Remove(result.Last());
            }
            return result;
        }

        /// <summary>
        /// Chains the edges in the given order. An edge's start is added only when it differs from
        /// the last vertex, and its end is always added; a final vertex equal to the first is
        /// dropped. The foreach casts each edge to Line2D.
        /// </summary>
        private void CreateVerticesFromEdges()
        {
            List<I2DCoordinate> vertices = new List<I2DCoordinate>();

            vertices.Add(this.Edges.First().Start);

            foreach(Line2D e in this.Edges)
            {
                // == on the interface compares references, so an end and the next start are merged
                // only when they are the same object.
                if (!(vertices.Last() == e.Start))
                {
                    vertices.Add(e.Start);
                }
                vertices.Add(e.End);
            }
            if (vertices.First().Equals(vertices.Last()))
            {
                vertices.RemoveAt(vertices.Count() - 1);
            }

            this.Vertices = vertices;
        }

        /// <summary>
        /// Zip pairs each vertex with the next one, and the closing edge from last to first is
        /// appended, so n vertices (n &gt; 1) give n edges. One or zero vertices give an empty
        /// list.
        /// </summary>
        private void CreateEdges()
        {
            if (this.Vertices.Count() > 1)
            {
                Line2D line = new Line2D(this.Vertices.Last(), this.Vertices.First());
                this.Edges = this.Vertices.Zip(this.Vertices.Skip(1), (start, end) =>
                {
                    return (I2DLine)new Line2D(start, end);
                }).Concat(new List<Line2D>() { line }).ToList();
                return;
            }
            this.Edges = new List<I2DLine>();
            
        }

        /// <summary>
        /// Makes a fan from the first vertex, so n vertices give n-2 triangles. For example,
        /// vertices 0..4 give (0,1,2), (0,2,3) and (0,3,4). Fewer than three vertices give none.
        /// </summary>
        private void CreateTriangles()
        {
            List<I2DTriangle> triangles = new List<I2DTriangle>();
            if (this.Vertices.Count() > 2)
            {
                for (int c = 1; c < this.Vertices.Count() - 1; c++)
                {
                    triangles.Add(Triangles2DSystem.make2DTriangle(this.Vertices.First(), this.Vertices.ElementAt(c), this.Vertices.ElementAt(c + 1)));
                }
            }
            this.Triangles = triangles;
        }
    }
}
