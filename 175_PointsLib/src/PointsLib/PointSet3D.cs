/*
 * Dispatches point-set operations on how a set stores its points: transformPointSetType inspects a
 * container-backed set and hands its raw array, hash set or dictionary to one of the supplied
 * functions, falling back to a generic function for any other set. filter, fold, map and choose
 * each pass four lambdas that run the same F# operation on that storage, rebuilding array results
 * as new array containers and other results through ofSeq. append concatenates arrays only when
 * both inputs are array-backed. The nested Parallel class repeats map and choose with F# parallel
 * array functions or PLINQ.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PointsLib.Monitoring;

namespace PointsLib {
    /// Operations over point sets that choose the route best suited to how
    /// the points of the set are stored
    public static partial class PointSet3D {
        /// <summary>
        /// Exactly one of the four functions runs per call, chosen from pSet's runtime type and its
        /// container case.
        /// </summary>
        internal static T1 transformPointSetType<a, T1>(
                FSharpFunc<a[], T1> impOp,
                FSharpFunc<HashSet<a>, T1> mphsOp,
                FSharpFunc<IDictionary<IMonitorable, a>, T1> dpdOp,
                FSharpFunc<I3DPointSet<a>, T1> genericOp,
                I3DPointSet<a> pSet) where a : I3DCoordinate {
            // Sets that are not ContainerPointSet3D skip the switch and go straight to genericOp.
            if (pSet is ContainerPointSet3D<a> container) {
                switch (container.pointContainer) {
                    case PointContainerType<a>.PointHashSet hashSet:
                        return mphsOp.Invoke(hashSet.item);
                    case PointContainerType<a>.DisplacedPointDictionary dictionary:
                        // Only the dictionary is passed; the operations below read its Values and
                        // ignore the IMonitorable keys.
                        return dpdOp.Invoke(dictionary.item);
                    default:
                        // Any container case other than the two matched above is cast to
                        // PointArray here.
                        return impOp.Invoke(((PointContainerType<a>.PointArray)container.pointContainer).item);
                }
            }
            return genericOp.Invoke(pSet);
        }

        public static I3DPointSet<a> filter<a>(FSharpFunc<a, bool> expr, I3DPointSet<a> pSet) where a : I3DCoordinate {
            // For an array of five points where two satisfy expr, the result is a new array
            // container holding those two in their original order; the other routes collect the
            // matches through ofSeq.
            return transformPointSetType(
                FuncConvert.FromFunc<a[], I3DPointSet<a>>(ipa =>
                    new ContainerPointSet3D<a>(PointContainerType<a>.NewPointArray(ArrayModule.Filter(expr, ipa)))),
                FuncConvert.FromFunc<HashSet<a>, I3DPointSet<a>>(x => ofSeq(SeqModule.Filter(expr, x))),
                FuncConvert.FromFunc<IDictionary<IMonitorable, a>, I3DPointSet<a>>(dpd => ofSeq(SeqModule.Filter(expr, dpd.Values))),
                FuncConvert.FromFunc<I3DPointSet<a>, I3DPointSet<a>>(x => ofSeq(SeqModule.Filter(expr, x))),
                pSet);
        }

        public static a fold<a, T1>(FSharpFunc<a, FSharpFunc<T1, a>> expr, a acc, I3DPointSet<T1> pSet) where T1 : I3DCoordinate {
            // Every route starts from the same acc and applies expr as accumulator then point; a
            // hash set or dictionary is visited in its own enumeration order, so an
            // order-dependent expr can give different results across storage kinds.
            return transformPointSetType(
                FuncConvert.FromFunc<T1[], a>(ipa => ArrayModule.Fold(expr, acc, ipa)),
                FuncConvert.FromFunc<HashSet<T1>, a>(mphs => SeqModule.Fold(expr, acc, mphs)),
                FuncConvert.FromFunc<IDictionary<IMonitorable, T1>, a>(dpd => SeqModule.Fold(expr, acc, dpd.Values)),
                FuncConvert.FromFunc<I3DPointSet<T1>, a>(gps => SeqModule.Fold(expr, acc, gps)),
                pSet);
        }

        public static I3DPointSet<T1> map<a, T1>(FSharpFunc<a, T1> expr, I3DPointSet<a> pSet) where a : I3DCoordinate where T1 : I3DCoordinate {
            // Only the array route keeps an array container; the mapped array has one output per
            // input, in the same positions.
            return transformPointSetType(
                FuncConvert.FromFunc<a[], I3DPointSet<T1>>(ipa =>
                    new ContainerPointSet3D<T1>(PointContainerType<T1>.NewPointArray(ArrayModule.Map(expr, ipa)))),
                FuncConvert.FromFunc<HashSet<a>, I3DPointSet<T1>>(x => ofSeq(SeqModule.Map(expr, x))),
                FuncConvert.FromFunc<IDictionary<IMonitorable, a>, I3DPointSet<T1>>(dpd => ofSeq(SeqModule.Map(expr, dpd.Values))),
                FuncConvert.FromFunc<I3DPointSet<a>, I3DPointSet<T1>>(x => ofSeq(SeqModule.Map(expr, x))),
                pSet);
        }

        public static I3DPointSet<T1> choose<a, T1>(FSharpFunc<a, FSharpOption<T1>> expr, I3DPointSet<a> pSet) where a : I3DCoordinate where T1 : I3DCoordinate {
            // expr returns Some to keep a converted point and None to drop it, so the result can
            // be shorter than the input.
            return transformPointSetType(
                FuncConvert.FromFunc<a[], I3DPointSet<T1>>(ipa =>
                    new ContainerPointSet3D<T1>(PointContainerType<T1>.NewPointArray(ArrayModule.Choose(expr, ipa)))),
                FuncConvert.FromFunc<HashSet<a>, I3DPointSet<T1>>(x => ofSeq(SeqModule.Choose(expr, x))),
                FuncConvert.FromFunc<IDictionary<IMonitorable, a>, I3DPointSet<T1>>(dpd => ofSeq(SeqModule.Choose(expr, dpd.Values))),
                FuncConvert.FromFunc<I3DPointSet<a>, I3DPointSet<T1>>(x => ofSeq(SeqModule.Choose(expr, x))),
                pSet);
        }

        public static I3DPointSet<a> append<a>(I3DPointSet<a> pSet1, I3DPointSet<a> pSet2) where a : I3DCoordinate {
            // All four type tests must pass; a single array-backed input still takes the sequence
            // route.
            if (pSet1 is ContainerPointSet3D<a> first
                && pSet2 is ContainerPointSet3D<a> second
                && first.pointContainer is PointContainerType<a>.PointArray firstArray
                && second.pointContainer is PointContainerType<a>.PointArray secondArray) {
                // Points of pSet1 come first, followed by those of pSet2.
                return new ContainerPointSet3D<a>(PointContainerType<a>.NewPointArray(ArrayModule.Append(firstArray.item, secondArray.item)));
            }
            return ofSeq(SeqModule.Append<a>(pSet1, pSet2));
        }

        /// Parallel variants of map and choose
        public static class Parallel {
            public static I3DPointSet<T1> map<a, T1>(FSharpFunc<a, T1> expr, I3DPointSet<a> pSet) where a : I3DCoordinate where T1 : I3DCoordinate {
                // The array route uses F#'s parallel map, which keeps positions; the PLINQ routes
                // call expr.Invoke on worker threads without AsOrdered, so their output order is
                // not guaranteed and expr runs concurrently.
                return transformPointSetType(
                    FuncConvert.FromFunc<a[], I3DPointSet<T1>>(ipa =>
                        new ContainerPointSet3D<T1>(PointContainerType<T1>.NewPointArray(ArrayModule.Parallel.Map(expr, ipa)))),
                    FuncConvert.FromFunc<HashSet<a>, I3DPointSet<T1>>(x => ofSeq(x.AsParallel().Select(expr.Invoke))),
                    FuncConvert.FromFunc<IDictionary<IMonitorable, a>, I3DPointSet<T1>>(dpd => ofSeq(dpd.Values.AsParallel().Select(expr.Invoke))),
                    FuncConvert.FromFunc<I3DPointSet<a>, I3DPointSet<T1>>(x => ofSeq(x.AsParallel().Select(expr.Invoke))),
                    pSet);
            }

            public static I3DPointSet<T1> choose<a, T1>(FSharpFunc<a, FSharpOption<T1>> expr, I3DPointSet<a> pSet) where a : I3DCoordinate where T1 : I3DCoordinate {
                // F# represents None as null, so the null filter in the PLINQ routes drops None
                // results before Value is read; as in map, those routes do not preserve order.
                return transformPointSetType(
                    FuncConvert.FromFunc<a[], I3DPointSet<T1>>(ipa =>
                        new ContainerPointSet3D<T1>(PointContainerType<T1>.NewPointArray(ArrayModule.Parallel.Choose(expr, ipa)))),
                    FuncConvert.FromFunc<HashSet<a>, I3DPointSet<T1>>(x => ofSeq(x.AsParallel().Select(expr.Invoke).Where(option => option != null).Select(option => option.Value))),
                    FuncConvert.FromFunc<IDictionary<IMonitorable, a>, I3DPointSet<T1>>(dpd => ofSeq(dpd.Values.AsParallel().Select(expr.Invoke).Where(option => option != null).Select(option => option.Value))),
                    FuncConvert.FromFunc<I3DPointSet<a>, I3DPointSet<T1>>(x => ofSeq(x.AsParallel().Select(expr.Invoke).Where(option => option != null).Select(option => option.Value))),
                    pSet);
            }
        }
    }
}
