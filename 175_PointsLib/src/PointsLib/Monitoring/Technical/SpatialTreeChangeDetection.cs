/*
 * Detects change between a reference and a subsequent point set. An octree is built over the
 * subsequent points, a normal is estimated for each of those points, and a displaced point is then
 * found for each reference point using the tree and those normals. The closure factories receive
 * this instance, so the radius functions, the point creator and the maybe builder held in the
 * fields feed those steps.
 */
using Builders;
using MathsLib;
using Microsoft.FSharp.Core;
using PointsLib.DataStructures;
using PointsLib.DataStructures.FSharpOctree;
using PointsLib.Expressions;
using System;
using System.Collections.Generic;
using static FSharp.Collections.ParallelSeq.PSeqModule;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace PointsLib.Monitoring.Technical
{
    [Serializable]
    public partial class SpatialTreeChangeDetection
    {
        internal FSharpFunc<double, double> normalSearchRadius;
        internal FSharpFunc<double, double> neighbourSearchRadius;
        internal FSharpFunc<Tuple<IMonitorable, Vector3d>, IDisplacedPoint> displacedPointCreator;
        internal MaybeBuilder maybe;

        public IDictionary<IMonitorable,IDisplacedPoint> FindChangeInSlope(I3DPointSet<IMonitorable> refSet, I3DPointSet<IMonitorable> subsqSet)
        {
            // Only the subsequent set is indexed; reference points are searched against this tree.
            ISpatialTree<IMonitorable> spatialIndex = Octree<IMonitorable>.BuildOctree<object>(15, subsqSet);

            var neighbourhoodInvoker = new ClosureFactories.NeighbourhoodInvokerFactory(this);
            var nearestNeighbourInvoker = new ClosureFactories.NearestNeighbourInvokerFactory(this);
            FSharpTypeFunc typeFunc = ClosureFactories.TypeFuncInstance.Instance;
            var normalEstimator = new ClosureFactories.NormalEstimatorFactory(neighbourhoodInvoker);
            var changeDetector = new ClosureFactories.ChangeDetectionClosureFactory(this, nearestNeighbourInvoker, typeFunc);

            // Normals are keyed by subsequent points; choose drops each point for which the
            // estimator gives no result.
            IDictionary<IMonitorable, Vector3d> normals = CreateDictionary(
                choose(normalEstimator.DirectInvoke<IMonitorable, IMonitorable>().Invoke(spatialIndex), (IEnumerable<IMonitorable>) subsqSet));
            // Results are keyed by reference points, and points without a detected change are left
            // out by choose.
            return CreateDictionary(
                choose(FSharpFunc<ISpatialTree<IMonitorable>, IDictionary<IMonitorable, Vector3d>>.InvokeFast(
                        changeDetector.DirectInvoke<IMonitorable, IMonitorable>(), spatialIndex, normals),
                    (IEnumerable<IMonitorable>) refSet));
        }
    }
}
