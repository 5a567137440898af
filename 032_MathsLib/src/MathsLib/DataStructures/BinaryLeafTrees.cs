/*
 * Builds, transforms and reduces binary trees whose values sit only at leaves, with optional
 * parallel work near the root. A tree is either the shared Empty value or NonEmpty wrapping a
 * NonEmptyBinaryLeafTree, which is an NELeaf holding a value or an NENode holding two non-empty
 * subtrees, so a node can never have an empty child. unfold grows a tree from a seed by asking a
 * caller-supplied function for SerialSplit, ParallelSplit or LeafValue at each step. MapTree and
 * FoldTree walk an existing tree through DecomposeNonEmpty and rebuild or reduce it, switching
 * from Array.Parallel.map to plain recursion once depth passes parallelToDepth. MapTree and unfold
 * join subtrees through makenode, which rejects empty children, and the closure classes carry
 * fixed arguments so each parallel branch can re-enter its recursive function. The three union
 * types also supply structural ordering, equality and hashing based on case number and then
 * fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace MathsLib.DataStructures
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class BinaryLeafTrees
    {
        /// <summary>
        /// Orders two SplitOrLeafValue instances that are already known to be the same case, using
        /// F#'s generic comparer on the fields in declaration order. The caller must have checked
        /// the tags first: obj is cast to this instance's case without a test, so a mismatched pair
        /// throws InvalidCastException. unitVar carries no data, and the CompareTo caller passes
        /// null.
        /// </summary>
        internal static int CompareSplitOrLeaf<a, b>(BinaryLeafTrees.SplitOrLeafValue<a, b> @this, BinaryLeafTrees.SplitOrLeafValue<a, b> obj, Unit unitVar)
        {
            var match = @this;
            // ParallelSplit pairs compare lexicographically: the first seeds decide unless they
            // are equal, then the second seeds do. For example, with int seeds, (1, 9) against (2,
            // 0) is settled by 1 versus 2 alone, while (3, 1) against (3, 5) falls through to 1
            // versus 5.
            if (match is BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)
            {
                var thisParallel = (BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)@this;
                var objParallel = (BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)obj;
                int firstResult;
                var comparer = LanguagePrimitives.GenericComparer;
                var thisSeed = thisParallel.item1;
                var objSeed = objParallel.item1;
                firstResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comparer, thisSeed, objSeed);
                // Any non-zero first result is final; only an exact tie on item1 reaches the item2
                // comparison.
                if (firstResult < 0)
                    return firstResult;
                if (firstResult > 0)
                    return firstResult;
                // The same generic comparer is used for the second field, which decides the order
                // only on a tie.
                comparer = LanguagePrimitives.GenericComparer;
                thisSeed = thisParallel.item2;
                objSeed = objParallel.item2;
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comparer, thisSeed, objSeed);
            }
            else if (match is BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)
            {
                // A LeafValue carries a value of type b, so its field is compared with the b
                // instantiation rather than a.
                var thisLeaf = (BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)@this;
                var objLeaf = (BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)obj;
                var comparer = LanguagePrimitives.GenericComparer;
                var thisValue = thisLeaf.item;
                var objValue = objLeaf.item;
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<b>(comparer, thisValue, objValue);
            }
            else
            {
                // Any value that is neither ParallelSplit nor LeafValue is treated as SerialSplit;
                // its comparison follows the same item1-then-item2 order as the ParallelSplit
                // branch.
                var thisSerial = (BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit)@this;
                var objSerial = (BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit)obj;
                int firstResult;
                var comparer = LanguagePrimitives.GenericComparer;
                var thisSeed = thisSerial.item1;
                var objSeed = objSerial.item1;
                firstResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comparer, thisSeed, objSeed);
                if (firstResult < 0)
                    return firstResult;
                if (firstResult > 0)
                    return firstResult;
                comparer = LanguagePrimitives.GenericComparer;
                thisSeed = thisSerial.item2;
                objSeed = objSerial.item2;
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comparer, thisSeed, objSeed);
            }
        }

        /// <summary>
        /// Comparison that takes the comparer from the caller, used by CompareTo(object,
        /// IComparer). Unlike CompareSplitOrLeaf it checks the cases itself, so it accepts a pair
        /// of different cases and orders them by case number.
        /// </summary>
        internal static int CompareSplitOrLeafWith<a, b>(IComparer comp, BinaryLeafTrees.SplitOrLeafValue<a, b> @this, BinaryLeafTrees.SplitOrLeafValue<a, b> obj, Unit unitVar)
        {
            // Case numbers follow the Tag property: SerialSplit 0, ParallelSplit 1, LeafValue 2. A
            // null argument matches neither type test and so maps to 0; CompareTo(object,
            // IComparer) screens out nulls before calling here.
            int thisTag = (@this is BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue) ? 2 : ((@this is BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit) ? 1 : 0);
            int objTag = (obj is BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue) ? 2 : ((obj is BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit) ? 1 : 0);
            // Only same-case pairs reach field comparison, and every branch below uses comp in
            // place of the generic comparer.
            if (thisTag == objTag)
            {
                var match = @this;
                if (match is BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)
                {
                    var thisParallel = (BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)@this;
                    var objParallel = (BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)obj;
                    int firstResult;
                    var thisSeed = thisParallel.item1;
                    var objSeed = objParallel.item1;
                    firstResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comp, thisSeed, objSeed);
                    if (firstResult < 0)
                        return firstResult;
                    if (firstResult > 0)
                        return firstResult;
                    thisSeed = thisParallel.item2;
                    objSeed = objParallel.item2;
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comp, thisSeed, objSeed);
                }
                else if (match is BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)
                {
                    var thisLeaf = (BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)@this;
                    var objLeaf = (BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)obj;
                    var thisValue = thisLeaf.item;
                    var objValue = objLeaf.item;
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<b>(comp, thisValue, objValue);
                }
                else
                {
                    var thisSerial = (BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit)@this;
                    var objSerial = (BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit)obj;
                    int firstResult;
                    var thisSeed = thisSerial.item1;
                    var objSeed = objSerial.item1;
                    firstResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comp, thisSeed, objSeed);
                    if (firstResult < 0)
                        return firstResult;
                    if (firstResult > 0)
                        return firstResult;
                    thisSeed = thisSerial.item2;
                    objSeed = objSerial.item2;
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comp, thisSeed, objSeed);
                }
            }
            // Different cases are ordered by case number alone, without looking at fields: a
            // LeafValue against a SerialSplit gives 2 - 0 = 2, and a ParallelSplit against a
            // LeafValue gives 1 - 2 = -1.
            return thisTag - objTag;
        }

        /// <summary>
        /// Splits a BinaryLeafTree into one of three outcomes so callers can branch once:
        /// Choice1Of3 with the two children of a node, Choice2Of3 with the value of a leaf,
        /// Choice3Of3 for Empty. MapTree and FoldTree both walk trees through this method.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit> DecomposeNonEmpty<a>(BinaryLeafTrees.BinaryLeafTree<a> tree)
        {
            // Anything other than NonEmpty, including the Empty singleton, drops to the final
            // return.
            if (tree is BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)
            {
                var nonEmpty = (BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)tree;
                BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NENode node;
                BinaryLeafTrees.NonEmptyBinaryLeafTree<a> right;
                BinaryLeafTrees.NonEmptyBinaryLeafTree<a> left;
                // The wrapped non-empty tree is either a node or a leaf; the leaf case returns
                // early, so left and right are set only on the node path.
                if (nonEmpty.item is BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NENode)
                {
                    node = (BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NENode)nonEmpty.item;
                    right = node.item2;
                    left = node.item1;
                }
                else
                {
                    var leafValue = ((BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NELeaf)nonEmpty.item).item;
                    return FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.NewChoice2Of3(leafValue);
                }
                // The children are NonEmptyBinaryLeafTree values; wrapping each in a new NonEmpty
                // lets callers recurse with the same BinaryLeafTree type. Because the children are
                // non-empty by their type, neither half of this tuple is ever Empty.
                return FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.NewChoice1Of3(new Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>(BinaryLeafTrees.BinaryLeafTree<a>.NewNonEmpty(left), BinaryLeafTrees.BinaryLeafTree<a>.NewNonEmpty(right)));
            }
            // Empty carries no data, so the third case holds null as its Unit payload.
            return FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.NewChoice3Of3(null);
        }

        /// <summary>
        /// Joins two trees under a new node. Both arguments must be NonEmpty: their inner trees
        /// become the node's left and right children, in that order. Any other input, including an
        /// Empty on either side, falls through to the exception, so Empty can never end up inside a
        /// node.
        /// </summary>
        public static BinaryLeafTrees.BinaryLeafTree<a> makenode<a>(BinaryLeafTrees.BinaryLeafTree<a> children_0, BinaryLeafTrees.BinaryLeafTree<a> children_1)
        {
            if (children_0 is BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)
            {
                var leftNonEmpty = (BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)children_0;
                if (children_1 is BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)
                {
                    var rightNonEmpty = (BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)children_1;
                    var rightTree = rightNonEmpty.item;
                    var leftTree = leftNonEmpty.item;
                    // The result is wrapped as NonEmpty again so it can be passed straight back
                    // into makenode or DecomposeNonEmpty.
                    return BinaryLeafTrees.BinaryLeafTree<a>.NewNonEmpty(BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NewNENode(leftTree, rightTree));
                }
            }
            throw new ArgumentException("Cannot make a node of a  Binary Leaf Tree with empty children. Use Leaf or Empty");
        }

        /// <summary>
        /// Applies f to every leaf value and returns a tree of the same shape. depth is the level
        /// of branch as counted by the caller and grows by one per step down; while it is at most
        /// parallelToDepth the two children of a node are mapped concurrently, and deeper levels
        /// use plain recursion. Leaf order is kept because the left result always becomes the left
        /// child.
        /// </summary>
        internal static BinaryLeafTrees.BinaryLeafTree<b> MapTree<a, b>(FSharpFunc<a, b> f, int parallelToDepth, int depth, BinaryLeafTrees.BinaryLeafTree<a> branch)
        {
            // A closure over f and parallelToDepth that re-enters MapTree; giving it a depth
            // yields a function of one branch, which is the shape Array.Parallel.map needs.
            FSharpFunc<int, FSharpFunc<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<b>>> self = new BinaryLeafTrees.MapClosure<a, b>(f, parallelToDepth);
            var decomposed = DecomposeNonEmpty<a>(branch);
            var match = decomposed;
            if (match is FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.Choice2Of3)
            {
                var leafValue = ((FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.Choice2Of3)decomposed).Item;
                // Each leaf value is passed to f exactly once; on the parallel path, calls to f
                // from different subtrees may run at the same time on different threads.
                var mappedValue = f.Invoke(leafValue);
                return BinaryLeafTrees.BinaryLeafTree<b>.NewNonEmpty(BinaryLeafTrees.NonEmptyBinaryLeafTree<b>.NewNELeaf(mappedValue));
            }
            else if (match is FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.Choice1Of3)
            {
                var right = ((FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.Choice1Of3)decomposed).Item.Item2;
                var left = ((FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.Choice1Of3)decomposed).Item.Item1;
                BinaryLeafTrees.BinaryLeafTree<b> mappedLeft = null;
                BinaryLeafTrees.BinaryLeafTree<b> mappedRight = null;
                // Example: with parallelToDepth 1 and a first call at depth 0, the root's children
                // are mapped in parallel, each node at depth 1 again splits its two children in
                // parallel, and nodes at depth 2 and below recurse sequentially, giving up to four
                // concurrent subtree jobs. A negative parallelToDepth with a start at depth 0
                // keeps the whole map sequential.
                if (depth <= parallelToDepth)
                {
                    // self.Invoke(depth + 1) fixes the children's depth; the two-element array
                    // holds left at index 0 and right at index 1, and Array.Parallel.map returns
                    // each result at the index of its input.
                    var mapped = ArrayModule.Parallel.Map<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<b>>(self.Invoke(depth + 1), new BinaryLeafTrees.BinaryLeafTree<a>[] {
                        left,
                        right
                    });
                    mappedLeft = mapped[0];
                    mappedRight = mapped[1];
                }
                else
                {
                    // The sequential path maps the whole left subtree before starting the right
                    // one; recursion depth equals tree height, so very tall trees use stack in
                    // proportion.
                    mappedLeft = BinaryLeafTrees.MapTree<a, b>(f, parallelToDepth, depth + 1, left);
                    mappedRight = BinaryLeafTrees.MapTree<a, b>(f, parallelToDepth, depth + 1, right);
                }
                // Both mapped children come from non-empty inputs, and MapTree returns Empty only
                // for Empty input, so makenode does not throw here.
                return BinaryLeafTrees.makenode<b>(mappedLeft, mappedRight);
            }
            // Only an Empty tree reaches here, and it maps to Empty of the result type without
            // calling f.
            return BinaryLeafTrees.BinaryLeafTree<b>.Empty;
        }

        /// <summary>
        /// Reduces a non-empty tree to one value: each leaf goes through leafmap, and each node
        /// combines its folded children as folder(left)(right). The parallel threshold works as in
        /// MapTree. The bracketing follows the tree's shape, so with a folder that is not
        /// associative the result depends on how the tree was built.
        /// </summary>
        internal static b FoldTree<a, b>(FSharpFunc<a, b> leafmap, FSharpFunc<b, FSharpFunc<b, b>> folder, int parallelToDepth, int depth, BinaryLeafTrees.BinaryLeafTree<a> branch)
        {
            FSharpFunc<int, FSharpFunc<BinaryLeafTrees.BinaryLeafTree<a>, b>> self = new BinaryLeafTrees.FoldClosure<a, b>(leafmap, folder, parallelToDepth);
            var decomposed = DecomposeNonEmpty<a>(branch);
            var match = decomposed;
            if (match is FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.Choice2Of3)
            {
                var leafValue = ((FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.Choice2Of3)decomposed).Item;
                // A single-leaf tree is folded by leafmap alone, and folder is never called.
                return leafmap.Invoke(leafValue);
            }
            else if (match is FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.Choice1Of3)
            {
                var right = ((FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.Choice1Of3)decomposed).Item.Item2;
                var left = ((FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<a>>, a, Unit>.Choice1Of3)decomposed).Item.Item1;
                b foldedLeft;
                b foldedRight;
                // Same depth rule as MapTree: at or above parallelToDepth the two children are
                // folded concurrently, so leafmap and folder may run on several threads at once.
                if (depth <= parallelToDepth)
                {
                    // The fold closure fixes depth + 1; index 0 of the result holds the left
                    // child's value and index 1 the right's.
                    var folded = ArrayModule.Parallel.Map<BinaryLeafTrees.BinaryLeafTree<a>, b>(self.Invoke(depth + 1), new BinaryLeafTrees.BinaryLeafTree<a>[] {
                        left,
                        right
                    });
                    foldedLeft = folded[0];
                    foldedRight = folded[1];
                }
                else
                {
                    foldedLeft = BinaryLeafTrees.FoldTree<a, b>(leafmap, folder, parallelToDepth, depth + 1, left);
                    foldedRight = BinaryLeafTrees.FoldTree<a, b>(leafmap, folder, parallelToDepth, depth + 1, right);
                }
                // The left value is always the first argument. Example: for Node(Leaf 1, Node(Leaf
                // 2, Leaf 3)) with leafmap as identity and subtraction as folder, the inner node
                // gives 2 - 3 = -1 and the root gives 1 - (-1) = 2; with addition the result is 6
                // whatever the shape.
                return folder.Invoke(foldedLeft).Invoke(foldedRight);
            }
            // Empty has no leaf to start from, so folding it throws; since a node's children are
            // never Empty, this is reached only when the whole input tree is Empty.
            throw new ArgumentException(" You cannot do nonZeroFold on an empty tree");
        }

        /// <summary>
        /// Grows a tree from seed by calling splitorleaf repeatedly. SerialSplit and ParallelSplit
        /// each yield two new seeds that become the left and right subtrees, and LeafValue ends a
        /// branch with a leaf, so the result is never Empty. splitorleaf must reach LeafValue along
        /// every branch, or the recursion does not end. Example: a splitter that halves an int
        /// range (0,4) into (0,2) and (2,4) and returns a leaf for ranges of width 1 yields a
        /// balanced tree of four leaves.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static BinaryLeafTrees.BinaryLeafTree<b> unfold<a, b>(FSharpFunc<a, BinaryLeafTrees.SplitOrLeafValue<a, b>> splitorleaf, a seed)
        {
            // splitorleaf is called exactly once per seed; the seeds it returns are passed back
            // into it for the children.
            var match = splitorleaf.Invoke(seed);
            if (match is BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit)
            {
                var serialSplit = (BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit)match;
                var rightSeed = serialSplit.item2;
                var leftSeed = serialSplit.item1;
                // Serial case: C# evaluates arguments left to right, so the left subtree is
                // unfolded completely before the right, both on the current thread; both results
                // are non-empty, so makenode accepts them.
                return BinaryLeafTrees.makenode<b>(BinaryLeafTrees.unfold<a, b>(splitorleaf, leftSeed), BinaryLeafTrees.unfold<a, b>(splitorleaf, rightSeed));
            }
            else if (match is BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)
            {
                // Parallel case: the two seeds are unfolded through Array.Parallel.map, each by a
                // fresh recursive unfold that may run on its own thread. There is no depth limit
                // here, so splitorleaf alone decides how much work runs concurrently.
                var rightSeed = ((BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)match).item2;
                var leftSeed = ((BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)match).item1;
                // Now can do splits in parallel using .NET Array
                var results = ArrayModule.Parallel.Map(new BinaryLeafTrees.UnfoldClosure<a, b>(splitorleaf), new a[] { leftSeed, rightSeed });
                // results[0] came from leftSeed and results[1] from rightSeed, so left and right
                // keep seed order even though the two unfolds ran concurrently.
                return BinaryLeafTrees.makenode<b>(results[0], results[1]);
            }
            // Any value that is neither split case is cast to LeafValue and its item becomes a
            // single-leaf tree. If splitorleaf returns null, the cast yields null and the item
            // access throws NullReferenceException.
            return BinaryLeafTrees.BinaryLeafTree<b>.NewNonEmpty(BinaryLeafTrees.NonEmptyBinaryLeafTree<b>.NewNELeaf(((BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)match).item));
        }

        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract partial class NonEmptyBinaryLeafTree<a> : IEquatable<BinaryLeafTrees.NonEmptyBinaryLeafTree<a>>, IStructuralEquatable, IComparable<BinaryLeafTrees.NonEmptyBinaryLeafTree<a>>, IComparable, System.Collections.IStructuralComparable
        {
            /// <summary>
            /// NonEmptyBinaryLeafTree is a tree with at least one leaf: NELeaf holds a value and
            /// NENode holds two more non-empty trees, so emptiness is excluded by its type. The
            /// internal constructor limits subclasses to this assembly, and the DynamicDependency
            /// attribute keeps the type's fields, nested types and properties when the assembly is
            /// trimmed.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.NonEmptyBinaryLeafTree<>))]
            [System.Diagnostics.DebuggerNonUserCode()]
            internal NonEmptyBinaryLeafTree()
            { }

            /// <summary>
            /// Wraps a value as a single-leaf tree; case number 0 in the mapping matches Tag for
            /// NELeaf.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            public static BinaryLeafTrees.NonEmptyBinaryLeafTree<a> NewNELeaf(a item)
            {
                return new BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NELeaf(item);
            }

            /// <summary>
            /// A type test only; no field is read.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsNELeaf
            {
                [System.Diagnostics.DebuggerNonUserCode()]
                get { return this is BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NELeaf; }
            }

            /// <summary>
            /// Builds a node with item1 as the left subtree and item2 as the right. The parameter
            /// type already rules out Empty children, so unlike makenode there is no check.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static BinaryLeafTrees.NonEmptyBinaryLeafTree<a> NewNENode(BinaryLeafTrees.NonEmptyBinaryLeafTree<a> item1, BinaryLeafTrees.NonEmptyBinaryLeafTree<a> item2)
            {
                return new BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NENode(item1, item2);
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsNENode
            {
                [System.Diagnostics.DebuggerNonUserCode()]
                get { return this is BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NENode; }
            }

            /// <summary>
            /// Case number: 0 for NELeaf, 1 for NENode. CompareTo orders by it first, so a leaf
            /// sorts before any node.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCode()]
            public int Tag
            {
                [System.Diagnostics.DebuggerNonUserCode()]
                get
                {
                    return ((this is BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NENode) ? 1 : 0);
                }
            }

            /// <summary>
            /// Text the debugger shows through the DebuggerDisplay attribute, built with F#'s %A
            /// structured formatter using a different format string from ToString.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerNonUserCode()]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<BinaryLeafTrees.NonEmptyBinaryLeafTree<a>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Renders the whole tree with F#'s %A formatter, which walks every subtree, so the
            /// cost grows with tree size.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<BinaryLeafTrees.NonEmptyBinaryLeafTree<a>, string>, Unit, string, string, BinaryLeafTrees.NonEmptyBinaryLeafTree<a>>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Structural ordering: leaves before nodes, two leaves by their values, two nodes by
            /// left subtree and then right subtree.
            /// </summary>
            public int CompareTo(BinaryLeafTrees.NonEmptyBinaryLeafTree<a> obj)
            {
                // Null sorts before any tree, and two nulls compare equal.
                if (this == null)
                    return obj == null ? 0 : -1;
                if (obj == null)
                    return 1;
                // Different cases give the Tag difference, so an NELeaf against an NENode gives 0
                // - 1 = -1.
                if (this.Tag != obj.Tag)
                    return this.Tag - obj.Tag;
                // Two leaves compare their values with F#'s generic comparer.
                if (this is BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NELeaf)
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(LanguagePrimitives.GenericComparer, ((BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NELeaf)this).item, ((BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NELeaf)obj).item);
                var thisNode = (BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NENode)this;
                var objNode = (BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NENode)obj;
                // Two nodes compare left children first; only a tie there lets the right children
                // decide.
                int leftResult = thisNode.item1.CompareTo(objNode.item1, LanguagePrimitives.GenericComparer);
                if (leftResult < 0)
                    return leftResult;
                if (leftResult > 0)
                    return leftResult;
                return thisNode.item2.CompareTo(objNode.item2, LanguagePrimitives.GenericComparer);
            }

            /// <summary>
            /// Casts obj directly, so a non-tree argument throws InvalidCastException; a null
            /// argument becomes a null tree, and any tree sorts after it with result 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((BinaryLeafTrees.NonEmptyBinaryLeafTree<a>)obj);
            }

            /// <summary>
            /// Structural hash that folds each field into a running value h as h = -1640531527 +
            /// (fieldHash + (h &lt;&lt; 6) + (h &gt;&gt; 2)), starting from the case number.
            /// Arithmetic overflow wraps in C#'s default unchecked context.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this == null)
                    return 0;
                int hash;
                if (this is BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NELeaf)
                {
                    hash = 0;
                    // Leaf: the start value 0 makes both shift terms 0, so the hash is -1640531527
                    // plus the value's hash under comp.
                    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, ((BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NELeaf)this).item) + ((hash << 6) + (hash >> 2)));
                    return hash;
                }
                var thisNode = (BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NENode)this;
                // Node: starts from 1, mixes in the right child first and then the left; the first
                // step adds (1 << 6) + (1 >> 2) = 64 + 0 = 64. The running value feeds the second
                // step, so the same two children in swapped positions are mixed differently.
                hash = 1;
                hash = -1640531527 + (thisNode.item2.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (thisNode.item1.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            /// <summary>
            /// Uses F#'s generic equality comparer for the leaf values.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false for null or for any object that is not a
            /// NonEmptyBinaryLeafTree&lt;a&gt;; otherwise it calls the typed Equals overload.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                var other = obj as BinaryLeafTrees.NonEmptyBinaryLeafTree<a>;
                return other != null ? this.Equals(other) : false;
            }

            /// <summary>
            /// Leaf case holding one value. The constructor is internal, so code outside the
            /// assembly creates leaves through NewNELeaf.
            /// </summary>
            [Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(BinaryLeafTrees.NonEmptyBinaryLeafTree<>.NELeafDebugView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class NELeaf : BinaryLeafTrees.NonEmptyBinaryLeafTree<a>
            {
                /// <summary>
                /// Readonly, so a leaf never changes after construction; Item exposes it.
                /// </summary>
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly a item;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.NonEmptyBinaryLeafTree<>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                internal NELeaf(a item) : base()
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public a Item
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this.item; }
                }
            }

            /// <summary>
            /// Node case with two non-empty subtrees, item1 on the left and item2 on the right,
            /// fixed at construction.
            /// </summary>
            [Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(BinaryLeafTrees.NonEmptyBinaryLeafTree<>.NENodeDebugView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class NENode : BinaryLeafTrees.NonEmptyBinaryLeafTree<a>
            {
                /// <summary>
                /// Left subtree; it is compared first in CompareTo and mixed into the hash last.
                /// </summary>
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly BinaryLeafTrees.NonEmptyBinaryLeafTree<a> item1;
                /// <summary>
                /// Right subtree; it decides CompareTo only when the left subtrees tie, and is
                /// mixed into the hash first.
                /// </summary>
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly BinaryLeafTrees.NonEmptyBinaryLeafTree<a> item2;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.NonEmptyBinaryLeafTree<>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                internal NENode(BinaryLeafTrees.NonEmptyBinaryLeafTree<a> item1, BinaryLeafTrees.NonEmptyBinaryLeafTree<a> item2) : base()
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public BinaryLeafTrees.NonEmptyBinaryLeafTree<a> Item1
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this.item1; }
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public BinaryLeafTrees.NonEmptyBinaryLeafTree<a> Item2
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this.item2; }
                }
            }

            /// <summary>
            /// Debugger proxy for NELeaf named by DebuggerTypeProxy: the debugger shows its Item
            /// property in place of the hidden field.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class NELeafDebugView
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NELeaf _obj;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.NonEmptyBinaryLeafTree<>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                public NELeafDebugView(BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NELeaf obj)
                {
                    this._obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public a Item
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this._obj.item; }
                }
            }

            /// <summary>
            /// Debugger proxy for NENode showing the two subtrees as Item1 and Item2.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class NENodeDebugView
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NENode _obj;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.NonEmptyBinaryLeafTree<>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                public NENodeDebugView(BinaryLeafTrees.NonEmptyBinaryLeafTree<a>.NENode obj)
                {
                    this._obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public BinaryLeafTrees.NonEmptyBinaryLeafTree<a> Item1
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this._obj.item1; }
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public BinaryLeafTrees.NonEmptyBinaryLeafTree<a> Item2
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this._obj.item2; }
                }
            }
        }

        /// <summary>
        /// BinaryLeafTree adds the empty tree on top of NonEmptyBinaryLeafTree: a value is either
        /// Empty or NonEmpty wrapping a non-empty tree. Because emptiness lives only at this outer
        /// level, the children of a node never need an emptiness check.
        /// </summary>
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract class BinaryLeafTree<a> : IEquatable<BinaryLeafTrees.BinaryLeafTree<a>>, IStructuralEquatable, IComparable<BinaryLeafTrees.BinaryLeafTree<a>>, IComparable, System.Collections.IStructuralComparable
        {
            /// <summary>
            /// One shared _Empty instance per element type a, created when the generic type is
            /// initialised; the Empty property hands out this instance.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly BinaryLeafTrees.BinaryLeafTree<a> _unique_Empty = new BinaryLeafTrees.BinaryLeafTree<a>._Empty();
            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.BinaryLeafTree<>))]
            [System.Diagnostics.DebuggerNonUserCode()]
            internal BinaryLeafTree()
            { }

            /// <summary>
            /// Every read of Empty returns the same object, so Empty trees of one element type are
            /// reference-equal as well as structurally equal.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCode()]
            public static BinaryLeafTrees.BinaryLeafTree<a> Empty
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
                get
                {
                    return BinaryLeafTrees.BinaryLeafTree<a>._unique_Empty;
                }
            }

            /// <summary>
            /// Checks the case by type, so it holds for any _Empty instance, not only the shared
            /// one.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsEmpty
            {
                [System.Diagnostics.DebuggerNonUserCode()]
                get { return this is BinaryLeafTrees.BinaryLeafTree<a>._Empty; }
            }

            /// <summary>
            /// Wraps an existing non-empty tree; a new wrapper object is created on each call.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static BinaryLeafTrees.BinaryLeafTree<a> NewNonEmpty(BinaryLeafTrees.NonEmptyBinaryLeafTree<a> item)
            {
                return new BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty(item);
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsNonEmpty
            {
                [System.Diagnostics.DebuggerNonUserCode()]
                get { return this is BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty; }
            }

            /// <summary>
            /// 0 for Empty, 1 for NonEmpty; comparison and hashing use it, so Empty sorts before
            /// every non-empty tree.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCode()]
            public int Tag
            {
                [System.Diagnostics.DebuggerNonUserCode()]
                get
                {
                    return ((this is BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty) ? 1 : 0);
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerNonUserCode()]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<BinaryLeafTrees.BinaryLeafTree<a>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<BinaryLeafTrees.BinaryLeafTree<a>, string>, Unit, string, string, BinaryLeafTrees.BinaryLeafTree<a>>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Order: null first, then Empty, then NonEmpty trees by their inner trees using F#'s
            /// generic comparer. Two Empty values compare as 0 because they have no fields.
            /// </summary>
            public int CompareTo(BinaryLeafTrees.BinaryLeafTree<a> obj)
            {
                return this == null ? obj == null ? 0 : -1 : obj == null ? 1 : this.Tag < obj.Tag ? -1 : this.Tag > obj.Tag ? 1 : (this is BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty) ? ((BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)this).item.CompareTo(((BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)obj).item, LanguagePrimitives.GenericComparer) : 0;
            }

            /// <summary>
            /// Direct cast, so a non-tree argument throws InvalidCastException.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((BinaryLeafTrees.BinaryLeafTree<a>)obj);
            }

            /// <summary>
            /// Same order as CompareTo, but the supplied comparer is passed down to the inner
            /// tree's comparison in place of the generic one.
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp)
            {
                var other = (BinaryLeafTrees.BinaryLeafTree<a>)obj;
                return this == null ? (BinaryLeafTrees.BinaryLeafTree<a>)obj == null ? 0 : -1 : (BinaryLeafTrees.BinaryLeafTree<a>)obj == null ? 1 : this.Tag < other.Tag ? -1 : this.Tag > other.Tag ? 1 : (this is BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty) ? ((BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)this).item.CompareTo(((BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)other).item, comp) : 0;
            }

            /// <summary>
            /// Empty hashes to its Tag, 0. NonEmpty starts from 1, so its hash is -1640531527 +
            /// (inner hash + 64), where 64 = (1 &lt;&lt; 6) + (1 &gt;&gt; 2).
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                return this == null ? 0 : (this is BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty) ? -1640531527 + (((BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)this).item.GetHashCode(comp) + ((1 << 6) + (1 >> 2))) : this.Tag;
            }

            /// <summary>
            /// Uses F#'s generic equality comparer for the hash.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Equal when both are the same case and, for NonEmpty, the inner trees are equal under
            /// comp; two Empty values are always equal. An argument of another type gives false.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this == null)
                {
                    return !(obj != null);
                }
                else
                {
                    var other = obj as BinaryLeafTrees.BinaryLeafTree<a>;
                    return other == null ? false : this.Tag == other.Tag ? (this is BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty) ? ((BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)this).item.Equals(((BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)other).item, comp) : true : false;
                }
            }

            /// <summary>
            /// Typed equality without a supplied comparer: same case rule as the comparer overload,
            /// calling the inner tree's own Equals for NonEmpty.
            /// </summary>
            public bool Equals(BinaryLeafTrees.BinaryLeafTree<a> obj)
            {
                return this == null ? !(obj != null) : !(obj == null) && (this.Tag == obj.Tag ? (this is BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty) ? ((BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)this).item.Equals(((BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty)obj).item) : true : false);
            }

            /// <summary>
            /// Null or a non-BinaryLeafTree argument gives false.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                var other = obj as BinaryLeafTrees.BinaryLeafTree<a>;
                return other != null ? this.Equals(other) : false;
            }

            /// <summary>
            /// Empty case with no fields; it is created once, for _unique_Empty.
            /// </summary>
            [Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(BinaryLeafTrees.BinaryLeafTree<>.EmptyDebugView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class _Empty : BinaryLeafTrees.BinaryLeafTree<a>
            {
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.BinaryLeafTree<>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                internal _Empty() : base() { }
            }

            /// <summary>
            /// NonEmpty case holding the non-empty tree; DecomposeNonEmpty and makenode unwrap it
            /// through the item field.
            /// </summary>
            [Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(BinaryLeafTrees.BinaryLeafTree<>.NonEmptyDebugView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class NonEmpty : BinaryLeafTrees.BinaryLeafTree<a>
            {
                /// <summary>
                /// Readonly inner tree, set once by the constructor.
                /// </summary>
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly BinaryLeafTrees.NonEmptyBinaryLeafTree<a> item;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.BinaryLeafTree<>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                internal NonEmpty(BinaryLeafTrees.NonEmptyBinaryLeafTree<a> item) : base()
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public BinaryLeafTrees.NonEmptyBinaryLeafTree<a> Item
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this.item; }
                }
            }

            /// <summary>
            /// Debugger proxy for Empty; it exposes nothing because the case has no fields.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class EmptyDebugView
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal BinaryLeafTrees.BinaryLeafTree<a>._Empty _obj;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.BinaryLeafTree<>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                public EmptyDebugView(BinaryLeafTrees.BinaryLeafTree<a>._Empty obj)
                {
                    this._obj = obj;
                }
            }

            /// <summary>
            /// Debugger proxy for NonEmpty exposing the wrapped tree as Item.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class NonEmptyDebugView
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty _obj;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.BinaryLeafTree<>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                public NonEmptyDebugView(BinaryLeafTrees.BinaryLeafTree<a>.NonEmpty obj)
                {
                    this._obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public BinaryLeafTrees.NonEmptyBinaryLeafTree<a> Item
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this._obj.item; }
                }
            }
        }

        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract class SplitOrLeafValue<a, b> : IEquatable<BinaryLeafTrees.SplitOrLeafValue<a, b>>, IStructuralEquatable, IComparable<BinaryLeafTrees.SplitOrLeafValue<a, b>>, IComparable, System.Collections.IStructuralComparable
        {
            /// <summary>
            /// SplitOrLeafValue is what one unfold step returns: SerialSplit and ParallelSplit each
            /// carry two seeds of type a for the left and right subtrees, and LeafValue carries a
            /// finished value of type b. The two split cases hold the same data and differ only in
            /// how unfold builds the children.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.SplitOrLeafValue<,>))]
            [System.Diagnostics.DebuggerNonUserCode()]
            internal SplitOrLeafValue()
            { }

            /// <summary>
            /// Asks unfold to build the two children one after the other on the current thread.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            public static BinaryLeafTrees.SplitOrLeafValue<a, b> NewSerialSplit(a item1, a item2)
            {
                return new BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit(item1, item2);
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsSerialSplit
            {
                [System.Diagnostics.DebuggerNonUserCode()]
                get { return this is BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit; }
            }

            /// <summary>
            /// Asks unfold to build the two children concurrently; item1 still becomes the left
            /// subtree.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static BinaryLeafTrees.SplitOrLeafValue<a, b> NewParallelSplit(a item1, a item2)
            {
                return new BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit(item1, item2);
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsParallelSplit
            {
                [System.Diagnostics.DebuggerNonUserCode()]
                get { return this is BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit; }
            }

            /// <summary>
            /// Ends a branch: unfold turns item into a leaf.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            public static BinaryLeafTrees.SplitOrLeafValue<a, b> NewLeafValue(b item)
            {
                return new BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue(item);
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCode()]
            public bool IsLeafValue
            {
                [System.Diagnostics.DebuggerNonUserCode()]
                get { return this is BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue; }
            }

            /// <summary>
            /// 0 for SerialSplit, 1 for ParallelSplit, 2 for LeafValue; CompareSplitOrLeafWith uses
            /// the same mapping.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCode()]
            public int Tag
            {
                [System.Diagnostics.DebuggerNonUserCode()]
                get
                {
                    return ((this is BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue) ? 2 : ((this is BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit) ? 1 : 0));
                }
            }

            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerNonUserCode()]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<BinaryLeafTrees.SplitOrLeafValue<a, b>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<BinaryLeafTrees.SplitOrLeafValue<a, b>, string>, Unit, string, string, BinaryLeafTrees.SplitOrLeafValue<a, b>>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Null first, different cases by Tag difference, and same case by fields through
            /// CompareSplitOrLeaf, which relies on this tag check having passed.
            /// </summary>
            public int CompareTo(BinaryLeafTrees.SplitOrLeafValue<a, b> obj)
            {
                return this == null ? obj == null ? 0 : -1 : obj == null ? 1 : this.Tag != obj.Tag ? this.Tag - obj.Tag : BinaryLeafTrees.CompareSplitOrLeaf<a, b>(this, obj, null);
            }

            public int CompareTo(object obj)
            {
                return this.CompareTo((BinaryLeafTrees.SplitOrLeafValue<a, b>)obj);
            }

            /// <summary>
            /// Nulls are screened here; CompareSplitOrLeafWith then handles both the case check and
            /// the field comparison with comp.
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp)
            {
                var other = (BinaryLeafTrees.SplitOrLeafValue<a, b>)obj;
                return this == null ? (BinaryLeafTrees.SplitOrLeafValue<a, b>)obj == null ? 0 : -1 : (BinaryLeafTrees.SplitOrLeafValue<a, b>)obj == null ? 1 : BinaryLeafTrees.CompareSplitOrLeafWith<a, b>(comp, this, other, null);
            }

            /// <summary>
            /// Same running-hash scheme as the tree types, with the case number as the start value:
            /// 0 for SerialSplit, 1 for ParallelSplit, 2 for LeafValue, so the case enters the mix.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this == null)
                {
                    return 0;
                }
                else
                {
                    int hash;
                    var match = this;
                    if (match is BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)
                    {
                        var thisParallel = (BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)this;
                        // Start value 1 adds (1 << 6) + (1 >> 2) = 64 in the first step; item2 is
                        // mixed in before item1.
                        hash = 1;
                        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, thisParallel.item2) + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, thisParallel.item1) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    else if (match is BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)
                    {
                        var thisLeaf = (BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)this;
                        // Start value 2 adds (2 << 6) + (2 >> 2) = 128 + 0 = 128 together with the
                        // hash of the b value.
                        hash = 2;
                        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<b>(comp, thisLeaf.item) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    else
                    {
                        var thisSerial = (BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit)this;
                        // Start value 0 adds nothing in the first step, where a ParallelSplit with
                        // the same seeds adds 64.
                        hash = 0;
                        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, thisSerial.item2) + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, thisSerial.item1) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                }
            }

            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality under comp: same case, then every field equal; the split cases
            /// compare item1 first and skip item2 once that differs.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this == null)
                {
                    return !(obj != null);
                }
                else
                {
                    var other = obj as BinaryLeafTrees.SplitOrLeafValue<a, b>;
                    if (other == null)
                    {
                        return false;
                    }
                    else if (this.Tag != other.Tag)
                    {
                        return false;
                    }
                    else if (this is BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)
                    {
                        var thisParallel = (BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)this;
                        var otherParallel = (BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)other;
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, thisParallel.item1, otherParallel.item1) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, thisParallel.item2, otherParallel.item2);
                    }
                    else if (this is BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)
                    {
                        var thisLeaf = (BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)this;
                        var otherLeaf = (BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)other;
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<b>(comp, thisLeaf.item, otherLeaf.item);
                    }
                    else
                    {
                        var thisSerial = (BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit)this;
                        var otherSerial = (BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit)other;
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, thisSerial.item1, otherSerial.item1) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, thisSerial.item2, otherSerial.item2);
                    }
                }
            }

            /// <summary>
            /// Same rules as the comparer overload, but fields are compared with F#'s generic
            /// equality rather than a supplied comparer.
            /// </summary>
            public bool Equals(BinaryLeafTrees.SplitOrLeafValue<a, b> obj)
            {
                if (this == null)
                {
                    return !(obj != null);
                }
                else if (obj == null)
                {
                    return false;
                }
                else if (this.Tag != obj.Tag)
                {
                    return false;
                }
                else if (this is BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)
                {
                    var thisParallel = (BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)this;
                    var objParallel = (BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit)obj;
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<a>(thisParallel.item1, objParallel.item1) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<a>(thisParallel.item2, objParallel.item2);
                }
                else if (this is BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)
                {
                    var thisLeaf = (BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)this;
                    var objLeaf = (BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue)obj;
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<b>(thisLeaf.item, objLeaf.item);
                }
                else
                {
                    var thisSerial = (BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit)this;
                    var objSerial = (BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit)obj;
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<a>(thisSerial.item1, objSerial.item1) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<a>(thisSerial.item2, objSerial.item2);
                }
            }

            /// <summary>
            /// Null or an object of another type gives false; otherwise the typed overload decides.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                var other = obj as BinaryLeafTrees.SplitOrLeafValue<a, b>;
                return other != null ? this.Equals(other) : false;
            }

            /// <summary>
            /// Serial case: two seeds, item1 for the left subtree and item2 for the right.
            /// </summary>
            [Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(BinaryLeafTrees.SplitOrLeafValue<,>.SerialSplitDebugView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class SerialSplit : BinaryLeafTrees.SplitOrLeafValue<a, b>
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly a item1;
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly a item2;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.SplitOrLeafValue<,>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                internal SerialSplit(a item1, a item2) : base()
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }

                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public a Item1
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this.item1; }
                }

                [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public a Item2
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this.item2; }
                }
            }

            /// <summary>
            /// Parallel case: the same fields as SerialSplit; only unfold's handling differs.
            /// </summary>
            [Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(BinaryLeafTrees.SplitOrLeafValue<,>.ParallelSplitDebugView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class ParallelSplit : BinaryLeafTrees.SplitOrLeafValue<a, b>
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly a item1;
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly a item2;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.SplitOrLeafValue<,>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                internal ParallelSplit(a item1, a item2) : base()
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public a Item1
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this.item1; }
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public a Item2
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this.item2; }
                }
            }

            /// <summary>
            /// Leaf case: one value of the result type b.
            /// </summary>
            [Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(BinaryLeafTrees.SplitOrLeafValue<,>.LeafValueDebugView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class LeafValue : BinaryLeafTrees.SplitOrLeafValue<a, b>
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly b item;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.SplitOrLeafValue<,>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                internal LeafValue(b item) : base()
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public b Item
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this.item; }
                }
            }

            /// <summary>
            /// Debugger proxy for SerialSplit exposing both seeds through properties.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class SerialSplitDebugView
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit _obj;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.SplitOrLeafValue<,>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                public SerialSplitDebugView(BinaryLeafTrees.SplitOrLeafValue<a, b>.SerialSplit obj)
                {
                    this._obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public a Item1
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this._obj.item1; }
                }

                [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public a Item2
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this._obj.item2; }
                }
            }

            /// <summary>
            /// Debugger proxy for ParallelSplit exposing both seeds through properties.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class ParallelSplitDebugView
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit _obj;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.SplitOrLeafValue<,>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                public ParallelSplitDebugView(BinaryLeafTrees.SplitOrLeafValue<a, b>.ParallelSplit obj)
                {
                    this._obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public a Item1
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this._obj.item1; }
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public a Item2
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this._obj.item2; }
                }
            }

            /// <summary>
            /// Debugger proxy for LeafValue exposing the finished value.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            internal class LeafValueDebugView
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue _obj;
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryLeafTrees.SplitOrLeafValue<,>))]
                [System.Diagnostics.DebuggerNonUserCode()]
                public LeafValueDebugView(BinaryLeafTrees.SplitOrLeafValue<a, b>.LeafValue obj)
                {
                    this._obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [System.Diagnostics.DebuggerNonUserCode()]
                public b Item
                {
                    [System.Diagnostics.DebuggerNonUserCode()]
                    get { return this._obj.item; }
                }
            }
        }

        /// <summary>
        /// Function object for MapTree with f and parallelToDepth fixed, taking a depth and a
        /// branch. It derives from FSharp.Core's two-argument closure base, so MapTree can supply
        /// only the depth and hand the resulting one-argument function to Array.Parallel.map.
        /// </summary>
        [Serializable]
        internal sealed class MapClosure<a, b> : OptimizedClosures.FSharpFunc<int, BinaryLeafTrees.BinaryLeafTree<a>, BinaryLeafTrees.BinaryLeafTree<b>>
        {
            /// <summary>
            /// The leaf mapping, passed unchanged to every recursive call.
            /// </summary>
            public FSharpFunc<a, b> Mapper;
            /// <summary>
            /// Depth limit for parallel work, the same at every level.
            /// </summary>
            public int parallelToDepth;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal MapClosure(FSharpFunc<a, b> f, int parallelToDepth) : base()
            {
                this.Mapper = f;
                this.parallelToDepth = parallelToDepth;
            }

            /// <summary>
            /// Runs MapTree on one child; the depth passed in is already one more than the
            /// parent's.
            /// </summary>
            public override BinaryLeafTrees.BinaryLeafTree<b> Invoke(int depth, BinaryLeafTrees.BinaryLeafTree<a> branch)
            {
                return BinaryLeafTrees.MapTree<a, b>(Mapper, parallelToDepth, depth, branch);
            }
        }

        /// <summary>
        /// Same role as MapClosure for FoldTree, carrying leafmap, folder and parallelToDepth
        /// unchanged into each parallel branch.
        /// </summary>
        [Serializable]
        internal sealed class FoldClosure<a, b> : OptimizedClosures.FSharpFunc<int, BinaryLeafTrees.BinaryLeafTree<a>, b>
        {
            public FSharpFunc<a, b> leafmap;
            public FSharpFunc<b, FSharpFunc<b, b>> folder;
            public int parallelToDepth;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal FoldClosure(FSharpFunc<a, b> leafmap, FSharpFunc<b, FSharpFunc<b, b>> folder, int parallelToDepth) : base()
            {
                this.leafmap = leafmap;
                this.folder = folder;
                this.parallelToDepth = parallelToDepth;
            }

            /// <summary>
            /// Runs FoldTree on one child at the depth the parent fixed.
            /// </summary>
            public override b Invoke(int depth, BinaryLeafTrees.BinaryLeafTree<a> branch)
            {
                return BinaryLeafTrees.FoldTree<a, b>(leafmap, folder, parallelToDepth, depth, branch);
            }
        }

        /// <summary>
        /// One-argument function from a seed to a tree, used by unfold's parallel case so
        /// Array.Parallel.map can unfold each seed on its own.
        /// </summary>
        [Serializable]
        internal sealed class UnfoldClosure<a, b> : FSharpFunc<a, BinaryLeafTrees.BinaryLeafTree<b>>
        {
            public FSharpFunc<a, BinaryLeafTrees.SplitOrLeafValue<a, b>> splitorleaf;
            [System.Diagnostics.DebuggerNonUserCode()]
            internal UnfoldClosure(FSharpFunc<a, BinaryLeafTrees.SplitOrLeafValue<a, b>> splitorleaf) : base()
            {
                this.splitorleaf = splitorleaf;
            }

            /// <summary>
            /// Each call starts a full recursive unfold from the seed, which may again choose
            /// serial or parallel splits below it.
            /// </summary>
            public override BinaryLeafTrees.BinaryLeafTree<b> Invoke(a seed)
            {
                return BinaryLeafTrees.unfold<a, b>(splitorleaf, seed);
            }
        }

    }
}
