using PointsLib;
using Maths;

namespace PointsLib.DataStructures.FSharpOctree
{
    internal static class OctreeNode
    {
        internal static MinMax calculateBounds<TCoordinate>(TCoordinate position, Size dimensions) where TCoordinate : I3DCoordinate
        {
            return new MinMax(position.X - dimensions.widthValue, position.X + dimensions.widthValue, position.Y - dimensions.heightValue, position.Y + dimensions.heightValue, position.Z - dimensions.depthValue, position.Z + dimensions.depthValue);
        }
    }
}
