/*
 * Triangle that also exposes three integer indices.
 */
namespace PointsLib.Triangulations
{
    public interface IIndexTriangle : ITriangle
    {
        int FirstIndex { get; }
        int SecondIndex { get; }
        int ThirdIndex { get; }
    }
}
