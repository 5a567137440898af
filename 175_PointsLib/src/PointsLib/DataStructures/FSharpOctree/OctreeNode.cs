using PointsLib;

namespace PointsLib.DataStructures.FSharpOctree
{
    internal static class OctreeNode
    {
        /// <summary>
        /// X of 10 with width 4 gives bounds 8 to 12; arguments run min then max for X, Y, Z.
        /// </summary>
        internal static MinMax calculateBounds<TCoordinate>(TCoordinate position, Size dimensions) where TCoordinate : I3DCoordinate
        {
            // The node is centred on position, so each bound lies half a dimension away.
            return new MinMax(position.X - dimensions.widthValue / 2.0, position.X + dimensions.widthValue / 2.0, position.Y - dimensions.heightValue / 2.0, position.Y + dimensions.heightValue / 2.0, position.Z - dimensions.depthValue / 2.0, position.Z + dimensions.depthValue / 2.0);
        }
    }
}
