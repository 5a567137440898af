/*
 * Projects each point of a 3-D set into 2-D once, at construction, and keeps two dictionaries: 3-D
 * to 2-D and the reverse. The 2-D extents are computed from the projected values on first read and
 * then cached. The public constructor passes no combined matrix. The static Projection2D class
 * builds the perspective variant and passes the product of its two matrices.
 */
using System.Collections.Generic;
using System.Linq;
using MathsLib;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace PointsLib
{
    // The construction and the 2-D extents of Projection2D (its projection rules are in Projection2D.cs).
    public partial class Projection2D<TTwoD, TThreeD>
    {
        public Projection2D(I3DPointSet<TThreeD> dataSet, ProjectionType<TTwoD> projectionType)
            : this(dataSet, projectionType, null)
        {
        }

        /// <summary>
        /// Projects every point of dataSet once, keeping both directions of the correspondence.
        /// </summary>
        internal Projection2D(I3DPointSet<TThreeD> dataSet, ProjectionType<TTwoD> projectionType, FSharpOption<RealMatrix> perspectiveCombinedMatrix)
        {
            this.dataSet = dataSet;
            this.projectionType = projectionType;
            this.perspectiveCombinedMatrix = perspectiveCombinedMatrix;
            var into2D = new Dictionary<TThreeD, TTwoD>();
            // Each point of dataSet goes through the AddProjection closure, which is handed this
            // instance and into2D; the three fields above are already set when it runs.
            SeqModule.Iterate(new Builders.PointClosures.AddProjection<TTwoD, TThreeD> { projection = this, projDict = into2D }, dataSet);
            var from2D = new Dictionary<TTwoD, TThreeD>();
            // The reverse map is built only after into2D is complete, from its entries with key
            // and value swapped.
            SeqModule.Iterate(new Builders.PointClosures.AddSafeTuple<TTwoD, TThreeD>(from2D), SeqModule.Map(Builders.PointClosures.SwapKeyValue<TTwoD, TThreeD>.Instance, into2D));
            projectionInto2D = into2D;
            projectionFrom2D = from2D;
        }

        /// <summary>
        /// Every extent below reads only the 2-D side of the correspondence.
        /// </summary>
        private IEnumerable<TTwoD> ProjectedPoints => projectionInto2D.Values;

        /// <summary>
        /// A null option means the value is not computed yet: compute runs once, its result is
        /// stored as Some, and later reads return it. If compute throws, nothing is stored and the
        /// next read tries again.
        /// </summary>
        private static T Cached<T>(ref FSharpOption<T> field, System.Func<T> compute)
        {
            if (field == null)
                field = FSharpOption<T>.Some(compute());
            return field.Value;
        }

        /// <summary>
        /// With projected X values 1, 4 and -2, the first read stores 4 and later reads return it
        /// without scanning. An empty data set makes Max throw on every read of the X and Y
        /// extents.
        /// </summary>
        public double MaxX => Cached(ref maxX, () => ProjectedPoints.Max(p => p.X));
        public double MinX => Cached(ref minX, () => ProjectedPoints.Min(p => p.X));
        public double MaxY => Cached(ref maxY, () => ProjectedPoints.Max(p => p.Y));
        public double MinY => Cached(ref minY, () => ProjectedPoints.Min(p => p.Y));
        public double MeanX => Cached(ref meanX, () => ProjectedPoints.Average(p => p.X));
        public double MeanY => Cached(ref meanY, () => ProjectedPoints.Average(p => p.Y));
        /// <summary>
        /// The angle extents use Angle's own ordering through Select and Max or Min.
        /// </summary>
        public Angle MaxPhi => Cached(ref maxPhi, () => ProjectedPoints.Select(p => p.Phi).Max());
        public Angle MinPhi => Cached(ref minPhi, () => ProjectedPoints.Select(p => p.Phi).Min());
    }

    /// <summary>
    /// Builds the projections that need more than the projection type.
    /// </summary>
    public static class Projection2D
    {
        /// <summary>
        /// A perspective projection: points go through the transformation matrix, then the
        /// perspective matrix (combined once as perspective × transformation).
        /// </summary>
        public static IProjection<TTwoD, TThreeD> createPerspectiveProjection<TThreeD, TTwoD>(I3DPointSet<TThreeD> dataSet, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, TTwoD>>> pointCreator, RealMatrix transformationMatrix, RealMatrix perspectiveMatrix)
            where TTwoD : I2DCoordinate where TThreeD : I3DCoordinate
        {
            // The two matrices are multiplied once here rather than per point; the projection type
            // still carries both.
            return new Projection2D<TTwoD, TThreeD>(dataSet, ProjectionType<TTwoD>.NewPerspectiveCustom(pointCreator, transformationMatrix, perspectiveMatrix),
                FSharpOption<RealMatrix>.Some(perspectiveMatrix * transformationMatrix));
        }
    }
}
