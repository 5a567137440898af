using System.Collections.Generic;
using System.Linq;

namespace PointsLib.DataStructures.FSharpOctree
{
  // The constructor and nearest-neighbour searches of Octree<a> (its range search and building are
  // in Octree.cs; the node helpers in Octree.Module.cs).
  public partial class Octree<a>
  {
    internal Octree(OctreeNode<a> root)
    {
      this.root = root;
    }

    /// <summary>
    /// No two points of the tree are further apart than twice the side of the root cube.
    /// </summary>
    private double WholeTreeRange => 2.0 * root.DimensionsValue.widthValue;

    public IEnumerable<a> FindKNearestNeighboursToPointWithinD(I3DCoordinate ply, int k, double d)
    {
      return Octree.findKNearestNeighboursWithinRange(ply, k, d, root);
    }

    public IEnumerable<a> FindKNearestNeighboursTo(I3DCoordinate ply, int k)
    {
      return Octree.findKNearestNeighboursWithinRange(ply, k, WholeTreeRange, root);
    }

    /// <summary>
    /// The nearest point of the tree; the tree must hold at least one point.
    /// </summary>
    public a FindClosestPoint(I3DCoordinate point)
    {
      return FindKNearestNeighboursTo(point, 1).First();
    }

    /// <summary>
    /// The nearest point closer than range, or null when there is none.
    /// </summary>
    public a FindClosestPointWithin(I3DCoordinate point, double range)
    {
      return FindKNearestNeighboursToPointWithinD(point, 1, range).FirstOrDefault();
    }
  }
}
