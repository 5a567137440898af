/*
 * Builds and consumes immutable BinaryTree values with recursive operations: mapping every node
 * value, folding a tree to a single result, building a same-shaped tree of bottom-up
 * accumulations, growing a tree from a seed, and a directed walk that may skip one side of each
 * node. The depth-aware workers take the current depth as an argument. Above a threshold they hand
 * a node's two children to Array.Parallel.Map; below it they recurse serially. Small FSharpFunc
 * closure classes capture the fixed arguments, so partially applying one to depth + 1 yields the
 * per-child function that the parallel map needs. HowToSplit is what an unfold generator returns,
 * and DirectionChoice selects a child. Operations that return trees build new nodes with NewNode
 * or return Empty and never change their input.
 */
namespace MathsLib.DataStructures{
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class BinaryTrees
  {
    /// <summary>
    /// Produces a tree of the same shape whose node values are f applied to each input value. The
    /// depth argument is the level of branch, counted by the caller, and parallelToDepth decides
    /// where parallel splitting stops. An Empty branch maps to Empty, so leaves need no special
    /// case. f runs once per node, possibly on several threads at once, so it must tolerate
    /// concurrent calls when parallelToDepth is above the starting depth.
    /// </summary>
    internal static global::MathsLib.DataStructures.BinaryTree<b> MapTree<a,b>(global::Microsoft.FSharp.Core.FSharpFunc<a, b> f, int parallelToDepth, int depth, global::MathsLib.DataStructures.BinaryTree<a> branch)
    {
      // Invoke(depth + 1) on this closure returns a one-argument function that re-enters MapTree
      // for a child, which is the shape Array.Parallel.Map expects. The closure is built before
      // the empty check, so it is created on every call, including calls on Empty.
      global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTree<a>, global::MathsLib.DataStructures.BinaryTree<b>>> mapAtDepth = new global::MathsLib.DataStructures.BinaryTrees.MapTreeClosure<a, b>(f, parallelToDepth);
      // Any branch that is not a Node is treated as Empty, which ends the recursion.
      if (!(branch is global::MathsLib.DataStructures.BinaryTree<a>.Node)) {
        return global::MathsLib.DataStructures.BinaryTree<b>.Empty;
      }
      // item1 is the left subtree, item2 the stored value and item3 the right subtree. The same
      // layout is read by every method here that takes a Node apart.
      global::MathsLib.DataStructures.BinaryTree<a>.Node node = (global::MathsLib.DataStructures.BinaryTree<a>.Node)branch;
      global::MathsLib.DataStructures.BinaryTree<a> right = node.item3;
      a value = node.item2;
      global::MathsLib.DataStructures.BinaryTree<a> left = node.item1;
      global::MathsLib.DataStructures.BinaryTree<b> mappedLeft = null;
      global::MathsLib.DataStructures.BinaryTree<b> mappedRight = null;
      // The strict comparison decides which levels fan out. With parallelToDepth 2 and a root call
      // at depth 0, the root and both depth-1 nodes map their children in parallel, and from depth
      // 2 down the recursion is serial. With parallelToDepth 0 nothing runs in parallel.
      if (depth < parallelToDepth) {
        // The two-element array keeps left at index 0 and right at index 1. Array.Parallel.Map
        // preserves index order in its result, which is what lets the next two lines read the
        // children back positionally.
        global::MathsLib.DataStructures.BinaryTree<b>[] array = global::Microsoft.FSharp.Collections.ArrayModule.Parallel.Map<global::MathsLib.DataStructures.BinaryTree<a>, global::MathsLib.DataStructures.BinaryTree<b>>(mapAtDepth.Invoke(depth + 1), new global::MathsLib.DataStructures.BinaryTree<a>[2]
        {
          left,
          right
        });
        // Index 0 must stay the left result and index 1 the right. Swapping them would mirror the
        // output tree.
        mappedLeft = array[0];
        mappedRight = array[1];
      }
      else {
        // The serial path still passes depth + 1, so a deeper call always sees its true level even
        // though it will not fan out again.
        mappedLeft = MapTree<a, b>(f, parallelToDepth, depth + 1, left);
        mappedRight = MapTree<a, b>(f, parallelToDepth, depth + 1, right);
      }
      // f is applied to the node's own value only after both children are done. The output node
      // keeps the input's left/right arrangement.
      return global::MathsLib.DataStructures.BinaryTree<b>.NewNode(mappedLeft, f.Invoke(value), mappedRight);
    }

    /// <summary>
    /// Folds a tree to one value of type a. Every branch, Node or not, is first offered to
    /// baseCaseFunction. If that returns Some, the value is used as the branch's result without
    /// descending further, which allows whole subtrees to be cut short. Otherwise a Node folds its
    /// children and then calls combine(leftResult, value, rightResult). The depth and
    /// parallelToDepth arguments work as in MapTree, but the threshold test here is inclusive.
    /// </summary>
    internal static a FoldTree<b,a>(global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<a, a>>> combine, global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTree<b>, global::Microsoft.FSharp.Core.FSharpOption<a>> baseCaseFunction, int parallelToDepth, int depth, global::MathsLib.DataStructures.BinaryTree<b> branch)
    {
      // The closure is partially applied to depth + 1 below to give the per-child function for the
      // parallel branch. It carries the same combine and baseCaseFunction so that children follow
      // identical rules.
      global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTree<b>, a>> foldAtDepth = new global::MathsLib.DataStructures.BinaryTrees.FoldTreeClosure<b, a>(combine, baseCaseFunction, parallelToDepth);
      // The base case is checked before the Node test. A baseCaseFunction that answers Some for
      // some Nodes therefore stops recursion at those Nodes.
      global::Microsoft.FSharp.Core.FSharpOption<a> baseCase = baseCaseFunction.Invoke(branch);
      // An F# None is represented by null, so a non-null option here means Some.
      if (baseCase != null) {
        return baseCase.Value;
      }
      // Only a Node can be decomposed. Any other branch reaching past this test had no base case
      // and falls through to the exception below.
      if (branch is global::MathsLib.DataStructures.BinaryTree<b>.Node) {
        global::MathsLib.DataStructures.BinaryTree<b>.Node node = (global::MathsLib.DataStructures.BinaryTree<b>.Node)branch;
        global::MathsLib.DataStructures.BinaryTree<b> right = node.item3;
        b value = node.item2;
        global::MathsLib.DataStructures.BinaryTree<b> left = node.item1;
        a leftResult;
        a rightResult;
        // The inclusive test means that with parallelToDepth 0 a call at depth 0 still folds its
        // two children in parallel. With parallelToDepth 1 and a root at depth 0, levels 0 and 1
        // both fan out.
        if (depth <= parallelToDepth) {
          a[] array = global::Microsoft.FSharp.Collections.ArrayModule.Parallel.Map<global::MathsLib.DataStructures.BinaryTree<b>, a>(foldAtDepth.Invoke(depth + 1), new global::MathsLib.DataStructures.BinaryTree<b>[2]
          {
            left,
            right
          });
          leftResult = array[0];
          rightResult = array[1];
        }
        else {
          // Left is folded before right on the serial path. The parallel path gives no such order,
          // so combine and baseCaseFunction must not depend on the order of visits.
          leftResult = FoldTree<b, a>(combine, baseCaseFunction, parallelToDepth, depth + 1, left);
          rightResult = FoldTree<b, a>(combine, baseCaseFunction, parallelToDepth, depth + 1, right);
        }
        // InvokeFast applies the curried three-argument combine in one call when it is an
        // optimized closure. The argument order is left result, node value, right result.
        return global::Microsoft.FSharp.Core.FSharpFunc<a, b>.InvokeFast(combine, leftResult, value, rightResult);
      }
      // Reached when the branch is not a Node and baseCaseFunction returned None. Supplying an
      // Empty case is therefore a precondition of every fold.
      throw new global::System.ArgumentException("baseCaseFunction Empty must return Some_ ");
    }

    /// <summary>
    /// Public ternary fold. combine receives the left result, the node value and the right result,
    /// and emptyValue is the answer for an Empty tree. Callers do not supply a base-case function;
    /// one is built from emptyValue.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
    {
      1,
      1,
      1,
      1
    })]
    public static a foldTernary<a, b>(global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<a, a>>> combine, a emptyValue, int parallelToDepth, global::MathsLib.DataStructures.BinaryTree<b> tree)
    {
      // EmptyValueSelector answers Some emptyValue only for Empty trees and None for Nodes, so
      // every Node is decomposed. foldBase receives that selector together with the caller's
      // combine and parallel depth.
      return global::MathsLib.DataStructures.BinaryTrees.foldBase<a, b>(combine, new global::MathsLib.DataStructures.BinaryTrees.EmptyValueSelector<a, b>(emptyValue), parallelToDepth, tree);
    }

    /// <summary>
    /// Builds a reusable fold function for trees whose values are combined by a binary add, for
    /// example summing a tree of ints. The result type equals the element type, since the returned
    /// TreeFolder calls foldTernary with both type arguments set to a.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
    {
      1,
      1,
      1
    })]
    public static global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTree<a>, a> foldBinary<a>(global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<a, a>> @add, a emptyValue, int parallelToDepth)
    {
      // Lifts the binary add to the three-argument shape foldTernary needs, computing add(left,
      // add(value, right)).
      global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<a, a>>> combine = new global::MathsLib.DataStructures.BinaryTrees.TernaryAddClosure<a>(@add);
      // Nothing is folded yet. The returned function captures emptyValue, parallelToDepth and
      // combine and folds whichever tree it is later applied to.
      return new global::MathsLib.DataStructures.BinaryTrees.TreeFolder<a>(emptyValue, parallelToDepth, combine);
    }

    /// <summary>
    /// Returns a tree of the same shape in which every node holds add3 of its left child's
    /// accumulated value, f of its own value and its right child's accumulated value. Children are
    /// processed first, so each node's result already includes its whole subtree. zero stands in
    /// for a missing child, and the depth threshold behaves exactly as in MapTree, using a strict
    /// comparison.
    /// </summary>
    internal static global::MathsLib.DataStructures.BinaryTree<b> AccumulateUpwards<a,b>(b zero, global::Microsoft.FSharp.Core.FSharpFunc<a, b> f, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>>> add3, int parallelToDepth, int depth, global::MathsLib.DataStructures.BinaryTree<a> tree)
    {
      // Captures the four fixed arguments so that Invoke(depth + 1) gives the per-child function
      // for the parallel map.
      global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTree<a>, global::MathsLib.DataStructures.BinaryTree<b>>> accumulateAtDepth = new global::MathsLib.DataStructures.BinaryTrees.AccumulateUpwardsClosure<a, b>(zero, f, add3, parallelToDepth);
      // Empty input gives Empty output. The parent then sees a non-Node child and substitutes zero
      // for it below.
      if (!(tree is global::MathsLib.DataStructures.BinaryTree<a>.Node)) {
        return global::MathsLib.DataStructures.BinaryTree<b>.Empty;
      }
      global::MathsLib.DataStructures.BinaryTree<a>.Node node = (global::MathsLib.DataStructures.BinaryTree<a>.Node)tree;
      global::MathsLib.DataStructures.BinaryTree<a> right = node.item3;
      a value = node.item2;
      global::MathsLib.DataStructures.BinaryTree<a> left = node.item1;
      global::MathsLib.DataStructures.BinaryTree<b> accumulatedLeft = null;
      global::MathsLib.DataStructures.BinaryTree<b> accumulatedRight = null;
      // Same strict threshold as MapTree: levels from the starting depth up to parallelToDepth - 1
      // fan out, and deeper levels run serially.
      if (depth < parallelToDepth) {
        global::MathsLib.DataStructures.BinaryTree<b>[] array = global::Microsoft.FSharp.Collections.ArrayModule.Parallel.Map<global::MathsLib.DataStructures.BinaryTree<a>, global::MathsLib.DataStructures.BinaryTree<b>>(accumulateAtDepth.Invoke(depth + 1), new global::MathsLib.DataStructures.BinaryTree<a>[2]
        {
          left,
          right
        });
        accumulatedLeft = array[0];
        accumulatedRight = array[1];
      }
      else {
        accumulatedLeft = AccumulateUpwards<a, b>(zero, f, add3, parallelToDepth, depth + 1, left);
        accumulatedRight = AccumulateUpwards<a, b>(zero, f, add3, parallelToDepth, depth + 1, right);
      }
      // A child's contribution is the value at the root of its already accumulated subtree, item2
      // of that Node. An Empty child contributes zero, so a leaf evaluates to add3(zero, f(value),
      // zero).
      b evaluatedLeft;
      if (accumulatedLeft is global::MathsLib.DataStructures.BinaryTree<b>.Node) {
        evaluatedLeft = ((global::MathsLib.DataStructures.BinaryTree<b>.Node)accumulatedLeft).item2;
      }
      else {
        evaluatedLeft = zero;
      }
      // f is applied to the node's own value after both children are done, which keeps the
      // parallel work confined to the subtrees.
      b evaluatedCenter = f.Invoke(value);
      b evaluatedRight;
      if (accumulatedRight is global::MathsLib.DataStructures.BinaryTree<b>.Node) {
        evaluatedRight = ((global::MathsLib.DataStructures.BinaryTree<b>.Node)accumulatedRight).item2;
      }
      else {
        evaluatedRight = zero;
      }
      // Example with f = id, add3 = x + y + z and zero = 0 on Node(Node(E,1,E), 2, Node(E,3,E)):
      // the leaves become 0+1+0 = 1 and 0+3+0 = 3, and the root becomes 1+2+3 = 6. The accumulated
      // children are reused as the new node's subtrees.
      return global::MathsLib.DataStructures.BinaryTree<b>.NewNode(accumulatedLeft, global::Microsoft.FSharp.Core.FSharpFunc<b, b>.InvokeFast(add3, evaluatedLeft, evaluatedCenter, evaluatedRight), accumulatedRight);
    }

    /// <summary>
    /// Public form of bottom-up accumulation for callers whose combining function is binary. It
    /// hands the work to accumulateUpwards3 with the binary add wrapped in AddCurriedHolder, whose
    /// three-argument type matches what accumulateUpwards3 expects.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
    {
      1,
      1,
      1,
      1,
      1
    })]
    public static global::MathsLib.DataStructures.BinaryTree<b> accumulateUpwards<b, a>(b zero, global::Microsoft.FSharp.Core.FSharpFunc<a, b> f, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>> @add, int parallelToDepth, global::MathsLib.DataStructures.BinaryTree<a> tree)
    {
      // Only the wrapping happens here. zero, f, parallelToDepth and the tree pass through
      // unchanged.
      return global::MathsLib.DataStructures.BinaryTrees.accumulateUpwards3<b, a>(zero, f, new global::MathsLib.DataStructures.BinaryTrees.AddCurriedHolder<b>(@add), parallelToDepth, tree);
    }

    /// <summary>
    /// Returns a tree whose nodes pair each original value with its bottom-up accumulated
    /// annotation. The accumulation carries the original value alongside the annotation as a (Some
    /// value, annotation) tuple, and a final map strips the option.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
    {
      1,
      1,
      1,
      1,
      1
    })]
    public static global::MathsLib.DataStructures.BinaryTree<global::System.Tuple<a, b>> annotate3<a, b>(global::Microsoft.FSharp.Core.FSharpFunc<a, b> f, b zero, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>>> add3, int parallelToDepth, global::MathsLib.DataStructures.BinaryTree<a> tree)
    {
      // From the inside out: accumulateUpwards3 runs with zero paired with None, TupleAnnotator
      // turns each value v into (Some v, f v), and TupleCombiner adds the three annotations while
      // keeping the centre's option. map then applies OptionTupleUnwrapper to every node to give
      // (v, annotation). The same parallelToDepth governs both passes.
      return global::MathsLib.DataStructures.BinaryTrees.map<global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b>, global::System.Tuple<a, b>>(global::MathsLib.DataStructures.BinaryTrees.OptionTupleUnwrapper<a, b>.Instance, parallelToDepth, global::MathsLib.DataStructures.BinaryTrees.accumulateUpwards3<global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b>, a>(new global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b>(null, zero), new global::MathsLib.DataStructures.BinaryTrees.TupleAnnotator<a, b>(f), new global::MathsLib.DataStructures.BinaryTrees.TupleCombiner<a, b>(add3), parallelToDepth, tree));
    }

    /// <summary>
    /// Compares against the Empty case with F# generic structural equality. tree must be non-null
    /// because Equals is called on it.
    /// </summary>
    public static bool isEmpty<a>(global::MathsLib.DataStructures.BinaryTree<a> tree)
    {
      return tree.Equals(global::MathsLib.DataStructures.BinaryTree<a>.Empty, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// True only for a Node whose left and right subtrees both equal Empty. An Empty tree is not a
    /// leaf.
    /// </summary>
    public static bool isLeaf<a>(global::MathsLib.DataStructures.BinaryTree<a> tree)
    {
      if (tree is global::MathsLib.DataStructures.BinaryTree<a>.Node) {
        global::MathsLib.DataStructures.BinaryTree<a>.Node node = (global::MathsLib.DataStructures.BinaryTree<a>.Node)tree;
        global::MathsLib.DataStructures.BinaryTree<a> right = node.item3;
        global::MathsLib.DataStructures.BinaryTree<a> left = node.item1;
        // Left is tested first. The right subtree is examined only when the left is empty, and its
        // result becomes the answer.
        if (left.Equals(global::MathsLib.DataStructures.BinaryTree<a>.Empty, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
        {
          return right.Equals(global::MathsLib.DataStructures.BinaryTree<a>.Empty, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
      }
      // Reached for non-Node trees and for Nodes whose left subtree is not Empty.
      return false;
    }

    /// <summary>
    /// Counts the levels on the longest root-to-leaf path. Empty contributes 0, and each Node adds
    /// one to the deeper of its two sides.
    /// </summary>
    public static int depth<a>(global::MathsLib.DataStructures.BinaryTree<a> tree)
    {
      // With DepthCombiner and emptyValue 0, a single leaf combines to max(0, 0) + 1 = 1, and a
      // root with one leaf child gives max(1, 0) + 1 = 2. The third argument, 0, is the parallel
      // depth passed to foldTernary.
      return global::MathsLib.DataStructures.BinaryTrees.foldTernary<int, a>(global::MathsLib.DataStructures.BinaryTrees.DepthCombiner<a>.Instance, 0, 0, tree);
    }

    /// <summary>
    /// Orders two HowToSplit values of the same case using F#'s generic comparer: item1 first, then
    /// item2, then item3. The first non-zero result is returned. CompareTo calls this only after
    /// checking that the tags match, which is what makes the cast of obj below valid. Two End
    /// values compare as 0.
    /// </summary>
    internal static int CompareSplits<intype,nodetype>(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> @this, global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // obj is cast to Serial without a check. It relies on the caller having already confirmed
      // that both values have the same tag.
      if (@this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)
      {
        global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial thisSerial = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)@this;
        global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial objSerial = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)obj;
        global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        intype thisSeed = thisSerial.item1;
        intype objSeed = objSerial.item1;
        // The left seed decides the order. item2 and item3 are consulted only on a tie.
        int leftResult = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<intype>(genericComparer, thisSeed, objSeed);
        if (leftResult < 0)
        {
          return leftResult;
        }
        if (leftResult > 0)
        {
          return leftResult;
        }
        // The same generic comparer is fetched again for each field. The result does not change
        // between fetches.
        genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        nodetype thisValue = thisSerial.item2;
        nodetype objValue = objSerial.item2;
        // Node values are compared second, so two splits with equal left seeds are ordered by the
        // value they would place at the node.
        int valueResult = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<nodetype>(genericComparer, thisValue, objValue);
        if (valueResult < 0)
        {
          return valueResult;
        }
        if (valueResult > 0)
        {
          return valueResult;
        }
        genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        thisSeed = thisSerial.item3;
        objSeed = objSerial.item3;
        // The right seed is the final tiebreaker, and its result is returned whatever its sign.
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<intype>(genericComparer, thisSeed, objSeed);
      }
      // Parallel splits are ordered by the same field sequence as Serial ones.
      if (@this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)
      {
        global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel thisParallel = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)@this;
        global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel objParallel = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)obj;
        global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        intype thisSeed = thisParallel.item1;
        intype objSeed = objParallel.item1;
        int leftResult = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<intype>(genericComparer, thisSeed, objSeed);
        if (leftResult < 0)
        {
          return leftResult;
        }
        if (leftResult > 0)
        {
          return leftResult;
        }
        genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        nodetype thisValue = thisParallel.item2;
        nodetype objValue = objParallel.item2;
        int valueResult = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<nodetype>(genericComparer, thisValue, objValue);
        if (valueResult < 0)
        {
          return valueResult;
        }
        if (valueResult > 0)
        {
          return valueResult;
        }
        genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        thisSeed = thisParallel.item3;
        objSeed = objParallel.item3;
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<intype>(genericComparer, thisSeed, objSeed);
      }
      // Only End falls through here. End carries no fields, so two Ends are equal in order.
      return 0;
    }

    /// <summary>
    /// Same field-by-field ordering as CompareSplits, but every comparison goes through the
    /// comparer supplied to the IStructuralComparable CompareTo. This lets a caller's comparer
    /// reach into the seeds and node values. It shares the same precondition that both arguments
    /// have the same case.
    /// </summary>
    internal static int CompareSplitsWith<intype,nodetype>(global::System.Collections.IComparer comp, global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> @this, global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      if (@this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)
      {
        global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial thisSerial = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)@this;
        global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial objSerial = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)objTemp;
        intype thisSeed = thisSerial.item1;
        intype objSeed = objSerial.item1;
        // comp is used for the left seeds, node values and right seeds, in that order, stopping at
        // the first non-zero result.
        int leftResult = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<intype>(comp, thisSeed, objSeed);
        if (leftResult < 0)
        {
          return leftResult;
        }
        if (leftResult > 0)
        {
          return leftResult;
        }
        nodetype thisValue = thisSerial.item2;
        nodetype objValue = objSerial.item2;
        int valueResult = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<nodetype>(comp, thisValue, objValue);
        if (valueResult < 0)
        {
          return valueResult;
        }
        if (valueResult > 0)
        {
          return valueResult;
        }
        thisSeed = thisSerial.item3;
        objSeed = objSerial.item3;
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<intype>(comp, thisSeed, objSeed);
      }
      if (@this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)
      {
        global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel thisParallel = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)@this;
        global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel objParallel = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)objTemp;
        intype thisSeed = thisParallel.item1;
        intype objSeed = objParallel.item1;
        int leftResult = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<intype>(comp, thisSeed, objSeed);
        if (leftResult < 0)
        {
          return leftResult;
        }
        if (leftResult > 0)
        {
          return leftResult;
        }
        nodetype thisValue = thisParallel.item2;
        nodetype objValue = objParallel.item2;
        int valueResult = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<nodetype>(comp, thisValue, objValue);
        if (valueResult < 0)
        {
          return valueResult;
        }
        if (valueResult > 0)
        {
          return valueResult;
        }
        thisSeed = thisParallel.item3;
        objSeed = objParallel.item3;
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<intype>(comp, thisSeed, objSeed);
      }
      // End against End compares as 0 here as well.
      return 0;
    }

    /// <summary>
    /// Structural equality for two HowToSplit values under a caller-supplied IEqualityComparer.
    /// Tags are compared first, so a Serial never equals a Parallel even with identical fields.
    /// Within a case the fields are compared item1, item2, item3, stopping at the first mismatch.
    /// </summary>
    internal static bool EqualSplitsWith<intype,nodetype>(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> @this, global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> that, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // Tags follow the Tag property: End 2, Parallel 1, and anything else (Serial) 0.
      int thisTag = @this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End
        ? 2
        : (@this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel ? 1 : 0);
      int thatTag = that is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End
        ? 2
        : (that is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel ? 1 : 0);
      // Different cases are unequal immediately, before any field is read or any cast is made.
      if (thisTag == thatTag)
      {
        if (@this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)
        {
          global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial thisSerial = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)@this;
          global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial thatSerial = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)that;
          intype thisSeed = thisSerial.item1;
          intype thatSeed = thatSerial.item1;
          // comp decides equality of the seeds, so a comparer that treats seeds loosely also makes
          // the splits compare loosely.
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<intype>(comp, thisSeed, thatSeed))
          {
            nodetype thisValue = thisSerial.item2;
            nodetype thatValue = thatSerial.item2;
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<nodetype>(comp, thisValue, thatValue))
            {
              thisSeed = thisSerial.item3;
              thatSeed = thatSerial.item3;
              return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<intype>(comp, thisSeed, thatSeed);
            }
            return false;
          }
          return false;
        }
        if (@this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)
        {
          global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel thisParallel = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)@this;
          global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel thatParallel = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)that;
          intype thisSeed = thisParallel.item1;
          intype thatSeed = thatParallel.item1;
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<intype>(comp, thisSeed, thatSeed))
          {
            nodetype thisValue = thisParallel.item2;
            nodetype thatValue = thatParallel.item2;
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<nodetype>(comp, thisValue, thatValue))
            {
              thisSeed = thisParallel.item3;
              thatSeed = thatParallel.item3;
              return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<intype>(comp, thisSeed, thatSeed);
            }
            return false;
          }
          return false;
        }
        // Both values are End, which has no fields, so they are equal.
        return true;
      }
      // Tags differ, for example Serial (0) against End (2).
      return false;
    }

    /// <summary>
    /// Equality used by IEquatable.Equals and the object Equals override. It follows the same
    /// tag-then-fields order as EqualSplitsWith, but compares each field with F#'s
    /// GenericEqualityERIntrinsic, which takes no comparer argument.
    /// </summary>
    internal static bool EqualSplits<intype,nodetype>(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> @this, global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // A null obj is unequal to any instance.
      if (obj != null) {
        int thisTag = @this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End
          ? 2
          : (@this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel ? 1 : 0);
        int objTag = obj is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End
          ? 2
          : (obj is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel ? 1 : 0);
        if (thisTag == objTag)
        {
          if (@this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)
          {
            global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial thisSerial = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)@this;
            global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial objSerial = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)obj;
            intype thisSeed = thisSerial.item1;
            intype objSeed = objSerial.item1;
            // Left seeds are compared first. A mismatch returns false without reading the node
            // values.
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<intype>(thisSeed, objSeed))
            {
              nodetype thisValue = thisSerial.item2;
              nodetype objValue = objSerial.item2;
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<nodetype>(thisValue, objValue))
              {
                thisSeed = thisSerial.item3;
                objSeed = objSerial.item3;
                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<intype>(thisSeed, objSeed);
              }
              return false;
            }
            return false;
          }
          if (@this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)
          {
            global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel thisParallel = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)@this;
            global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel objParallel = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)obj;
            intype thisSeed = thisParallel.item1;
            intype objSeed = objParallel.item1;
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<intype>(thisSeed, objSeed))
            {
              nodetype thisValue = thisParallel.item2;
              nodetype objValue = objParallel.item2;
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<nodetype>(thisValue, objValue))
              {
                thisSeed = thisParallel.item3;
                objSeed = objParallel.item3;
                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<intype>(thisSeed, objSeed);
              }
              return false;
            }
            return false;
          }
          return true;
        }
        return false;
      }
      return false;
    }

    /// <summary>
    /// Grows a tree from a seed. The generator maps each seed to a HowToSplit: Serial or Parallel
    /// gives a node with a left seed, a value and a right seed, and any other case gives Empty.
    /// Every child is unfolded with the same generator, and each child's own split decides whether
    /// its children are built in parallel. A generator that never returns End recurses without
    /// limit.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
    {
      1,
      1
    })]
    public static global::MathsLib.DataStructures.BinaryTree<a> unfold<State,a>(global::Microsoft.FSharp.Core.FSharpFunc<State, global::MathsLib.DataStructures.BinaryTrees.HowToSplit<State, a>> generator, State seed)
    {
      // The generator runs once per node, and on several threads when Parallel splits are
      // returned, so it must tolerate concurrent calls.
      global::MathsLib.DataStructures.BinaryTrees.HowToSplit<State, a> split = generator.Invoke(seed);
      // A Parallel split builds its two subtrees concurrently through Array.Parallel.Map, each
      // with UnfoldClosure re-entering unfold. There is no depth limit here, so every Parallel
      // split the generator returns fans out again.
      if (split is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<State, a>.Parallel)
      {
        global::MathsLib.DataStructures.BinaryTrees.HowToSplit<State, a>.Parallel parallel = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<State, a>.Parallel)split;
        State rightSeed = parallel.item3;
        a value = parallel.item2;
        State leftSeed = parallel.item1;
        // The seed array is left, right, and the result array keeps that order, so array[0]
        // becomes the left subtree.
        global::MathsLib.DataStructures.BinaryTree<a>[] array = global::Microsoft.FSharp.Collections.ArrayModule.Parallel.Map<State, global::MathsLib.DataStructures.BinaryTree<a>>(new global::MathsLib.DataStructures.BinaryTrees.UnfoldClosure<State, a>(generator), new State[2]
        {
          leftSeed,
          rightSeed
        });
        return global::MathsLib.DataStructures.BinaryTree<a>.NewNode(array[0], value, array[1]);
      }
      // A Serial split unfolds the left seed completely before the right one on the current
      // thread.
      if (split is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<State, a>.Serial)
      {
        global::MathsLib.DataStructures.BinaryTrees.HowToSplit<State, a>.Serial serial = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<State, a>.Serial)split;
        State rightSeed = serial.item3;
        a value = serial.item2;
        State leftSeed = serial.item1;
        return global::MathsLib.DataStructures.BinaryTree<a>.NewNode(global::MathsLib.DataStructures.BinaryTrees.unfold<State, a>(generator, leftSeed), value, global::MathsLib.DataStructures.BinaryTrees.unfold<State, a>(generator, rightSeed));
      }
      // End, or any value that is neither Serial nor Parallel, ends the branch with an Empty tree.
      return global::MathsLib.DataStructures.BinaryTree<a>.Empty;
    }

    /// <summary>
    /// Returns the requested subtree of a Node. Asking for a child of a non-Node gives Empty rather
    /// than failing.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
    {
      1,
      1
    })]
    public static global::MathsLib.DataStructures.BinaryTree<a> child<a>(global::MathsLib.DataStructures.BinaryTrees.DirectionChoice direction, global::MathsLib.DataStructures.BinaryTree<a> tree)
    {
      global::MathsLib.DataStructures.BinaryTree<a>.Node node;
      global::MathsLib.DataStructures.BinaryTree<a> result;
      if (tree is global::MathsLib.DataStructures.BinaryTree<a>.Node) {
        node = (global::MathsLib.DataStructures.BinaryTree<a>.Node)tree;
        // Only tag 1 (Right) selects the right subtree. Any other tag selects the left, so Left is
        // the default.
        if (direction.Tag != 1)
        {
          result = node.item1;
        }
        else {
          result = node.item3;
        }
      }
      else {
        // Empty, or any other non-Node, has no children to return.
        result = global::MathsLib.DataStructures.BinaryTree<a>.Empty;
      }
      return result;
    }

    /// <summary>
    /// Folds values along a guided walk. At each Node, downrule picks a child, which is folded
    /// first starting from current. folder then adds the node's value, and seeSecondRule(value,
    /// otherChild, accumulated) decides whether the other child is folded too, continuing from the
    /// accumulated state. With downrule always Left and seeSecondRule always true, this is an
    /// in-order fold (left, node, right). Returning false lets a search skip a subtree.
    /// </summary>
    internal static b FoldDirected<b,a>(global::Microsoft.FSharp.Core.FSharpFunc<a, global::MathsLib.DataStructures.BinaryTrees.DirectionChoice> downrule, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<a, b>> folder, global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTree<a>, global::Microsoft.FSharp.Core.FSharpFunc<b, bool>>> seeSecondRule, global::MathsLib.DataStructures.BinaryTree<a> branch, b current)
    {
      // The loop stands in for recursion into the second child. Moving into the other child reuses
      // this frame, so stack depth grows only along chosen-child paths.
      while (true) {
        global::MathsLib.DataStructures.BinaryTree<a> otherChild;
        // An Empty branch contributes nothing. The state is returned as it was received.
        if (!(branch is global::MathsLib.DataStructures.BinaryTree<a>.Node)) {
          return current;
        }
        global::MathsLib.DataStructures.BinaryTree<a>.Node node = (global::MathsLib.DataStructures.BinaryTree<a>.Node)branch;
        a value = node.item2;
        // downrule sees only the node's value, not its subtrees, when it picks the side to visit
        // first.
        global::MathsLib.DataStructures.BinaryTrees.DirectionChoice directionChoice = downrule.Invoke(value);
        global::MathsLib.DataStructures.BinaryTree<a> chosenChild = global::MathsLib.DataStructures.BinaryTrees.child<a>(directionChoice, branch);
        // The chosen child is folded by a genuine recursive call. Its result is the state carried
        // forward.
        b chosenResult = global::MathsLib.DataStructures.BinaryTrees.FoldDirected<b, a>(downrule, folder, seeSecondRule, chosenChild, current);
        // The node's value is folded in after its chosen subtree and before the other one, which
        // gives the in-order position.
        b accumulated = global::Microsoft.FSharp.Core.FSharpFunc<b, a>.InvokeFast(folder, chosenResult, value);
        // seeSecondRule receives the node value, the unvisited subtree and the state so far. False
        // returns the state without touching that subtree.
        if (!global::Microsoft.FSharp.Core.FSharpFunc<a, global::MathsLib.DataStructures.BinaryTree<a>>.InvokeFast(seeSecondRule, value, global::MathsLib.DataStructures.BinaryTrees.child<a>(global::MathsLib.DataStructures.BinaryTrees.other(directionChoice), branch), accumulated)) {
          return accumulated;
        }
        // The walk continues into the other child with the accumulated state. The loop repeats the
        // same steps on it as a recursive call would.
        otherChild = global::MathsLib.DataStructures.BinaryTrees.child<a>(global::MathsLib.DataStructures.BinaryTrees.other(directionChoice), branch);
        current = accumulated;
        branch = otherChild;
      }
    }

  /// <summary>
  /// Curried (depth, branch) entry point into MapTree that carries the mapping function and
  /// parallel threshold. MapTree partially applies it to a depth to get the function it hands to
  /// Array.Parallel.Map.
  /// </summary>
  [global::System.Serializable]internal sealed class MapTreeClosure<a,b> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::MathsLib.DataStructures.BinaryTree<a>, global::MathsLib.DataStructures.BinaryTree<b>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]internal MapTreeClosure(global::Microsoft.FSharp.Core.FSharpFunc<a, b> f, int parallelToDepth) : base()
    {
      this.Mapper = f;
      this.parallelToDepth = parallelToDepth;
    }

    /// <summary>
    /// Forwards to MapTree with the captured fields, so a child re-entered this way keeps the
    /// caller's f and threshold.
    /// </summary>
    public override global::MathsLib.DataStructures.BinaryTree<b> Invoke(int depth, global::MathsLib.DataStructures.BinaryTree<a> branch)
    {
      return global::MathsLib.DataStructures.BinaryTrees.MapTree<a, b>(Mapper, parallelToDepth, depth, branch);
    }

    public global::Microsoft.FSharp.Core.FSharpFunc<a, b> Mapper;

    public int parallelToDepth;
  }

  /// <summary>
  /// Curried (depth, branch) entry point into FoldTree. It carries combine, the base-case function
  /// and the threshold, so parallel children fold under the same rules as their parent.
  /// </summary>
  [global::System.Serializable]internal sealed class FoldTreeClosure<b,a> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::MathsLib.DataStructures.BinaryTree<b>, a>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]internal FoldTreeClosure(global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<a, a>>> combine, global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTree<b>, global::Microsoft.FSharp.Core.FSharpOption<a>> baseCaseFunction, int parallelToDepth) : base()
    {
      this.combine = combine;
      this.baseCaseFunction = baseCaseFunction;
      this.parallelToDepth = parallelToDepth;
    }

    public override a Invoke(int depth, global::MathsLib.DataStructures.BinaryTree<b> branch)
    {
      return global::MathsLib.DataStructures.BinaryTrees.FoldTree<b, a>(combine, baseCaseFunction, parallelToDepth, depth, branch);
    }

    public global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<a, a>>> combine;

    public global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTree<b>, global::Microsoft.FSharp.Core.FSharpOption<a>> baseCaseFunction;

    public int parallelToDepth;
  }

  /// <summary>
  /// The base-case function used by foldTernary. It maps only the Empty case to Some emptyValue and
  /// every other tree to None, which tells FoldTree to decompose Nodes.
  /// </summary>
  [global::System.Serializable]internal sealed class EmptyValueSelector<a,b> : global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTree<b>, global::Microsoft.FSharp.Core.FSharpOption<a>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]internal EmptyValueSelector(a emptyValue) : base()
    {
      this.emptyValue = emptyValue;
    }

    /// <summary>
    /// The type test is against _Empty specifically. Any tree that is not that case yields None.
    /// </summary>
    public override global::Microsoft.FSharp.Core.FSharpOption<a> Invoke(global::MathsLib.DataStructures.BinaryTree<b> tree)
    {
      if (tree is global::MathsLib.DataStructures.BinaryTree<b>._Empty) {
        return new global::Microsoft.FSharp.Core.FSharpOption<a>(emptyValue);
      }
      return null;
    }

    public a emptyValue;
  }

  /// <summary>
  /// Adapts a binary add into the three-argument combine a fold needs. It sums left, value and
  /// right as add(x, add(y, z)), grouping from the right.
  /// </summary>
  [global::System.Serializable]internal sealed class TernaryAddClosure<a> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<a, a, a, a>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]internal TernaryAddClosure(global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<a, a>> @add) : base()
    {
      this.@add = @add;
    }

    /// <summary>
    /// The right pair is added first. With add as subtraction and x, y, z = 10, 3, 1, the result is
    /// 10 - (3 - 1) = 8, not (10 - 3) - 1 = 6, so a non-associative add sees this grouping.
    /// </summary>
    public override a Invoke(a x, a y, a z)
    {
      a rightSum = @add.Invoke(y).Invoke(z);
      return @add.Invoke(x).Invoke(rightSum);
    }

    public global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<a, a>> @add;
  }

  /// <summary>
  /// The fold function returned by foldBinary. It stores the empty value, the threshold and the
  /// ternary combine, and applies them to each tree it is given.
  /// </summary>
  [global::System.Serializable]internal sealed class TreeFolder<a> : global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTree<a>, a>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]internal TreeFolder(a emptyValue, int parallelToDepth, global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<a, a>>> combine) : base()
    {
      this.emptyValue = emptyValue;
      this.parallelToDepth = parallelToDepth;
      this.combine = combine;
    }

    /// <summary>
    /// Each call folds afresh. The captured fields are only read, so one TreeFolder can be applied
    /// to many trees.
    /// </summary>
    public override a Invoke(global::MathsLib.DataStructures.BinaryTree<a> tree)
    {
      return global::MathsLib.DataStructures.BinaryTrees.foldTernary<a, a>(combine, emptyValue, parallelToDepth, tree);
    }

    public a emptyValue;

    public int parallelToDepth;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<a, global::Microsoft.FSharp.Core.FSharpFunc<a, a>>> combine;
  }

  /// <summary>
  /// Curried (depth, tree) entry point into AccumulateUpwards. It carries zero, f, add3 and the
  /// threshold, so parallel children accumulate with the same functions.
  /// </summary>
  [global::System.Serializable]internal sealed class AccumulateUpwardsClosure<a,b> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::MathsLib.DataStructures.BinaryTree<a>, global::MathsLib.DataStructures.BinaryTree<b>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]internal AccumulateUpwardsClosure(b zero, global::Microsoft.FSharp.Core.FSharpFunc<a, b> f, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>>> add3, int parallelToDepth) : base()
    {
      this.zero = zero;
      this.Mapper = f;
      this.add3 = add3;
      this.parallelToDepth = parallelToDepth;
    }

    public override global::MathsLib.DataStructures.BinaryTree<b> Invoke(int depth, global::MathsLib.DataStructures.BinaryTree<a> tree)
    {
      return global::MathsLib.DataStructures.BinaryTrees.AccumulateUpwards<a, b>(zero, Mapper, add3, parallelToDepth, depth, tree);
    }

    public b zero;

    public global::Microsoft.FSharp.Core.FSharpFunc<a, b> Mapper;

    public global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>>> add3;

    public int parallelToDepth;
  }

  [global::System.Serializable]internal sealed partial class AddCurriedHolder<b> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<b, b, b, b>
  {
    /// <summary>
    /// Holds the binary add given to accumulateUpwards, typed as a three-argument function over b
    /// so it can be passed where accumulateUpwards3 expects add3.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]internal AddCurriedHolder(global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>> @add) : base()
    {
      this.@add = @add;
    }

    public global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>> @add;
  }

  /// <summary>
  /// Converts annotate3's intermediate (option, annotation) pairs into (value, annotation) pairs by
  /// taking the value out of Some. It keeps no state, so one shared Instance serves every call.
  /// </summary>
  [global::System.Serializable]internal sealed class OptionTupleUnwrapper<a,b> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b>, global::System.Tuple<a, b>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]internal OptionTupleUnwrapper() : base()
    {
    }

    public override global::System.Tuple<a, b> Invoke(global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b> op)
    {
      // A None in the first position means the pair never passed through TupleAnnotator, and it
      // raises a plain Exception instead of producing a tuple.
      if (op.Item1 == null) {
        throw new global::System.Exception("this should be imposiible");
      }
      global::Microsoft.FSharp.Core.FSharpOption<a> original = op.Item1;
      return new global::System.Tuple<a, b>(original.Value, op.Item2);
    }

    /// <summary>
    /// Shared stateless instance passed to map by annotate3.
    /// </summary>
    internal static readonly global::MathsLib.DataStructures.BinaryTrees.OptionTupleUnwrapper<a, b> Instance = new global::MathsLib.DataStructures.BinaryTrees.OptionTupleUnwrapper<a, b>();
  }

  /// <summary>
  /// Turns a node value v into the pair (Some v, f v), so the original value travels with its
  /// annotation through accumulation.
  /// </summary>
  [global::System.Serializable]internal sealed class TupleAnnotator<a,b> : global::Microsoft.FSharp.Core.FSharpFunc<a, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]internal TupleAnnotator(global::Microsoft.FSharp.Core.FSharpFunc<a, b> f) : base()
    {
      this.Mapper = f;
    }

    public override global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b> Invoke(a value)
    {
      return new global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b>(new global::Microsoft.FSharp.Core.FSharpOption<a>(value), Mapper.Invoke(value));
    }

    public global::Microsoft.FSharp.Core.FSharpFunc<a, b> Mapper;
  }

  /// <summary>
  /// Three-argument combine for annotate3. It adds the left, centre and right annotations with add3
  /// and keeps only the centre's option, so each node keeps its own original value rather than a
  /// child's.
  /// </summary>
  [global::System.Serializable]internal sealed class TupleCombiner<a,b> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b>, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b>, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b>, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]internal TupleCombiner(global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>>> add3) : base()
    {
      this.add3 = add3;
    }

    /// <summary>
    /// Only Item2 is read from left and right. Their options are dropped, which is why an Empty
    /// child's None never reaches the result.
    /// </summary>
    public override global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b> Invoke(global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b> left, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b> centre, global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b> right)
    {
      b rightAnnotation = right.Item2;
      global::Microsoft.FSharp.Core.FSharpOption<a> centreOption = centre.Item1;
      b centreAnnotation = centre.Item2;
      b leftAnnotation = left.Item2;
      return new global::System.Tuple<global::Microsoft.FSharp.Core.FSharpOption<a>, b>(centreOption, global::Microsoft.FSharp.Core.FSharpFunc<b, b>.InvokeFast(add3, leftAnnotation, centreAnnotation, rightAnnotation));
    }

    public global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>>> add3;
  }

  [global::System.Serializable]internal sealed partial class AddAdapter<b> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<b, b, b, b>
  {
    /// <summary>
    /// Holds a binary add in the same three-argument closure shape as AddCurriedHolder.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]internal AddAdapter(global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>> @add) : base()
    {
      this.@add = @add;
    }

    public global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>> @add;
  }

  [global::System.Serializable]internal sealed partial class AnnotateClosure<a,b> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::MathsLib.DataStructures.BinaryTree<a>, global::MathsLib.DataStructures.BinaryTree<global::System.Tuple<a, b>>>
  {
    /// <summary>
    /// Captures f, zero and add3, the same inputs annotate3 takes, as a curried (depth, tree)
    /// closure producing an annotated tree.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]internal AnnotateClosure(global::Microsoft.FSharp.Core.FSharpFunc<a, b> f, b zero, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>>> add3) : base()
    {
      this.Mapper = f;
      this.zero = zero;
      this.add3 = add3;
    }

    public global::Microsoft.FSharp.Core.FSharpFunc<a, b> Mapper;

    public b zero;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]public global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, global::Microsoft.FSharp.Core.FSharpFunc<b, b>>> add3;
  }

  /// <summary>
  /// The combine step for depth: it ignores the node value and returns one more than the larger of
  /// the two child depths.
  /// </summary>
  [global::System.Serializable]internal sealed class DepthCombiner<a> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, a, int, int>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]internal DepthCombiner() : base()
    {
    }

    /// <summary>
    /// Example: child depths 2 and 3 give 3 + 1 = 4. On a tie leftDepth is kept, which gives the
    /// same number.
    /// </summary>
    public override int Invoke(int leftDepth, a middleValue, int rightDepth)
    {
      int deeper;
      if (leftDepth < rightDepth) {
        deeper = rightDepth;
      }
      else {
        deeper = leftDepth;
      }
      return deeper + 1;
    }

    /// <summary>
    /// Shared stateless instance used by depth.
    /// </summary>
    internal static readonly global::MathsLib.DataStructures.BinaryTrees.DepthCombiner<a> Instance = new global::MathsLib.DataStructures.BinaryTrees.DepthCombiner<a>();
  }

  /// <summary>
  /// Result of an unfold generator for one seed. Serial and Parallel each carry a left seed
  /// (item1), a node value (item2) and a right seed (item3); End says no node. The case chosen
  /// controls whether the two subtrees are unfolded on the current thread or concurrently. Values
  /// are immutable and support structural equality, hashing and ordering, with Serial before
  /// Parallel before End.
  /// </summary>
  [global::System.Serializable]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
  public abstract class HowToSplit<intype,nodetype> : global::System.IEquatable<global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>>, global::System.IComparable, global::System.Collections.IStructuralComparable
  {
    /// <summary>
    /// The constructor is internal, so code outside the assembly creates values only through
    /// NewSerial, NewParallel and End.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<,>))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal HowToSplit()
    {
    }

    /// <summary>
    /// Creates a Serial split; unfold builds the left subtree from item1 and then the right from
    /// item3.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
    public static global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> NewSerial(intype item1, nodetype item2, intype item3)
    {
      return new global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial(item1, item2, item3);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsSerial
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial;
      }
    }

    /// <summary>
    /// Creates a Parallel split; unfold builds the subtrees from item1 and item3 concurrently.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
    public static global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> NewParallel(intype item1, nodetype item2, intype item3)
    {
      return new global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel(item1, item2, item3);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsParallel
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel;
      }
    }

    /// <summary>
    /// Every End is the single cached _unique_End instance, so no allocation happens per call.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public static global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> End
    {
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
      get
      {
        return global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._unique_End;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsEnd
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End;
      }
    }

    /// <summary>
    /// Tag numbers are End 2, Parallel 1, Serial 0. Ordering between different cases is the
    /// difference of these numbers.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        int result;
        if (this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End) {
          result = 2;
        }
        else if (this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel) {
          result = 1;
        }
        else {
          result = 0;
        }
        return result;
      }
    }

    /// <summary>
    /// Text shown by the debugger, using F#'s structured %A formatting.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      return 
        global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")
      ).Invoke(this);
    }

    /// <summary>
    /// Formats the value with F#'s %A structured printing, showing the case name and its fields.
    /// </summary>
    public override string ToString()
    {
      return 
        global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>>("%+A")
      ).Invoke(this);
    }

    /// <summary>
    /// Total ordering: any instance is greater than null, different cases order by tag, and equal
    /// cases fall through to CompareSplits for a field-by-field comparison. Example: a Serial
    /// against End gives 0 - 2 = -2, so Serial sorts first.
    /// </summary>
    public int CompareTo(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> obj)
    {
      if (this != null) {
        if (obj != null) {
          int thisTag = this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End
            ? 2
            : (this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel ? 1 : 0);
          int objTag = obj is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End
            ? 2
            : (obj is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel ? 1 : 0);
          if (thisTag == objTag)
          {
            return global::MathsLib.DataStructures.BinaryTrees.CompareSplits<intype, nodetype>(this, obj, null);
          }
          // Only the sign is meaningful. Parallel against Serial gives 1, End against Serial gives
          // 2.
          return thisTag - objTag;
        }
        // A non-null value sorts after null.
        return 1;
      }
      if (obj != null) {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Casts obj, so a non-HowToSplit argument throws InvalidCastException, while null casts to
    /// null and compares as greater.
    /// </summary>
    public int CompareTo(object obj)
    {
      return CompareTo((global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>)obj);
    }

    /// <summary>
    /// IStructuralComparable form. It orders like CompareTo but passes comp down to
    /// CompareSplitsWith for the field comparisons. Tags and nulls are handled before comp is used.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
      global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> objTemp = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>)obj;
      if (this != null) {
        if (objTemp != null) {
          int thisTag = this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End
            ? 2
            : (this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel ? 1 : 0);
          int objTag = objTemp is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End
            ? 2
            : (objTemp is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel ? 1 : 0);
          if (thisTag == objTag)
          {
            return global::MathsLib.DataStructures.BinaryTrees.CompareSplitsWith<intype, nodetype>(comp, this, objTemp, null);
          }
          return thisTag - objTag;
        }
        return 1;
      }
      if (objTemp != null) {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Hash consistent with structural equality under comp. Serial starts from 0 and Parallel from
    /// 1, so equal fields in different cases usually hash apart. Fields are mixed in the order
    /// item3, item2, item1, each step adding the constant, the field hash and two shifted copies of
    /// the running hash. End hashes to its tag, 2.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
      if (this != null) {
        int hash = 0;
        if (this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial) {
          global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial serial = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial)this;
          intype seed = serial.item3;
          // Each step folds the previous hash into the next through the << 6 and >> 2 terms. The
          // arithmetic wraps on overflow because C# integer arithmetic is unchecked by default.
          hash = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<intype>(comp, seed) + ((hash << 6) + (hash >> 2));
          nodetype value = serial.item2;
          hash = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<nodetype>(comp, value) + ((hash << 6) + (hash >> 2));
          seed = serial.item1;
          hash = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<intype>(comp, seed) + ((hash << 6) + (hash >> 2));
          return hash;
        }
        if (this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel) {
          global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel parallel = (global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel)this;
          // The starting value 1 separates Parallel hashes from Serial hashes built from the same
          // fields.
          hash = 1;
          intype seed = parallel.item3;
          hash = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<intype>(comp, seed) + ((hash << 6) + (hash >> 2));
          nodetype value = parallel.item2;
          hash = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<nodetype>(comp, value) + ((hash << 6) + (hash >> 2));
          seed = parallel.item1;
          hash = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<intype>(comp, seed) + ((hash << 6) + (hash >> 2));
          return hash;
        }
        // Only End reaches here, and its tag, 2, is used as the hash.
        return (this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End
          ? 2
          : (this is global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel ? 1 : 0));
      }
      return 0;
    }

    /// <summary>
    /// Default hash uses F#'s generic equality comparer, so it matches the structural Equals.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// IStructuralEquatable form. An object of another type is unequal, and a matching object is
    /// compared field by field with comp.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
      if (this != null) {
        global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> howToSplit = obj as global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>;
        if (howToSplit != null) {
          return global::MathsLib.DataStructures.BinaryTrees.EqualSplitsWith<intype, nodetype>(this, howToSplit, comp, null);
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Typed equality delegating to EqualSplits, which returns false for a null argument.
    /// </summary>
    public bool Equals(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> obj)
    {
      if (this != null) {
        return global::MathsLib.DataStructures.BinaryTrees.EqualSplits<intype, nodetype>(this, obj, null);
      }
      return obj == null;
    }

    /// <summary>
    /// The `as` cast turns an object of another type, or null, into false before the typed
    /// comparison runs.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> howToSplit = obj as global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>;
      if (howToSplit != null) {
        return Equals(howToSplit);
      }
      return false;
    }

    /// <summary>
    /// Split case whose two subtrees unfold one after the other. Its fields are immutable and
    /// exposed as Item1, Item2 and Item3.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<,>.SerialDebugView))]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Serial : global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>
    {
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<,>))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Serial(intype item1, nodetype item2, intype item3) : base()
      {
        this.item1 = item1;
        this.item2 = item2;
        this.item3 = item3;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
      public intype Item1
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return item1;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
      public nodetype Item2
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return item2;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 2)]
      public intype Item3
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return item3;
        }
      }

      /// <summary>
      /// Left seed, node value and right seed, readonly so a split cannot change after creation.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly intype item1;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly nodetype item2;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly intype item3;
    }

    /// <summary>
    /// Split case whose two subtrees unfold concurrently. Its fields have the same layout and
    /// meaning as Serial's.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<,>.ParallelDebugView))]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Parallel : global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>
    {
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<,>))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Parallel(intype item1, nodetype item2, intype item3) : base()
      {
        this.item1 = item1;
        this.item2 = item2;
        this.item3 = item3;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
      public intype Item1
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return item1;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
      public nodetype Item2
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return item2;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 2)]
      public intype Item3
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return item3;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly intype item1;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly nodetype item2;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly intype item3;
    }

    /// <summary>
    /// Fieldless case meaning no node. Only the cached _unique_End instance is handed out through
    /// End.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<,>.EndDebugView))]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    internal class _End : global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>
    {
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<,>))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal _End() : base()
      {
      }
    }

    /// <summary>
    /// Debugger proxy that shows a Serial's three fields under their Item names.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    internal class SerialDebugView
    {
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<,>))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public SerialDebugView(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial obj) : base()
      {
        _obj = obj;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
      public intype Item1
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return _obj.item1;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
      public nodetype Item2
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return _obj.item2;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 2)]
      public intype Item3
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return _obj.item3;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Serial _obj;
    }

    /// <summary>
    /// Debugger proxy that shows a Parallel's three fields.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    internal class ParallelDebugView
    {
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<,>))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public ParallelDebugView(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel obj) : base()
      {
        _obj = obj;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
      public intype Item1
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return _obj.item1;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
      public nodetype Item2
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return _obj.item2;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 2)]
      public intype Item3
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return _obj.item3;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>.Parallel _obj;
    }

    /// <summary>
    /// Debugger proxy for End, which has no fields to display.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    internal class EndDebugView
    {
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<,>))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public EndDebugView(global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End obj) : base()
      {
        _obj = obj;
      }

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End _obj;
    }

    /// <summary>
    /// Single shared End instance returned by the End property.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype> _unique_End = new global::MathsLib.DataStructures.BinaryTrees.HowToSplit<intype, nodetype>._End();
  }

  /// <summary>
  /// Wraps the generator so Array.Parallel.Map can unfold each seed of a Parallel split into a
  /// subtree.
  /// </summary>
  [global::System.Serializable]internal sealed class UnfoldClosure<State,a> : global::Microsoft.FSharp.Core.FSharpFunc<State, global::MathsLib.DataStructures.BinaryTree<a>>
  {
    [global::System.Diagnostics.DebuggerNonUserCode]internal UnfoldClosure(global::Microsoft.FSharp.Core.FSharpFunc<State, global::MathsLib.DataStructures.BinaryTrees.HowToSplit<State, a>> generator) : base()
    {
      this.generator = generator;
    }

    /// <summary>
    /// Restarts unfold on a child seed with the same generator. The child's own split then decides
    /// serial or parallel construction below it.
    /// </summary>
    public override global::MathsLib.DataStructures.BinaryTree<a> Invoke(State seed)
    {
      return global::MathsLib.DataStructures.BinaryTrees.unfold<State, a>(generator, seed);
    }

    public global::Microsoft.FSharp.Core.FSharpFunc<State, global::MathsLib.DataStructures.BinaryTrees.HowToSplit<State, a>> generator;
  }

  /// <summary>
  /// Two-valued choice of child, Left (tag 0) or Right (tag 1), returned by downrule in
  /// FoldDirected and consumed by child. Both values are cached singletons, and equality, ordering
  /// and hashing all reduce to the tag.
  /// </summary>
  [global::System.Serializable]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
  public sealed class DirectionChoice : global::System.IEquatable<global::MathsLib.DataStructures.BinaryTrees.DirectionChoice>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::MathsLib.DataStructures.BinaryTrees.DirectionChoice>, global::System.IComparable, global::System.Collections.IStructuralComparable
  {
    /// <summary>
    /// Internal constructor; outside the assembly the only values are Left and Right.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::MathsLib.DataStructures.BinaryTrees.DirectionChoice))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal DirectionChoice(int _tag) : base()
    {
      this._tag = _tag;
    }

    /// <summary>
    /// Cached Left instance with tag 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public static global::MathsLib.DataStructures.BinaryTrees.DirectionChoice Left
    {
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
      get
      {
        return global::MathsLib.DataStructures.BinaryTrees.DirectionChoice._unique_Left;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsLeft
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return Tag == 0;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public static global::MathsLib.DataStructures.BinaryTrees.DirectionChoice Right
    {
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      get
      {
        return global::MathsLib.DataStructures.BinaryTrees.DirectionChoice._unique_Right;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsRight
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return Tag == 1;
      }
    }

    /// <summary>
    /// 0 for Left and 1 for Right. child tests only for 1, so every other tag acts as Left.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return _tag;
      }
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      return 
        global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTrees.DirectionChoice, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTrees.DirectionChoice, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")
      ).Invoke(this);
    }

    public override string ToString()
    {
      return 
        global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTrees.DirectionChoice, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::MathsLib.DataStructures.BinaryTrees.DirectionChoice, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::MathsLib.DataStructures.BinaryTrees.DirectionChoice>("%+A")
      ).Invoke(this);
    }

    /// <summary>
    /// Orders by tag, so Left (0) sorts before Right (1): Left against Right gives -1. Any instance
    /// is greater than null.
    /// </summary>
    public int CompareTo(global::MathsLib.DataStructures.BinaryTrees.DirectionChoice obj)
    {
      if (this != null) {
        if (obj != null) {
          int thisTag = _tag;
          int objTag = obj._tag;
          if (thisTag == objTag)
          {
            return 0;
          }
          return thisTag - objTag;
        }
        return 1;
      }
      if (obj != null) {
        return -1;
      }
      return 0;
    }

    public int CompareTo(object obj)
    {
      return CompareTo((global::MathsLib.DataStructures.BinaryTrees.DirectionChoice)obj);
    }

    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
      global::MathsLib.DataStructures.BinaryTrees.DirectionChoice directionChoice = (global::MathsLib.DataStructures.BinaryTrees.DirectionChoice)obj;
      if (this != null) {
        if (directionChoice != null) {
          int thisTag = _tag;
          int objTag = directionChoice._tag;
          if (thisTag == objTag)
          {
            return 0;
          }
          return thisTag - objTag;
        }
        return 1;
      }
      if (directionChoice != null) {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// The tag is the hash, so Left hashes to 0 and Right to 1, consistent with tag-based equality.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
      if (this != null) {
        return _tag;
      }
      return 0;
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Equal exactly when the other object is a DirectionChoice with the same tag. comp is not
    /// consulted because the tag is the only field.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
      if (this != null) {
        global::MathsLib.DataStructures.BinaryTrees.DirectionChoice directionChoice = obj as global::MathsLib.DataStructures.BinaryTrees.DirectionChoice;
        if (directionChoice != null) {
          int thisTag = _tag;
          int objTag = directionChoice._tag;
          return thisTag == objTag;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Typed equality on tags alone. A null argument is unequal to any instance.
    /// </summary>
    public bool Equals(global::MathsLib.DataStructures.BinaryTrees.DirectionChoice obj)
    {
      if (this != null) {
        if (obj != null) {
          int thisTag = _tag;
          int objTag = obj._tag;
          return thisTag == objTag;
        }
        return false;
      }
      return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
      global::MathsLib.DataStructures.BinaryTrees.DirectionChoice directionChoice = obj as global::MathsLib.DataStructures.BinaryTrees.DirectionChoice;
      if (directionChoice != null) {
        return Equals(directionChoice);
      }
      return false;
    }

    /// <summary>
    /// The only state, 0 or 1, set once at construction.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// Left and Right are created once here and reused by the static properties, so reference
    /// equality also holds between equal choices obtained through them.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly global::MathsLib.DataStructures.BinaryTrees.DirectionChoice _unique_Left = new global::MathsLib.DataStructures.BinaryTrees.DirectionChoice(0);

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly global::MathsLib.DataStructures.BinaryTrees.DirectionChoice _unique_Right = new global::MathsLib.DataStructures.BinaryTrees.DirectionChoice(1);
  }
  }
}
