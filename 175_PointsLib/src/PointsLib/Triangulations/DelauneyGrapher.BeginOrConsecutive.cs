/*
 * Builds the closure objects that signpost-tree code calls, each capturing one reference point,
 * plus a two-case union type. One closure picks a branch by comparing the alb pairs of a
 * signpost's two rectangles. Another accepts a branch while there is no candidate, or while some
 * corner of the chosen rectangle has a downwardness pair strictly above the current candidate's. A
 * third folds leaf points into the candidate with the highest downwardness, breaking ties by
 * squared distance. Downwardness pairs are ordered lexicographically by F# generic comparison, and
 * BeginOrConsecutive supplies structural equality, hashing and an ordering that puts Begin before
 * Consecutive.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using MathsLib.DataStructures.SignPostTrees;
using static PointsLib.Circumcircles;
using static PointsLib.PlanarGeometry;

namespace PointsLib.Triangulations
{
    internal static partial class DelauneyGrapher
    {
        internal sealed partial class FalseSignpostPredicate : OptimizedClosures.FSharpFunc<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, DirectionChoice, Bare2DPoint, bool>
        {
            /// <summary>
            /// Ignores all three arguments, so every signpost, direction and point gets false from
            /// this predicate.
            /// </summary>
            public override bool Invoke(Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle> signpost, DirectionChoice direction, Bare2DPoint point)
            {
                return false;
            }

            /// <summary>
            /// A single shared instance; the class holds no state, so callers can reuse it instead
            /// of allocating.
            /// </summary>
            internal static readonly FalseSignpostPredicate AlwaysFalse = new FalseSignpostPredicate();
        }

        [Serializable]
        internal sealed partial class PointFunction : FSharpFunc<Bare2DPoint, Tuple<double, double>>
        {
            public Bare2DPoint point;

            internal PointFunction(Bare2DPoint point)
            {
                this.point = point;
            }
        }

        /// <summary>
        /// Chooses a branch of a signpost tuple (first rectangle, label, third rectangle) for the
        /// captured point; the label of type b is never inspected.
        /// </summary>
        [Serializable]
        internal sealed class PointDirectionChooser<b> : FSharpFunc<Tuple<RectilinearRectangle, b, RectilinearRectangle>, DirectionChoice>
        {
            public Bare2DPoint point;

            internal PointDirectionChooser(Bare2DPoint point)
            {
                this.point = point;
            }

            public override DirectionChoice Invoke(Tuple<RectilinearRectangle, b, RectilinearRectangle> signpost)
            {
                // Only the two rectangles matter here; the middle item of the tuple is skipped.
                RectilinearRectangle first = signpost.Item1;
                RectilinearRectangle third = signpost.Item3;
                // The pairs compare lexicographically: the first components decide, and the second
                // components only break ties. Only a strictly greater pair for the first rectangle
                // gives Left, so equal pairs fall to Right. For example (2.0, 0.0) against (1.0,
                // 9.0) gives Left, while (1.0, 3.0) against (1.0, 3.0) gives Right.
                if (LanguagePrimitives.HashCompare.GenericGreaterThanIntrinsic<Tuple<double, double>>(alb(point, first), alb(point, third)))
                {
                    return DirectionChoice.Left;
                }
                return DirectionChoice.Right;
            }
        }

        /// <summary>
        /// Fixes the first argument of downwardnessFrom to the captured point, so that
        /// ListModule.Map can turn each point into its downwardness pair.
        /// </summary>
        [Serializable]
        internal sealed class DownwardsnessFromMapper : FSharpFunc<Bare2DPoint, Tuple<double, double>>
        {
            public Bare2DPoint point;

            internal DownwardsnessFromMapper(Bare2DPoint point)
            {
                this.point = point;
            }

            public override Tuple<double, double> Invoke(Bare2DPoint apoint)
            {
                return downwardsnessFrom(point, apoint);
            }
        }

        /// <summary>
        /// Predicate over downwardness pairs that is true only when a value lies strictly above the
        /// captured cutoff, so a value equal to the cutoff fails.
        /// </summary>
        [Serializable]
        internal sealed class AboveCutoffTest : FSharpFunc<Tuple<double, double>, bool>
        {
            public Tuple<double, double> cutoff;

            internal AboveCutoffTest(Tuple<double, double> cutoff)
            {
                this.cutoff = cutoff;
            }

            public override bool Invoke(Tuple<double, double> value)
            {
                // Evaluates cutoff < value in lexicographic tuple order. For example, with cutoff
                // (1.0, 5.0), the pair (1.0, 6.0) passes, while (1.0, 5.0) and (0.5, 9.0) both
                // fail.
                return LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<Tuple<double, double>>(cutoff, value);
            }
        }

        /// <summary>
        /// Decides whether a branch of a signpost should be searched for the captured point, given
        /// the best candidate found so far.
        /// </summary>
        [Serializable]
        internal sealed class PointCandidateFilter<b> : OptimizedClosures.FSharpFunc<Tuple<RectilinearRectangle, b, RectilinearRectangle>, DirectionChoice, FSharpOption<Bare2DPoint>, bool>
        {
            public Bare2DPoint point;

            internal PointCandidateFilter(Bare2DPoint point)
            {
                this.point = point;
            }

            public override bool Invoke(Tuple<RectilinearRectangle, b, RectilinearRectangle> signpost, DirectionChoice direction, FSharpOption<Bare2DPoint> current)
            {
                // F# represents None as null, so while there is no candidate every branch is
                // accepted.
                if (current == null)
                {
                    return true;
                }
                Bare2DPoint currentPoint = current.Value;
                // A DirectionChoice with tag 1 selects the third tuple item; every other tag
                // selects the first.
                RectilinearRectangle rectangle = direction.Tag == 1 ? signpost.Item3 : signpost.Item1;
                // Measures the downwardness, from the captured point, of each point that corners
                // returns for the chosen rectangle.
                FSharpList<Tuple<double, double>> cornerDownwardness = ListModule.Map<Bare2DPoint, Tuple<double, double>>(new DownwardsnessFromMapper(point), corners(rectangle));
                // The current candidate's own downwardness serves as the bar that the corners must
                // beat.
                Tuple<double, double> cutoff = downwardsnessFrom(point, currentPoint);
                // Returns true as soon as one corner's pair is strictly above the cutoff. If every
                // corner is at or below the cutoff, or the list is empty, the branch is rejected.
                return ListModule.Exists<Tuple<double, double>>(new AboveCutoffTest(cutoff), cornerDownwardness);
            }
        }

        /// <summary>
        /// Fold step that keeps the best leaf for the captured point: the highest downwardness pair
        /// wins, and the first leaf seen becomes the best when there is none yet.
        /// </summary>
        [Serializable]
        internal sealed class NearestLeafSelector : OptimizedClosures.FSharpFunc<FSharpOption<Bare2DPoint>, Bare2DPoint, FSharpOption<Bare2DPoint>>
        {
            public Bare2DPoint point;

            internal NearestLeafSelector(Bare2DPoint point)
            {
                this.point = point;
            }

            public override FSharpOption<Bare2DPoint> Invoke(FSharpOption<Bare2DPoint> current, Bare2DPoint leafpoint)
            {
                if (current == null)
                {
                    return FSharpOption<Bare2DPoint>.Some(leafpoint);
                }
                Bare2DPoint bestpoint = current.Value;
                // Both pairs are measured from the same captured point, so they compare on one
                // scale.
                Tuple<double, double> leafDownwardness = downwardsnessFrom(point, leafpoint);
                Tuple<double, double> bestDownwardness = downwardsnessFrom(point, bestpoint);
                // A strictly greater pair replaces the current best; for example (2.0, 0.0) beats
                // (1.0, 7.0) because the first components decide.
                if (LanguagePrimitives.HashCompare.GenericGreaterThanIntrinsic<Tuple<double, double>>(leafDownwardness, bestDownwardness))
                {
                    return FSharpOption<Bare2DPoint>.Some(leafpoint);
                }
                // Hands back the existing option instance unchanged rather than wrapping bestpoint
                // again.
                if (LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<Tuple<double, double>>(leafDownwardness, bestDownwardness))
                {
                    return current;
                }
                // On a tie the candidate nearer to the point wins; the current best is kept when both are equally near.
                FSharpList<Bare2DPoint> candidates = FSharpList<Bare2DPoint>.Cons(bestpoint, FSharpList<Bare2DPoint>.Cons(leafpoint, FSharpList<Bare2DPoint>.Empty));
                // Squared distance avoids a square root and orders candidates the same way true
                // distance would; MinBy keeps the first of equal minima, and bestpoint is listed
                // first.
                Bare2DPoint nearest = ListModule.MinBy<Bare2DPoint, double>(FSharpFunc<Bare2DPoint, double>.FromConverter(candidate => sqDist<Bare2DPoint, Bare2DPoint>(point, candidate)), candidates);
                return FSharpOption<Bare2DPoint>.Some(nearest);
            }
        }

        [Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal abstract partial class BeginOrConsecutive<a> : IEquatable<BeginOrConsecutive<a>>, IStructuralEquatable, IComparable<BeginOrConsecutive<a>>, System.IComparable, IStructuralComparable
        {
            /// <summary>
            /// Factory for the Begin case (tag 0), which holds a single item.
            /// </summary>
            internal static BeginOrConsecutive<a> NewBegin(a item)
            {
                return new BeginOrConsecutive<a>.Begin(item);
            }

            /// <summary>
            /// Case test by runtime type; each value is either Begin or Consecutive.
            /// </summary>
            internal bool IsBegin => this is BeginOrConsecutive<a>.Begin;

            /// <summary>
            /// Factory for the Consecutive case (tag 1), which holds an ordered pair; (x, y) and
            /// (y, x) are distinct under both Equals and CompareTo.
            /// </summary>
            internal static BeginOrConsecutive<a> NewConsecutive(a item1, a item2)
            {
                return new BeginOrConsecutive<a>.Consecutive(item1, item2);
            }

            internal bool IsConsecutive => this is BeginOrConsecutive<a>.Consecutive;

            /// <summary>
            /// Returns 0 for Begin and 1 for Consecutive, the same numbering the comparison methods
            /// use to order the cases.
            /// </summary>
            internal int Tag => this is BeginOrConsecutive<a>.Consecutive ? 1 : 0;

            /// <summary>
            /// Target of the DebuggerDisplay attribute; it formats the value with F#'s structured
            /// %A printer, and the nq specifier stops the debugger from quoting the text.
            /// </summary>
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BeginOrConsecutive<a>, string>>(new PrintfFormat<FSharpFunc<BeginOrConsecutive<a>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                // Uses the same structured printer as __DebugDisplay, with the plain %+A format.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BeginOrConsecutive<a>, string>>(new PrintfFormat<FSharpFunc<BeginOrConsecutive<a>, string>, Unit, string, string, BeginOrConsecutive<a>>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders values by case first and then by their contents, using F# generic comparison.
            /// A null argument sorts below any value.
            /// </summary>
            public int CompareTo(BeginOrConsecutive<a> obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int thisTag = this is BeginOrConsecutive<a>.Consecutive ? 1 : 0;
                        int objTag = obj is BeginOrConsecutive<a>.Consecutive ? 1 : 0;
                        if (thisTag == objTag)
                        {
                            if (this is BeginOrConsecutive<a>.Begin)
                            {
                                BeginOrConsecutive<a>.Begin thisBegin = (BeginOrConsecutive<a>.Begin)this;
                                BeginOrConsecutive<a>.Begin objBegin = (BeginOrConsecutive<a>.Begin)obj;
                                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(LanguagePrimitives.GenericComparer, thisBegin.item, objBegin.item);
                            }
                            BeginOrConsecutive<a>.Consecutive thisConsecutive = (BeginOrConsecutive<a>.Consecutive)this;
                            BeginOrConsecutive<a>.Consecutive objConsecutive = (BeginOrConsecutive<a>.Consecutive)obj;
                            IComparer genericComparer = LanguagePrimitives.GenericComparer;
                            // Pairs compare lexicographically, and item2 is consulted only when
                            // item1 compares equal; for example (1, 9) < (2, 0) and (1, 3) < (1,
                            // 4).
                            int firstResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(genericComparer, thisConsecutive.item1, objConsecutive.item1);
                            if (firstResult < 0)
                            {
                                return firstResult;
                            }
                            if (firstResult > 0)
                            {
                                return firstResult;
                            }
                            genericComparer = LanguagePrimitives.GenericComparer;
                            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(genericComparer, thisConsecutive.item2, objConsecutive.item2);
                        }
                        // When the cases differ, Begin minus Consecutive is 0 - 1 = -1, so every
                        // Begin sorts before every Consecutive.
                        return thisTag - objTag;
                    }
                    return 1;
                }
                else
                {
                    if (obj != null)
                    {
                        return -1;
                    }
                    return 0;
                }
            }

            public int CompareTo(object obj)
            {
                // Casts the argument, so a non-null object of another type throws
                // InvalidCastException, while null converts to null and sorts below this value.
                return this.CompareTo((BeginOrConsecutive<a>)obj);
            }

            /// <summary>
            /// Gives the same ordering as the typed CompareTo, but routes item comparisons through
            /// the supplied comparer, so an outer structural comparison can pass its comparer down.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                // The cast runs before any null check, so an argument of the wrong type throws
                // InvalidCastException here too.
                BeginOrConsecutive<a> beginOrConsecutive = (BeginOrConsecutive<a>)obj;
                if (this != null)
                {
                    if (obj != null)
                    {
                        int thisTag = this is BeginOrConsecutive<a>.Consecutive ? 1 : 0;
                        int objTag = beginOrConsecutive is BeginOrConsecutive<a>.Consecutive ? 1 : 0;
                        if (thisTag == objTag)
                        {
                            if (this is BeginOrConsecutive<a>.Begin)
                            {
                                BeginOrConsecutive<a>.Begin thisBegin = (BeginOrConsecutive<a>.Begin)this;
                                BeginOrConsecutive<a>.Begin objBegin = (BeginOrConsecutive<a>.Begin)beginOrConsecutive;
                                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comp, thisBegin.item, objBegin.item);
                            }
                            BeginOrConsecutive<a>.Consecutive thisConsecutive = (BeginOrConsecutive<a>.Consecutive)this;
                            BeginOrConsecutive<a>.Consecutive objConsecutive = (BeginOrConsecutive<a>.Consecutive)beginOrConsecutive;
                            int firstResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comp, thisConsecutive.item1, objConsecutive.item1);
                            if (firstResult < 0)
                            {
                                return firstResult;
                            }
                            if (firstResult > 0)
                            {
                                return firstResult;
                            }
                            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comp, thisConsecutive.item2, objConsecutive.item2);
                        }
                        return thisTag - objTag;
                    }
                    return 1;
                }
                else
                {
                    if (obj != null)
                    {
                        return -1;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// Mixes the case and the item hashes, using the supplied comparer. Values that are
            /// equal under Equals(object, comp) with the same comparer share case and items, and so
            /// share hashes.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int hash = 0;
                    BeginOrConsecutive<a>.Begin begin;
                    if (this is BeginOrConsecutive<a>.Begin)
                    {
                        begin = (BeginOrConsecutive<a>.Begin)this;
                        hash = 0;
                        // With hash 0 both shift terms vanish, so a Begin hashes to the fixed
                        // constant plus its item's hash, and overflow wraps in an unchecked
                        // context.
                        return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, begin.item) + ((hash << 6) + (hash >> 2)));
                    }
                    BeginOrConsecutive<a>.Consecutive consecutive = (BeginOrConsecutive<a>.Consecutive)this;
                    hash = 1;
                    // The first mix adds (1 << 6) + (1 >> 2) = 64 + 0 = 64 to the constant and
                    // item2's hash; that sum becomes the running hash for the round with item1.
                    a pairItem = consecutive.item2;
                    // Starting from hash = 1 keeps a pair apart from Begin, whose mixing starts
                    // from 0.
                    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, pairItem) + ((hash << 6) + (hash >> 2)));
                    // item1 is mixed last, so item2's contribution gets shifted again while
                    // item1's enters unshifted; swapping the two items generally changes the hash.
                    pairItem = consecutive.item1;
                    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, pairItem) + ((hash << 6) + (hash >> 2)));
                    return hash;
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                // Hashes with F#'s generic equality comparer, the same entry point that structural
                // equality uses.
                return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality: values are equal only when the cases match and each item is
            /// equal under comp, with item1 checked first. A null argument or a
            /// non-BeginOrConsecutive gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    BeginOrConsecutive<a> beginOrConsecutive = obj as BeginOrConsecutive<a>;
                    if (beginOrConsecutive != null)
                    {
                        int thisTag = this is BeginOrConsecutive<a>.Consecutive ? 1 : 0;
                        int objTag = beginOrConsecutive is BeginOrConsecutive<a>.Consecutive ? 1 : 0;
                        if (thisTag == objTag)
                        {
                            if (this is BeginOrConsecutive<a>.Begin)
                            {
                                BeginOrConsecutive<a>.Begin thisBegin = (BeginOrConsecutive<a>.Begin)this;
                                BeginOrConsecutive<a>.Begin objBegin = (BeginOrConsecutive<a>.Begin)beginOrConsecutive;
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, thisBegin.item, objBegin.item);
                            }
                            BeginOrConsecutive<a>.Consecutive thisConsecutive = (BeginOrConsecutive<a>.Consecutive)this;
                            BeginOrConsecutive<a>.Consecutive objConsecutive = (BeginOrConsecutive<a>.Consecutive)beginOrConsecutive;
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, thisConsecutive.item1, objConsecutive.item1))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, thisConsecutive.item2, objConsecutive.item2);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                else
                {
                    return !(obj != null);
                }
            }

            /// <summary>
            /// Typed equality using F#'s equivalence-relation item equality (ER mode), under which
            /// a NaN float item counts as equal to itself, unlike IEEE comparison.
            /// </summary>
            public bool Equals(BeginOrConsecutive<a> obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int thisTag = this is BeginOrConsecutive<a>.Consecutive ? 1 : 0;
                        int objTag = obj is BeginOrConsecutive<a>.Consecutive ? 1 : 0;
                        if (thisTag == objTag)
                        {
                            if (this is BeginOrConsecutive<a>.Begin)
                            {
                                BeginOrConsecutive<a>.Begin thisBegin = (BeginOrConsecutive<a>.Begin)this;
                                BeginOrConsecutive<a>.Begin objBegin = (BeginOrConsecutive<a>.Begin)obj;
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<a>(thisBegin.item, objBegin.item);
                            }
                            BeginOrConsecutive<a>.Consecutive thisConsecutive = (BeginOrConsecutive<a>.Consecutive)this;
                            BeginOrConsecutive<a>.Consecutive objConsecutive = (BeginOrConsecutive<a>.Consecutive)obj;
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<a>(thisConsecutive.item1, objConsecutive.item1))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<a>(thisConsecutive.item2, objConsecutive.item2);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                else
                {
                    return !(obj != null);
                }
            }

            /// <summary>
            /// A null or non-BeginOrConsecutive argument gives false; otherwise the call delegates
            /// to the typed Equals, so object equality and IEquatable agree.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                BeginOrConsecutive<a> beginOrConsecutive = obj as BeginOrConsecutive<a>;
                if (beginOrConsecutive != null)
                {
                    return ((IEquatable<BeginOrConsecutive<a>>)this).Equals(beginOrConsecutive);
                }
                return false;
            }

            /// <summary>
            /// The Begin case, which wraps one item exposed read-only through Item.
            /// </summary>
            [Serializable]
            internal class Begin : BeginOrConsecutive<a>
            {
                internal readonly a item;

                internal Begin(a item)
                {
                    this.item = item;
                }

                internal a Item => item;
            }

            [Serializable]
            internal partial class Consecutive : BeginOrConsecutive<a>
            {
                /// <summary>
                /// First element of the pair, compared and checked for equality before item2.
                /// </summary>
                internal readonly a item1;

                /// <summary>
                /// Second element of the pair; it decides order only when item1 ties, and it is
                /// mixed into the hash before item1.
                /// </summary>
                internal readonly a item2;
            }
        }
    }
}
