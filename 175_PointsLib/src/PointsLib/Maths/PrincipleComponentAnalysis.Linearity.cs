using System.Linq;

namespace PointsLib.Maths
{
    // The linearity measure of PrincipleComponentAnalysis (PrincipleComponentAnalysis.cs).
    public static partial class PrincipleComponentAnalysis
    {
        /// <summary>
        /// How line-like the points are: (σ1 - σ2) / σ1 of the principal singular values σ1 ≥ σ2,
        /// from 0 (no main direction) to 1 (all points on a line). Coincident points give 0.
        /// </summary>
        public static double GetLinearity<a>(I3DPointSet<a> pointset) where a : I3DCoordinate
        {
            var values = CalculatePCASVD(pointset).SingularValues.DiagonalElements.OrderByDescending(value => value).ToArray();
            if (values.Length < 2 || values[0] == 0.0)
                return 0.0;
            return (values[0] - values[1]) / values[0];
        }
    }
}
