/*
 * Builds immutable binary trees whose internal nodes hold a signpost between two non-empty
 * subtrees, and provides ways to build, annotate, fold and search them. SignPostTree adds an Empty
 * case around NonEmptySignPostTree. DecomposeTree turns either one into a three-way choice (leaf,
 * node with rewrapped children, or empty), and the fold, reannotation, child and search functions
 * all start from that choice. annotateLeafTree and reannotate compute signposts bottom-up from
 * per-leaf annotations joined by a folder, while BuildTreeFromSplits grows a tree top-down from a
 * split-or-leaf function. SearchFoldPath walks down from the root, using downrule on each signpost
 * to choose which child to visit first. The fold and annotation recursions count depth from 0 and
 * pass both children to Array.Parallel.map while depth is at most parallelToDepth.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib.DataStructures {
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class SignPostTrees {
    /// <summary>
    /// Orders two non-empty trees. A leaf (tag 0) sorts before a node (tag 1), two leaves compare
    /// their values with the F# generic comparer, and two nodes compare by left subtree, then
    /// signpost, then right subtree, stopping at the first nonzero result. Both arguments must be
    /// non-null; CompareTo checks that before calling. The unit argument is not read, and callers
    /// pass null.
    /// </summary>
    internal static int CompareNonEmptyTrees<signpost, leaf>(NonEmptySignPostTree<signpost, leaf> @this, NonEmptySignPostTree<signpost, leaf> obj, Unit unitVar) {
      // Only NENode is matched by name, so an NELeaf falls to the default and gets tag 0, the same
      // numbering the Tag property uses.
      int thisTag;
      switch (@this) {
        case NonEmptySignPostTree<signpost, leaf>.NENode _:
          thisTag = 1;
          break;
        default:
          thisTag = 0;
          break;
      }
      int objTag;
      switch (obj) {
        case NonEmptySignPostTree<signpost, leaf>.NENode _:
          objTag = 1;
          break;
        default:
          objTag = 0;
          break;
      }
      // Matching tags mean both trees are the same case, which is what makes the casts below
      // valid.
      if (thisTag == objTag) {
        // This tree is a leaf and the tags matched, so obj is a leaf too and the cast cannot fail.
        if (@this is NonEmptySignPostTree<signpost, leaf>.NELeaf thisLeaf) {
          NonEmptySignPostTree<signpost, leaf>.NELeaf objLeaf = (NonEmptySignPostTree<signpost, leaf>.NELeaf)obj;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          leaf thisValue = thisLeaf.item;
          leaf objValue = objLeaf.item;
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, thisValue, objValue);
        }
        NonEmptySignPostTree<signpost, leaf>.NENode thisNode = (NonEmptySignPostTree<signpost, leaf>.NENode)@this;
        NonEmptySignPostTree<signpost, leaf>.NENode objNode = (NonEmptySignPostTree<signpost, leaf>.NENode)obj;
        IComparer comparer = LanguagePrimitives.GenericComparer;
        NonEmptySignPostTree<signpost, leaf> thisChild = thisNode.item1;
        NonEmptySignPostTree<signpost, leaf> objChild = objNode.item1;
        // The subtree comparison recurses through the child's CompareTo, so the stack depth grows
        // with the height of the trees being compared.
        int leftResult = thisChild.CompareTo(objChild, comparer);
        // Any nonzero result ends the comparison. The two checks return the same value, and only a
        // tie falls through to the signpost.
        if (leftResult < 0) {
          return leftResult;
        }
        if (leftResult > 0) {
          return leftResult;
        }
        comparer = LanguagePrimitives.GenericComparer;
        signpost thisSignpost = thisNode.item2;
        signpost objSignpost = objNode.item2;
        // The signpost is only consulted when the left subtrees compare equal.
        int signpostResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, thisSignpost, objSignpost);
        if (signpostResult < 0) {
          return signpostResult;
        }
        if (signpostResult > 0) {
          return signpostResult;
        }
        comparer = LanguagePrimitives.GenericComparer;
        thisChild = thisNode.item3;
        objChild = objNode.item3;
        // The right subtree decides last, so 0 here means the two trees match in shape, signposts
        // and leaves.
        return thisChild.CompareTo(objChild, comparer);
      }
      // Different cases: the tag difference decides, so a leaf against a node gives 0 - 1 = -1 and
      // a node against a leaf gives 1.
      return thisTag - objTag;
    }

    /// <summary>
    /// Compares two SplitOrLeafValue instances that the caller, CompareTo, has already found to be
    /// the same case. A mismatched pair would fail a cast with InvalidCastException. Both split
    /// cases compare item1, then the signpost item2, then item3, stopping at the first nonzero
    /// result. LeafValue compares its single item. Every field uses the F# generic comparer.
    /// </summary>
    internal static int CompareSplitOrLeafSameTag<intype, signpost, leaf>(SplitOrLeafValue<intype, signpost, leaf> @this, SplitOrLeafValue<intype, signpost, leaf> obj, Unit unitVar) {
      switch (@this) {
        case SplitOrLeafValue<intype, signpost, leaf>.SerialSplit thisSerial: {
          // The cast relies on the precondition that both values have the same tag.
          SplitOrLeafValue<intype, signpost, leaf>.SerialSplit objSerial = (SplitOrLeafValue<intype, signpost, leaf>.SerialSplit)obj;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          intype thisInput = thisSerial.item1;
          intype objInput = objSerial.item1;
          int leftResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, thisInput, objInput);
          if (leftResult < 0) {
            return leftResult;
          }
          if (leftResult > 0) {
            return leftResult;
          }
          // Reached only when item1 ties; the signpost breaks the tie, and item3 is compared last.
          genericComparer = LanguagePrimitives.GenericComparer;
          signpost thisSignpost = thisSerial.item2;
          signpost objSignpost = objSerial.item2;
          int signpostResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, thisSignpost, objSignpost);
          if (signpostResult < 0) {
            return signpostResult;
          }
          if (signpostResult > 0) {
            return signpostResult;
          }
          genericComparer = LanguagePrimitives.GenericComparer;
          thisInput = thisSerial.item3;
          objInput = objSerial.item3;
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, thisInput, objInput);
        }
        // ParallelSplit has the same field layout as SerialSplit and is ordered the same way. Only
        // the case differs, and the caller has already matched that.
        case SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit thisParallel: {
          SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit objParallel = (SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit)obj;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          intype thisLeftInput = thisParallel.item1;
          intype objLeftInput = objParallel.item1;
          int leftResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, thisLeftInput, objLeftInput);
          if (leftResult < 0) {
            return leftResult;
          }
          if (leftResult > 0) {
            return leftResult;
          }
          genericComparer = LanguagePrimitives.GenericComparer;
          signpost thisSignpost = thisParallel.item2;
          signpost objSignpost = objParallel.item2;
          int signpostResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, thisSignpost, objSignpost);
          if (signpostResult < 0) {
            return signpostResult;
          }
          if (signpostResult > 0) {
            return signpostResult;
          }
          genericComparer = LanguagePrimitives.GenericComparer;
          intype thisRightInput = thisParallel.item3;
          intype objRightInput = objParallel.item3;
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, thisRightInput, objRightInput);
        }
        // A value that is neither split case is treated as LeafValue; the cast throws if that does
        // not hold.
        default: {
          SplitOrLeafValue<intype, signpost, leaf>.LeafValue objLeaf = (SplitOrLeafValue<intype, signpost, leaf>.LeafValue)obj;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          leaf thisValue = ((SplitOrLeafValue<intype, signpost, leaf>.LeafValue)@this).item;
          leaf objValue = objLeaf.item;
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, thisValue, objValue);
        }
      }
    }

    /// <summary>
    /// Same field order and tie-breaking as CompareSplitOrLeafSameTag, but every field comparison
    /// uses the caller's IComparer, as IStructuralComparable.CompareTo expects. The precondition is
    /// again that both values are the same case.
    /// </summary>
    internal static int CompareSplitOrLeafWithComparer<intype, signpost, leaf>(IComparer comp, SplitOrLeafValue<intype, signpost, leaf> @this, SplitOrLeafValue<intype, signpost, leaf> obj, Unit unitVar) {
      switch (@this) {
        case SplitOrLeafValue<intype, signpost, leaf>.SerialSplit thisSerial: {
          SplitOrLeafValue<intype, signpost, leaf>.SerialSplit objSerial = (SplitOrLeafValue<intype, signpost, leaf>.SerialSplit)obj;
          intype thisInput = thisSerial.item1;
          intype objInput = objSerial.item1;
          int leftResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisInput, objInput);
          if (leftResult < 0) {
            return leftResult;
          }
          if (leftResult > 0) {
            return leftResult;
          }
          signpost thisSignpost = thisSerial.item2;
          signpost objSignpost = objSerial.item2;
          int signpostResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisSignpost, objSignpost);
          if (signpostResult < 0) {
            return signpostResult;
          }
          if (signpostResult > 0) {
            return signpostResult;
          }
          thisInput = thisSerial.item3;
          objInput = objSerial.item3;
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisInput, objInput);
        }
        case SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit thisParallel: {
          SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit objParallel = (SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit)obj;
          intype thisInput = thisParallel.item1;
          intype objInput = objParallel.item1;
          int leftResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisInput, objInput);
          if (leftResult < 0) {
            return leftResult;
          }
          if (leftResult > 0) {
            return leftResult;
          }
          signpost thisSignpost = thisParallel.item2;
          signpost objSignpost = objParallel.item2;
          int signpostResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisSignpost, objSignpost);
          if (signpostResult < 0) {
            return signpostResult;
          }
          if (signpostResult > 0) {
            return signpostResult;
          }
          thisInput = thisParallel.item3;
          objInput = objParallel.item3;
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisInput, objInput);
        }
        default: {
          SplitOrLeafValue<intype, signpost, leaf>.LeafValue objLeaf = (SplitOrLeafValue<intype, signpost, leaf>.LeafValue)obj;
          leaf thisValue = ((SplitOrLeafValue<intype, signpost, leaf>.LeafValue)@this).item;
          leaf objValue = objLeaf.item;
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisValue, objValue);
        }
      }
    }

    /// <summary>
    /// Seeds the running hash with the case tag (0 serial, 1 parallel, 2 leaf), so equal fields in
    /// different cases start from different values. It then mixes in each field's hash, taken with
    /// the supplied comparer, as hash = constant + (fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt;
    /// 2)). The int arithmetic wraps on overflow in C#'s default unchecked context.
    /// </summary>
    internal static int HashSplitOrLeaf<intype, signpost, leaf>(IEqualityComparer comp, SplitOrLeafValue<intype, signpost, leaf> @this, Unit unitVar) {
      int hash = 0;
      switch (@this) {
        case SplitOrLeafValue<intype, signpost, leaf>.SerialSplit serialSplit: {
          hash = 0;
          // Fields are mixed item3 first, then item2, then item1. Each step shifts the running
          // hash, so the order affects the result.
          intype input = serialSplit.item3;
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, input) + ((hash << 6) + (hash >> 2)));
          signpost signpostValue = serialSplit.item2;
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, signpostValue) + ((hash << 6) + (hash >> 2)));
          input = serialSplit.item1;
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, input) + ((hash << 6) + (hash >> 2)));
          return hash;
        }
        case SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit parallelSplit: {
          hash = 1;
          intype input = parallelSplit.item3;
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, input) + ((hash << 6) + (hash >> 2)));
          signpost signpostValue = parallelSplit.item2;
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, signpostValue) + ((hash << 6) + (hash >> 2)));
          input = parallelSplit.item1;
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, input) + ((hash << 6) + (hash >> 2)));
          return hash;
        }
        default: {
          SplitOrLeafValue<intype, signpost, leaf>.LeafValue leafValue = (SplitOrLeafValue<intype, signpost, leaf>.LeafValue)@this;
          hash = 2;
          leaf value = leafValue.item;
          // Example: a leaf whose value hashes to 5 starts from 2, giving constant + (5 + (2 << 6)
          // + (2 >> 2)) = constant + (5 + 128 + 0) = constant + 133.
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, value) + ((hash << 6) + (hash >> 2)));
          return hash;
        }
      }
    }

    /// <summary>
    /// Checks field-by-field equality for two values of the same case, using the supplied
    /// IEqualityComparer. Equals(object, IEqualityComparer) compares the tags before calling, so
    /// the casts here assume matching cases. The checks short-circuit: the signpost is only
    /// compared when item1 matches, and item3 only when both earlier fields match.
    /// </summary>
    internal static bool EqualSplitOrLeafWithComparer<intype, signpost, leaf>(SplitOrLeafValue<intype, signpost, leaf> @this, SplitOrLeafValue<intype, signpost, leaf> that, IEqualityComparer comp, Unit unitVar) {
      switch (@this) {
        case SplitOrLeafValue<intype, signpost, leaf>.SerialSplit thisSerial: {
          SplitOrLeafValue<intype, signpost, leaf>.SerialSplit thatSerial = (SplitOrLeafValue<intype, signpost, leaf>.SerialSplit)that;
          intype thisInput = thisSerial.item1;
          intype thatInput = thatSerial.item1;
          if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisInput, thatInput)) {
            signpost thisSignpost = thisSerial.item2;
            signpost thatSignpost = thatSerial.item2;
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisSignpost, thatSignpost)) {
              thisInput = thisSerial.item3;
              thatInput = thatSerial.item3;
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisInput, thatInput);
            }
            return false;
          }
          return false;
        }
        case SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit thisParallel: {
          SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit thatParallel = (SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit)that;
          intype thisInput = thisParallel.item1;
          intype thatInput = thatParallel.item1;
          if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisInput, thatInput)) {
            signpost thisSignpost = thisParallel.item2;
            signpost thatSignpost = thatParallel.item2;
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisSignpost, thatSignpost)) {
              thisInput = thisParallel.item3;
              thatInput = thatParallel.item3;
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisInput, thatInput);
            }
            return false;
          }
          return false;
        }
        // Neither split case, so both values are taken as LeafValue and only their items are
        // compared.
        default: {
          SplitOrLeafValue<intype, signpost, leaf>.LeafValue thisLeaf = (SplitOrLeafValue<intype, signpost, leaf>.LeafValue)@this;
          SplitOrLeafValue<intype, signpost, leaf>.LeafValue thatLeaf = (SplitOrLeafValue<intype, signpost, leaf>.LeafValue)that;
          leaf thisValue = thisLeaf.item;
          leaf thatValue = thatLeaf.item;
          return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisValue, thatValue);
        }
      }
    }

    /// <summary>
    /// Unlike the comparer version, this checks the tags itself and returns false for different
    /// cases instead of relying on the caller. Fields are compared with GenericEqualityERIntrinsic,
    /// the equivalence-relation form of F# equality, under which a floating-point NaN equals
    /// itself, so Equals stays reflexive.
    /// </summary>
    internal static bool EqualSplitOrLeaf<intype, signpost, leaf>(SplitOrLeafValue<intype, signpost, leaf> @this, SplitOrLeafValue<intype, signpost, leaf> obj, Unit unitVar) {
      int thisTag;
      // Same numbering as the Tag property: LeafValue 2, ParallelSplit 1, anything else
      // (SerialSplit) 0.
      switch (@this) {
        case SplitOrLeafValue<intype, signpost, leaf>.LeafValue _:
          thisTag = 2;
          break;
        case SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit _:
          thisTag = 1;
          break;
        default:
          thisTag = 0;
          break;
      }
      int objTag;
      switch (obj) {
        case SplitOrLeafValue<intype, signpost, leaf>.LeafValue _:
          objTag = 2;
          break;
        case SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit _:
          objTag = 1;
          break;
        default:
          objTag = 0;
          break;
      }
      if (thisTag == objTag) {
        switch (@this) {
          case SplitOrLeafValue<intype, signpost, leaf>.SerialSplit thisSerial: {
            SplitOrLeafValue<intype, signpost, leaf>.SerialSplit objSerial = (SplitOrLeafValue<intype, signpost, leaf>.SerialSplit)obj;
            intype thisInput = thisSerial.item1;
            intype objInput = objSerial.item1;
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisInput, objInput)) {
              signpost thisSignpost = thisSerial.item2;
              signpost objSignpost = objSerial.item2;
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisSignpost, objSignpost)) {
                thisInput = thisSerial.item3;
                objInput = objSerial.item3;
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisInput, objInput);
              }
              return false;
            }
            return false;
          }
          case SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit thisParallel: {
            SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit objParallel = (SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit)obj;
            intype thisInput = thisParallel.item1;
            intype objInput = objParallel.item1;
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisInput, objInput)) {
              signpost thisSignpost = thisParallel.item2;
              signpost objSignpost = objParallel.item2;
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisSignpost, objSignpost)) {
                thisInput = thisParallel.item3;
                objInput = objParallel.item3;
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisInput, objInput);
              }
              return false;
            }
            return false;
          }
          default: {
            SplitOrLeafValue<intype, signpost, leaf>.LeafValue thisLeaf = (SplitOrLeafValue<intype, signpost, leaf>.LeafValue)@this;
            SplitOrLeafValue<intype, signpost, leaf>.LeafValue objLeaf = (SplitOrLeafValue<intype, signpost, leaf>.LeafValue)obj;
            leaf thisValue = thisLeaf.item;
            leaf objValue = objLeaf.item;
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisValue, objValue);
          }
        }
      }
      // Different cases are never equal, whatever their fields hold.
      return false;
    }

    /// <summary>
    /// Splits any SignPostTree into one of three choices. Choice1Of3 holds the leaf value.
    /// Choice2Of3 holds (left, signpost, right), with each child rewrapped as a new NonEmpty
    /// SignPostTree. Choice3Of3 stands for Empty. Because node children are always non-empty, a
    /// caller that recurses on Choice2Of3 children never meets Empty below the tree it started
    /// with. Each node decomposition allocates two new wrappers.
    /// </summary>
    [SpecialName]
    public static FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit> DecomposeTree<signpost, leaf>(SignPostTree<signpost, leaf> tree) {
      // Any tree that is not NonEmpty, including a null reference, falls through to Choice3Of3.
      if (tree is SignPostTree<signpost, leaf>.NonEmpty nonEmpty) {
        if (nonEmpty.item is NonEmptySignPostTree<signpost, leaf>.NENode node) {
          signpost signpostValue = node.item2;
          NonEmptySignPostTree<signpost, leaf> right = node.item3;
          NonEmptySignPostTree<signpost, leaf> left = node.item1;
          return FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit>.NewChoice2Of3(new Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>(SignPostTree<signpost, leaf>.NewNonEmpty(left), signpostValue, SignPostTree<signpost, leaf>.NewNonEmpty(right)));
        }
        // A non-node inner tree is taken as NELeaf; the cast throws if that does not hold.
        leaf leafValue = ((NonEmptySignPostTree<signpost, leaf>.NELeaf)nonEmpty.item).item;
        return FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit>.NewChoice1Of3(leafValue);
      }
      // The unit payload is null, which is how F# represents the unit value () in .NET.
      return FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit>.NewChoice3Of3(null);
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract partial class NonEmptySignPostTree<signpost, leaf> : IEquatable<NonEmptySignPostTree<signpost, leaf>>, IStructuralEquatable, IComparable<NonEmptySignPostTree<signpost, leaf>>, IComparable, IStructuralComparable {
      /// <summary>
      /// NELeaf is the single-value case of NonEmptySignPostTree, and NENode below is the other.
      /// Since a node needs two non-empty subtrees, every instance contains at least one leaf.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(SignPostTrees.NonEmptySignPostTree<,>.NELeafDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class NELeaf : NonEmptySignPostTree<signpost, leaf> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly leaf item;

        [DebuggerNonUserCode]
        internal NELeaf(leaf item) {
          this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public leaf Item {
          [DebuggerNonUserCode]
          get {
            return item;
          }
        }
      }

      /// <summary>
      /// In NENode, item1 is the left subtree, item2 the signpost and item3 the right subtree.
      /// Comparison, hashing, DecomposeTree and child all rely on that order.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(SignPostTrees.NonEmptySignPostTree<,>.NENodeDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class NENode : NonEmptySignPostTree<signpost, leaf> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly NonEmptySignPostTree<signpost, leaf> item1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly signpost item2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly NonEmptySignPostTree<signpost, leaf> item3;

        /// <summary>
        /// Nodes are created through NewNENode. The child type has no empty case, so a node cannot
        /// be given an Empty subtree.
        /// </summary>
        [DebuggerNonUserCode]
        internal NENode(NonEmptySignPostTree<signpost, leaf> item1, signpost item2, NonEmptySignPostTree<signpost, leaf> item3) {
          this.item1 = item1;
          this.item2 = item2;
          this.item3 = item3;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public NonEmptySignPostTree<signpost, leaf> Item1 {
          [DebuggerNonUserCode]
          get {
            return item1;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        public signpost Item2 {
          [DebuggerNonUserCode]
          get {
            return item2;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        [DebuggerNonUserCode]
        public NonEmptySignPostTree<signpost, leaf> Item3 {
          [DebuggerNonUserCode]
          get {
            return item3;
          }
        }
      }

      /// <summary>
      /// Debugger proxy named by DebuggerTypeProxy on NELeaf. It exposes the hidden item field as
      /// Item, so the debugger shows the leaf value.
      /// </summary>
      [SpecialName]
      internal class NELeafDebugView {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal NELeaf _obj;

        [DebuggerNonUserCode]
        public NELeafDebugView(NELeaf obj) {
          _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public leaf Item => _obj.item;
      }

      /// <summary>
      /// Debugger proxy for NENode. It shows the hidden left subtree, signpost and right subtree as
      /// Item1, Item2 and Item3.
      /// </summary>
      [SpecialName]
      internal class NENodeDebugView {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal NENode _obj;

        [DebuggerNonUserCode]
        public NENodeDebugView(NENode obj) {
          _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public NonEmptySignPostTree<signpost, leaf> Item1 => _obj.item1;

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        public signpost Item2 => _obj.item2;

        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        [DebuggerNonUserCode]
        public NonEmptySignPostTree<signpost, leaf> Item3 => _obj.item3;
      }

      /// <summary>
      /// The base constructor is internal, so code outside the assembly cannot add new cases by
      /// deriving from the class.
      /// </summary>
      [DebuggerNonUserCode]
      internal NonEmptySignPostTree() {
      }

      /// <summary>
      /// Factory for the leaf case; it wraps the value without checking it.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      public static NonEmptySignPostTree<signpost, leaf> NewNELeaf(leaf item) {
        return new NELeaf(item);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsNELeaf {
        [DebuggerNonUserCode]
        get {
          return this is NELeaf;
        }
      }

      /// <summary>
      /// Factory for the node case. It does no checks on its arguments; makenode is the entry point
      /// that rejects Empty children before building through here.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      public static NonEmptySignPostTree<signpost, leaf> NewNENode(NonEmptySignPostTree<signpost, leaf> item1, signpost item2, NonEmptySignPostTree<signpost, leaf> item3) {
        return new NENode(item1, item2, item3);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsNENode {
        [DebuggerNonUserCode]
        get {
          return this is NENode;
        }
      }

      /// <summary>
      /// 0 for NELeaf and 1 for NENode. CompareNonEmptyTrees uses the same numbering, so a leaf
      /// sorts before any node.
      /// </summary>
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Tag {
        [DebuggerNonUserCode]
        get {
          int result = 0;
          if (this is NENode) {
            result = 1;
          }
          return result;
        }
      }

      /// <summary>
      /// Text shown by the DebuggerDisplay attribute, produced by F# structured printing with the
      /// %+0.8A format.
      /// </summary>
      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NonEmptySignPostTree<signpost, leaf>, string>>(new PrintfFormat<FSharpFunc<NonEmptySignPostTree<signpost, leaf>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      /// <summary>
      /// Formats the whole value with F# structured printing (%+A), showing the union cases and
      /// their fields.
      /// </summary>
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NonEmptySignPostTree<signpost, leaf>, string>>(new PrintfFormat<FSharpFunc<NonEmptySignPostTree<signpost, leaf>, string>, Unit, string, string, NonEmptySignPostTree<signpost, leaf>>("%+A")).Invoke(this);
      }

      /// <summary>
      /// A null argument sorts before this tree and gets a result of 1. Otherwise
      /// CompareNonEmptyTrees decides by case first, then fields.
      /// </summary>
      public int CompareTo(NonEmptySignPostTree<signpost, leaf> obj) {
        if (this != null) {
          if (obj != null) {
            return CompareNonEmptyTrees(this, obj, null);
          }
          return 1;
        }
        if (obj != null) {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// The cast throws InvalidCastException for an object that is not a NonEmptySignPostTree with
      /// the same type arguments. A null object casts to null and gives 1.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((NonEmptySignPostTree<signpost, leaf>)obj);
      }

      /// <summary>
      /// A leaf seeds 0 and mixes in the leaf value's hash. A node seeds 1 and mixes in the right
      /// subtree hash, then the signpost, then the left subtree hash, each as hash = constant + (h
      /// + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)). The subtree hashes recurse, so the stack depth
      /// equals the tree height.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        if (this != null) {
          int hash = 0;
          if (this is NELeaf thisLeaf) {
            hash = 0;
            leaf leafValue = thisLeaf.item;
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, leafValue) + ((hash << 6) + (hash >> 2)));
            return hash;
          }
          NENode thisNode = (NENode)this;
          hash = 1;
          // With hash = 1, (1 << 6) + (1 >> 2) = 64, so this first step gives constant +
          // (rightHash + 64).
          hash = -1640531527 + (thisNode.item3.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          signpost signpostValue = thisNode.item2;
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, signpostValue) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (thisNode.item1.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          return hash;
        }
        return 0;
      }

      /// <summary>
      /// Uses F#'s generic equality comparer so that the hash agrees with structural Equals.
      /// </summary>
      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Null or any non-tree object gives false; otherwise the typed Equals overload decides.
      /// </summary>
      public sealed override bool Equals(object obj) {
        if (!(obj is NonEmptySignPostTree<signpost, leaf> nonEmptySignPostTree)) {
          return false;
        }
        return Equals(nonEmptySignPostTree);
      }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class SignPostTree<signpost, leaf> : IEquatable<SignPostTree<signpost, leaf>>, IStructuralEquatable, IComparable<SignPostTree<signpost, leaf>>, IComparable, IStructuralComparable {
      /// <summary>
      /// _Empty is the case of SignPostTree that carries no data. It is created once, for
      /// _unique_Empty, and callers reach it through the Empty property.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(SignPostTrees.SignPostTree<,>.EmptyDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class _Empty : SignPostTree<signpost, leaf> {
        [DebuggerNonUserCode]
        internal _Empty() {
        }
      }

      /// <summary>
      /// NonEmpty wraps a NonEmptySignPostTree. Keeping emptiness at this outer level is what lets
      /// NENode children be guaranteed non-empty.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(SignPostTrees.SignPostTree<,>.NonEmptyDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class NonEmpty : SignPostTree<signpost, leaf> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly NonEmptySignPostTree<signpost, leaf> item;

        [DebuggerNonUserCode]
        internal NonEmpty(NonEmptySignPostTree<signpost, leaf> item) {
          this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public NonEmptySignPostTree<signpost, leaf> Item {
          [DebuggerNonUserCode]
          get {
            return item;
          }
        }
      }

      /// <summary>
      /// Debugger proxy for _Empty; it has nothing to show because the case holds no fields.
      /// </summary>
      [SpecialName]
      internal class EmptyDebugView {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal _Empty _obj;

        [DebuggerNonUserCode]
        public EmptyDebugView(_Empty obj) {
          _obj = obj;
        }
      }

      /// <summary>
      /// Debugger proxy for NonEmpty; it exposes the wrapped tree as Item.
      /// </summary>
      [SpecialName]
      internal class NonEmptyDebugView {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal NonEmpty _obj;

        [DebuggerNonUserCode]
        public NonEmptyDebugView(NonEmpty obj) {
          _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public NonEmptySignPostTree<signpost, leaf> Item => _obj.item;
      }

      /// <summary>
      /// The one shared _Empty instance, returned by every read of Empty.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly SignPostTree<signpost, leaf> _unique_Empty = new _Empty();

      /// <summary>
      /// Each read returns the same instance, but IsEmpty, Tag and the comparisons test the case by
      /// type, not by reference.
      /// </summary>
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static SignPostTree<signpost, leaf> Empty {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        get {
          return _unique_Empty;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsEmpty {
        [DebuggerNonUserCode]
        get {
          return this is _Empty;
        }
      }

      /// <summary>
      /// Wraps the inner tree as it is, with no check for null.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      public static SignPostTree<signpost, leaf> NewNonEmpty(NonEmptySignPostTree<signpost, leaf> item) {
        return new NonEmpty(item);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsNonEmpty {
        [DebuggerNonUserCode]
        get {
          return this is NonEmpty;
        }
      }

      /// <summary>
      /// 0 for Empty and 1 for NonEmpty. The same numbers decide CompareTo between different cases,
      /// so Empty sorts first.
      /// </summary>
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Tag {
        [DebuggerNonUserCode]
        get {
          int result = 0;
          if (this is NonEmpty) {
            result = 1;
          }
          return result;
        }
      }

      [DebuggerNonUserCode]
      internal SignPostTree() {
      }

      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SignPostTree<signpost, leaf>, string>>(new PrintfFormat<FSharpFunc<SignPostTree<signpost, leaf>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SignPostTree<signpost, leaf>, string>>(new PrintfFormat<FSharpFunc<SignPostTree<signpost, leaf>, string>, Unit, string, string, SignPostTree<signpost, leaf>>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Null sorts before any tree. Empty sorts before NonEmpty, because 0 - 1 = -1. Two Empty
      /// trees compare 0. Two NonEmpty trees compare their inner trees structurally using the F#
      /// generic comparer.
      /// </summary>
      public int CompareTo(SignPostTree<signpost, leaf> obj) {
        if (this != null) {
          if (obj != null) {
            int thisTag;
            switch (this) {
              case NonEmpty _:
                thisTag = 1;
                break;
              default:
                thisTag = 0;
                break;
            }
            int objTag;
            switch (obj) {
              case NonEmpty _:
                objTag = 1;
                break;
              default:
                objTag = 0;
                break;
            }
            if (thisTag == objTag) {
              if (this is NonEmpty thisNonEmpty) {
                NonEmpty objNonEmpty = (NonEmpty)obj;
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                NonEmptySignPostTree<signpost, leaf> thisTree = thisNonEmpty.item;
                NonEmptySignPostTree<signpost, leaf> objTree = objNonEmpty.item;
                return thisTree.CompareTo(objTree, genericComparer);
              }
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

      /// <summary>
      /// The cast throws InvalidCastException for an object of another type. Null is passed through
      /// and gives 1.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((SignPostTree<signpost, leaf>)obj);
      }

      /// <summary>
      /// Works like the typed CompareTo, but passes the caller's comparer into the inner tree
      /// comparison. The cast throws for objects that are not a SignPostTree.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        SignPostTree<signpost, leaf> other = (SignPostTree<signpost, leaf>)obj;
        if (this != null) {
          if (other != null) {
            int thisTag;
            switch (this) {
              case NonEmpty _:
                thisTag = 1;
                break;
              default:
                thisTag = 0;
                break;
            }
            int objTag;
            switch (other) {
              case NonEmpty _:
                objTag = 1;
                break;
              default:
                objTag = 0;
                break;
            }
            if (thisTag == objTag) {
              if (this is NonEmpty thisNonEmpty) {
                NonEmpty otherNonEmpty = (NonEmpty)other;
                NonEmptySignPostTree<signpost, leaf> thisTree = thisNonEmpty.item;
                NonEmptySignPostTree<signpost, leaf> otherTree = otherNonEmpty.item;
                return thisTree.CompareTo(otherTree, comp);
              }
              return 0;
            }
            return thisTag - objTag;
          }
          return 1;
        }
        if (other != null) {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// A NonEmpty tree seeds 1 and mixes in the inner tree's hash, giving constant + (innerHash +
      /// 64). An Empty tree falls through and returns 0.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        if (this != null) {
          int hash = 0;
          if (this is NonEmpty nonEmpty) {
            hash = 1;
            hash = -1640531527 + (nonEmpty.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
          }
          // Only Empty reaches this switch, since NonEmpty returned above, so the result here is
          // 0.
          switch (this) {
            case NonEmpty _:
              return 1;
            default:
              return 0;
          }
        }
        return 0;
      }

      /// <summary>
      /// Uses F#'s generic equality comparer so that the hash agrees with structural Equals.
      /// </summary>
      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Null or a non-SignPostTree object gives false; otherwise the typed Equals decides.
      /// </summary>
      public sealed override bool Equals(object obj) {
        if (!(obj is SignPostTree<signpost, leaf> signPostTree)) {
          return false;
        }
        return Equals(signPostTree);
      }

      /// <summary>
      /// Returns false for objects that are not a SignPostTree and for trees of different cases.
      /// Two Empty trees are equal. Two NonEmpty trees are equal when their inner trees are equal
      /// under comp.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) {
        if (this != null) {
          if (!(obj is SignPostTree<signpost, leaf> signPostTree)) {
            return false;
          }
          int thisTag;
          switch (this) {
            case NonEmpty _:
              thisTag = 1;
              break;
            default:
              thisTag = 0;
              break;
          }
          int objTag;
          switch (signPostTree) {
            case NonEmpty _:
              objTag = 1;
              break;
            default:
              objTag = 0;
              break;
          }
          if (thisTag == objTag) {
            if (this is NonEmpty thisNonEmpty) {
              NonEmpty objNonEmpty = (NonEmpty)signPostTree;
              return thisNonEmpty.item.Equals(objNonEmpty.item, comp);
            }
            return true;
          }
          return false;
        }
        return obj == null;
      }

      /// <summary>
      /// A null argument gives false. Two Empty trees are equal, and two NonEmpty trees defer to
      /// the inner tree's typed Equals.
      /// </summary>
      public bool Equals(SignPostTree<signpost, leaf> obj) {
        if (this != null) {
          if (obj != null) {
            int thisTag;
            switch (this) {
              case NonEmpty _:
                thisTag = 1;
                break;
              default:
                thisTag = 0;
                break;
            }
            int objTag;
            switch (obj) {
              case NonEmpty _:
                objTag = 1;
                break;
              default:
                objTag = 0;
                break;
            }
            if (thisTag == objTag) {
              if (this is NonEmpty thisNonEmpty) {
                NonEmpty objNonEmpty = (NonEmpty)obj;
                NonEmptySignPostTree<signpost, leaf> thisTree = thisNonEmpty.item;
                NonEmptySignPostTree<signpost, leaf> objTree = objNonEmpty.item;
                return thisTree.Equals(objTree);
              }
              return true;
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }
    }

    /// <summary>
    /// Direction to a child, stored as an int tag in one sealed class: Left is 0 and Right is 1.
    /// child maps tag 1 to the right subtree and any other tag to the left. SearchFoldPath gets a
    /// direction from downrule for each signpost it meets.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class DirectionChoice : IEquatable<DirectionChoice>, IStructuralEquatable, IComparable<DirectionChoice>, IComparable, IStructuralComparable {
      /// <summary>
      /// The only state of a DirectionChoice. Equality, ordering and hashing all go by this tag.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;

      /// <summary>
      /// Left and Right return these cached instances. Because the members compare tags, any
      /// instance with the same tag behaves the same, even if it is a different object.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly DirectionChoice _unique_Left = new DirectionChoice(0);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly DirectionChoice _unique_Right = new DirectionChoice(1);

      [DebuggerNonUserCode]
      internal DirectionChoice(int _tag) {
        this._tag = _tag;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static DirectionChoice Left {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        get {
          return _unique_Left;
        }
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      public bool IsLeft => Tag == 0;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      public static DirectionChoice Right {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        get {
          return _unique_Right;
        }
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      public bool IsRight => Tag == 1;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      public int Tag {
        [DebuggerNonUserCode]
        get {
          return _tag;
        }
      }

      [DebuggerNonUserCode]
      [SpecialName]
      internal object __DebugDisplay() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DirectionChoice, string>>(new PrintfFormat<FSharpFunc<DirectionChoice, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DirectionChoice, string>>(new PrintfFormat<FSharpFunc<DirectionChoice, string>, Unit, string, string, DirectionChoice>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Left sorts before Right, because 0 - 1 = -1; a null argument sorts first and gives 1.
      /// </summary>
      public int CompareTo(DirectionChoice obj) {
        if (this != null) {
          if (obj != null) {
            int thisTag = _tag;
            int objTag = obj._tag;
            if (thisTag == objTag) {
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

      public int CompareTo(object obj) {
        return CompareTo((DirectionChoice)obj);
      }

      /// <summary>
      /// The comparer is not used; the two int tags decide, exactly as in the typed CompareTo. The
      /// cast throws for objects that are not a DirectionChoice.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        DirectionChoice directionChoice = (DirectionChoice)obj;
        if (this != null) {
          if (directionChoice != null) {
            int thisTag = _tag;
            int objTag = directionChoice._tag;
            if (thisTag == objTag) {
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
      /// The hash is the tag itself, so Left hashes to 0 and Right to 1.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        if (this != null) {
          return _tag;
        }
        return 0;
      }

      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// The comparer is not consulted, because only the int tags are compared. Objects that are
      /// not a DirectionChoice give false.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) {
        if (this != null) {
          if (!(obj is DirectionChoice directionChoice)) {
            return false;
          }
          int thisTag = _tag;
          int objTag = directionChoice._tag;
          return thisTag == objTag;
        }
        return obj == null;
      }

      public bool Equals(DirectionChoice obj) {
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

      public sealed override bool Equals(object obj) {
        if (!(obj is DirectionChoice directionChoice)) {
          return false;
        }
        return Equals(directionChoice);
      }
    }

    /// <summary>
    /// What a split function returns for one input in BuildTreeFromSplits. SerialSplit(left input,
    /// signpost, right input) builds both sides one after the other. ParallelSplit has the same
    /// fields and builds the two sides through Array.Parallel.map. LeafValue stops the recursion
    /// with a leaf. Leaves have type leaf, while split inputs have type intype.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class SplitOrLeafValue<intype, signpost, leaf> : IEquatable<SplitOrLeafValue<intype, signpost, leaf>>, IStructuralEquatable, IComparable<SplitOrLeafValue<intype, signpost, leaf>>, IComparable, IStructuralComparable {
      /// <summary>
      /// BuildTreeFromSplits builds item1 into the left subtree and item3 into the right subtree,
      /// and item2 becomes the node's signpost.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(SignPostTrees.SplitOrLeafValue<,,>.SerialSplitDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class SerialSplit : SplitOrLeafValue<intype, signpost, leaf> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly intype item1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly signpost item2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly intype item3;

        [DebuggerNonUserCode]
        internal SerialSplit(intype item1, signpost item2, intype item3) {
          this.item1 = item1;
          this.item2 = item2;
          this.item3 = item3;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public intype Item1 {
          [DebuggerNonUserCode]
          get {
            return item1;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        [DebuggerNonUserCode]
        public signpost Item2 {
          [DebuggerNonUserCode]
          get {
            return item2;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
        [DebuggerNonUserCode]
        public intype Item3 {
          [DebuggerNonUserCode]
          get {
            return item3;
          }
        }
      }

      /// <summary>
      /// Same field roles as SerialSplit; only the way the two sides are built differs.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(SignPostTrees.SplitOrLeafValue<,,>.ParallelSplitDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class ParallelSplit : SplitOrLeafValue<intype, signpost, leaf> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly intype item1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly signpost item2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly intype item3;

        [DebuggerNonUserCode]
        internal ParallelSplit(intype item1, signpost item2, intype item3) {
          this.item1 = item1;
          this.item2 = item2;
          this.item3 = item3;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public intype Item1 {
          [DebuggerNonUserCode]
          get {
            return item1;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        public signpost Item2 {
          [DebuggerNonUserCode]
          get {
            return item2;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        [DebuggerNonUserCode]
        public intype Item3 {
          [DebuggerNonUserCode]
          get {
            return item3;
          }
        }
      }

      /// <summary>
      /// Ends the recursion: BuildTreeFromSplits turns item into an NELeaf.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(SignPostTrees.SplitOrLeafValue<,,>.LeafValueDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class LeafValue : SplitOrLeafValue<intype, signpost, leaf> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly leaf item;

        [DebuggerNonUserCode]
        internal LeafValue(leaf item) {
          this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode]
        public leaf Item {
          [DebuggerNonUserCode]
          get {
            return item;
          }
        }
      }

      /// <summary>
      /// Debugger proxies for the three cases. Each one exposes the hidden fields under the same
      /// names as the public properties.
      /// </summary>
      [SpecialName]
      internal class SerialSplitDebugView {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SerialSplit _obj;

        [DebuggerNonUserCode]
        public SerialSplitDebugView(SerialSplit obj) {
          _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public intype Item1 => _obj.item1;

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        [DebuggerNonUserCode]
        public signpost Item2 => _obj.item2;

        [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
        [DebuggerNonUserCode]
        public intype Item3 => _obj.item3;
      }

      [SpecialName]
      internal class ParallelSplitDebugView {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ParallelSplit _obj;

        [DebuggerNonUserCode]
        public ParallelSplitDebugView(ParallelSplit obj) {
          _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public intype Item1 => _obj.item1;

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        public signpost Item2 => _obj.item2;

        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        [DebuggerNonUserCode]
        public intype Item3 => _obj.item3;
      }

      [SpecialName]
      internal class LeafValueDebugView {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal LeafValue _obj;

        [DebuggerNonUserCode]
        public LeafValueDebugView(LeafValue obj) {
          _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode]
        public leaf Item => _obj.item;
      }

      /// <summary>
      /// The base constructor is internal, so code outside the assembly cannot add new cases by
      /// deriving from the class.
      /// </summary>
      [DebuggerNonUserCode]
      internal SplitOrLeafValue() {
      }

      /// <summary>
      /// Factories for the three cases. Their arguments are stored without checks.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      public static SplitOrLeafValue<intype, signpost, leaf> NewSerialSplit(intype item1, signpost item2, intype item3) {
        return new SerialSplit(item1, item2, item3);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsSerialSplit {
        [DebuggerNonUserCode]
        get {
          return this is SerialSplit;
        }
      }

      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      public static SplitOrLeafValue<intype, signpost, leaf> NewParallelSplit(intype item1, signpost item2, intype item3) {
        return new ParallelSplit(item1, item2, item3);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsParallelSplit {
        [DebuggerNonUserCode]
        get {
          return this is ParallelSplit;
        }
      }

      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      public static SplitOrLeafValue<intype, signpost, leaf> NewLeafValue(leaf item) {
        return new LeafValue(item);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsLeafValue {
        [DebuggerNonUserCode]
        get {
          return this is LeafValue;
        }
      }

      /// <summary>
      /// LeafValue 2, ParallelSplit 1, SerialSplit 0. CompareTo and Equals use the same numbers,
      /// and HashSplitOrLeaf seeds with them.
      /// </summary>
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Tag {
        [DebuggerNonUserCode]
        get {
          int result;
          if (this is LeafValue) {
            result = 2;
          } else if (this is ParallelSplit) {
            result = 1;
          } else {
            result = 0;
          }
          return result;
        }
      }

      [DebuggerNonUserCode]
      [SpecialName]
      internal object __DebugDisplay() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SplitOrLeafValue<intype, signpost, leaf>, string>>(new PrintfFormat<FSharpFunc<SplitOrLeafValue<intype, signpost, leaf>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SplitOrLeafValue<intype, signpost, leaf>, string>>(new PrintfFormat<FSharpFunc<SplitOrLeafValue<intype, signpost, leaf>, string>, Unit, string, string, SplitOrLeafValue<intype, signpost, leaf>>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders by case first: SerialSplit sorts before ParallelSplit, which sorts before
      /// LeafValue. For example, a leaf against a serial split gives 2 - 0 = 2. Fields are compared
      /// only when the tags match, which is the precondition CompareSplitOrLeafSameTag needs for
      /// its casts. Null sorts before any value.
      /// </summary>
      public int CompareTo(SplitOrLeafValue<intype, signpost, leaf> obj) {
        if (this != null) {
          if (obj != null) {
            int thisTag;
            switch (this) {
              case LeafValue _:
                thisTag = 2;
                break;
              case ParallelSplit _:
                thisTag = 1;
                break;
              default:
                thisTag = 0;
                break;
            }
            int objTag;
            switch (obj) {
              case LeafValue _:
                objTag = 2;
                break;
              case ParallelSplit _:
                objTag = 1;
                break;
              default:
                objTag = 0;
                break;
            }
            if (thisTag == objTag) {
              return CompareSplitOrLeafSameTag(this, obj, null);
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

      public int CompareTo(object obj) {
        return CompareTo((SplitOrLeafValue<intype, signpost, leaf>)obj);
      }

      /// <summary>
      /// Same case-first ordering as the typed CompareTo, but the fields are compared with the
      /// caller's comparer through CompareSplitOrLeafWithComparer. The cast throws for objects of
      /// another type.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        SplitOrLeafValue<intype, signpost, leaf> other = (SplitOrLeafValue<intype, signpost, leaf>)obj;
        if (this != null) {
          if (other != null) {
            int thisTag;
            switch (this) {
              case LeafValue _:
                thisTag = 2;
                break;
              case ParallelSplit _:
                thisTag = 1;
                break;
              default:
                thisTag = 0;
                break;
            }
            int objTag;
            switch (other) {
              case LeafValue _:
                objTag = 2;
                break;
              case ParallelSplit _:
                objTag = 1;
                break;
              default:
                objTag = 0;
                break;
            }
            if (thisTag == objTag) {
              return CompareSplitOrLeafWithComparer(comp, this, other, null);
            }
            return thisTag - objTag;
          }
          return 1;
        }
        if (other != null) {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Delegates to HashSplitOrLeaf, which mixes the case tag and the fields using comp.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        if (this != null) {
          return HashSplitOrLeaf(comp, this, null);
        }
        return 0;
      }

      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      public sealed override bool Equals(object obj) {
        if (!(obj is SplitOrLeafValue<intype, signpost, leaf> splitOrLeafValue)) {
          return false;
        }
        return Equals(splitOrLeafValue);
      }

      /// <summary>
      /// The tag check here meets the same-case precondition of EqualSplitOrLeafWithComparer.
      /// Different cases, and objects of another type, give false.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) {
        if (this != null) {
          if (!(obj is SplitOrLeafValue<intype, signpost, leaf> splitOrLeafValue)) {
            return false;
          }
          int thisTag;
          switch (this) {
            case LeafValue _:
              thisTag = 2;
              break;
            case ParallelSplit _:
              thisTag = 1;
              break;
            default:
              thisTag = 0;
              break;
          }
          int objTag;
          switch (splitOrLeafValue) {
            case LeafValue _:
              objTag = 2;
              break;
            case ParallelSplit _:
              objTag = 1;
              break;
            default:
              objTag = 0;
              break;
          }
          if (thisTag == objTag) {
            return EqualSplitOrLeafWithComparer(this, splitOrLeafValue, comp, null);
          }
          return false;
        }
        return obj == null;
      }

      /// <summary>
      /// A null argument gives false; otherwise EqualSplitOrLeaf compares the cases and then the
      /// fields.
      /// </summary>
      public bool Equals(SplitOrLeafValue<intype, signpost, leaf> obj) {
        if (this != null) {
          if (obj != null) {
            return EqualSplitOrLeaf(this, obj, null);
          }
          return false;
        }
        return obj == null;
      }
    }

    /// <summary>
    /// Two-argument closure over the fold's fixed arguments. Applying it to a depth yields the
    /// one-argument function of a branch that Array.Parallel.map needs. Invoke re-enters
    /// FoldTreeAtDepth with the captured values.
    /// </summary>
    [Serializable]
    internal sealed class TreeFoldFunc<signpost, leaf, result> : OptimizedClosures.FSharpFunc<int, SignPostTree<signpost, leaf>, result> {
      public result zero;

      public FSharpFunc<leaf, result> leafmap;

      public FSharpFunc<result, FSharpFunc<result, result>> folder;

      public int parallelToDepth;

      /// <summary>
      /// Passed through unchanged on every call; only depth and branch vary.
      /// </summary>
      public SignPostTree<signpost, leaf> tree;

      [DebuggerNonUserCode]
      internal TreeFoldFunc(result zero, FSharpFunc<leaf, result> leafmap, FSharpFunc<result, FSharpFunc<result, result>> folder, int parallelToDepth, SignPostTree<signpost, leaf> tree) {
        this.zero = zero;
        this.leafmap = leafmap;
        this.folder = folder;
        this.parallelToDepth = parallelToDepth;
        this.tree = tree;
      }

      public override result Invoke(int depth, SignPostTree<signpost, leaf> branch) {
        return FoldTreeAtDepth<signpost, leaf, result>(zero, leafmap, folder, parallelToDepth, tree, depth, branch);
      }
    }

    /// <summary>
    /// Closure that lets AnnotateBinaryLeafTree apply depth + 1 first and map the resulting
    /// function over both children in parallel.
    /// </summary>
    [Serializable]
    internal sealed class BinaryAnnotateFunc<signpost, leaf, annotation> : OptimizedClosures.FSharpFunc<int, BinaryLeafTrees.BinaryLeafTree<leaf>, Tuple<SignPostTree<signpost, leaf>, annotation>> {
      public FSharpFunc<leaf, annotation> leafmap;

      public FSharpFunc<annotation, FSharpFunc<annotation, Tuple<signpost, annotation>>> folder;

      public int parallelToDepth;

      [DebuggerNonUserCode]
      internal BinaryAnnotateFunc(FSharpFunc<leaf, annotation> leafmap, FSharpFunc<annotation, FSharpFunc<annotation, Tuple<signpost, annotation>>> folder, int parallelToDepth) {
        this.leafmap = leafmap;
        this.folder = folder;
        this.parallelToDepth = parallelToDepth;
      }

      public override Tuple<SignPostTree<signpost, leaf>, annotation> Invoke(int depth, BinaryLeafTrees.BinaryLeafTree<leaf> branch) {
        return AnnotateBinaryLeafTree<signpost, leaf, annotation>(leafmap, folder, parallelToDepth, depth, branch);
      }
    }

    /// <summary>
    /// Behaves like BinaryAnnotateFunc, with the type parameters in the order annotateLeafTree
    /// declares them. annotateLeafTree uses it to start the annotation at depth 0.
    /// </summary>
    [Serializable]
    internal sealed class AnnotateLeafTreeFunc<leaf, annotation, signpost> : OptimizedClosures.FSharpFunc<int, BinaryLeafTrees.BinaryLeafTree<leaf>, Tuple<SignPostTree<signpost, leaf>, annotation>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<leaf, annotation> leafmap;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<annotation, FSharpFunc<annotation, Tuple<signpost, annotation>>> folder;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int parallelToDepth;

      [DebuggerNonUserCode]
      internal AnnotateLeafTreeFunc(FSharpFunc<leaf, annotation> leafmap, FSharpFunc<annotation, FSharpFunc<annotation, Tuple<signpost, annotation>>> folder, int parallelToDepth) {
        this.leafmap = leafmap;
        this.folder = folder;
        this.parallelToDepth = parallelToDepth;
      }

      public override Tuple<SignPostTree<signpost, leaf>, annotation> Invoke(int depth, BinaryLeafTrees.BinaryLeafTree<leaf> branch) {
        return AnnotateBinaryLeafTree<signpost, leaf, annotation>(leafmap, folder, parallelToDepth, depth, branch);
      }
    }

    /// <summary>
    /// Closure that lets ReannotateSubtree apply depth + 1 first and map the resulting function
    /// over both children in parallel.
    /// </summary>
    [Serializable]
    internal sealed class ReannotateFunc<signpost, newSignpost, leaf, annotation> : OptimizedClosures.FSharpFunc<int, SignPostTree<signpost, leaf>, Tuple<SignPostTree<newSignpost, leaf>, annotation>> {
      public FSharpFunc<leaf, annotation> leafmap;

      public FSharpFunc<signpost, FSharpFunc<annotation, FSharpFunc<annotation, Tuple<newSignpost, annotation>>>> folder;

      public int parallelToDepth;

      [DebuggerNonUserCode]
      internal ReannotateFunc(FSharpFunc<leaf, annotation> leafmap, FSharpFunc<signpost, FSharpFunc<annotation, FSharpFunc<annotation, Tuple<newSignpost, annotation>>>> folder, int parallelToDepth) {
        this.leafmap = leafmap;
        this.folder = folder;
        this.parallelToDepth = parallelToDepth;
      }

      /// <summary>
      /// Re-enters ReannotateSubtree with the captured leafmap, folder and parallelToDepth.
      /// </summary>
      public override Tuple<SignPostTree<newSignpost, leaf>, annotation> Invoke(int depth, SignPostTree<signpost, leaf> branch) {
        return ReannotateSubtree<signpost, newSignpost, leaf, annotation>(leafmap, folder, parallelToDepth, depth, branch);
      }
    }

    /// <summary>
    /// Behaves like ReannotateFunc, with the type parameters in reannotate's order. reannotate uses
    /// it to start at depth 0.
    /// </summary>
    [Serializable]
    internal sealed class ReannotateTreeFunc<leaf, annotation, signpost, newSignpost> : OptimizedClosures.FSharpFunc<int, SignPostTree<signpost, leaf>, Tuple<SignPostTree<newSignpost, leaf>, annotation>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<leaf, annotation> leafmap;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<signpost, FSharpFunc<annotation, FSharpFunc<annotation, Tuple<newSignpost, annotation>>>> folder;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int parallelToDepth;

      [DebuggerNonUserCode]
      internal ReannotateTreeFunc(FSharpFunc<leaf, annotation> leafmap, FSharpFunc<signpost, FSharpFunc<annotation, FSharpFunc<annotation, Tuple<newSignpost, annotation>>>> folder, int parallelToDepth) {
        this.leafmap = leafmap;
        this.folder = folder;
        this.parallelToDepth = parallelToDepth;
      }

      public override Tuple<SignPostTree<newSignpost, leaf>, annotation> Invoke(int depth, SignPostTree<signpost, leaf> branch) {
        return ReannotateSubtree<signpost, newSignpost, leaf, annotation>(leafmap, folder, parallelToDepth, depth, branch);
      }
    }

    /// <summary>
    /// One-argument closure over splitOrLeaf, used as the mapping function when a ParallelSplit
    /// builds both of its sides through Array.Parallel.map.
    /// </summary>
    [Serializable]
    internal sealed class SplitOrLeafFunc<intype, leaf, signpost> : FSharpFunc<intype, SignPostTree<signpost, leaf>> {
      public FSharpFunc<intype, SplitOrLeafValue<intype, signpost, leaf>> splitOrLeaf;

      [DebuggerNonUserCode]
      internal SplitOrLeafFunc(FSharpFunc<intype, SplitOrLeafValue<intype, signpost, leaf>> splitOrLeaf) {
        this.splitOrLeaf = splitOrLeaf;
      }

      public override SignPostTree<signpost, leaf> Invoke(intype input) {
        return BuildTreeFromSplits<intype, leaf, signpost>(splitOrLeaf, input);
      }
    }

    /// <summary>
    /// Builds a node from two SignPostTree children. Both must be NonEmpty, or it throws
    /// ArgumentException, because NENode has no place for an empty child. A single value needs
    /// NewNELeaf and no value needs Empty instead.
    /// </summary>
    public static SignPostTree<TSignpost, TLeaf> makenode<TSignpost, TLeaf>(SignPostTree<TSignpost, TLeaf> left, TSignpost signpost, SignPostTree<TSignpost, TLeaf> right) {
      // Both tests must pass, so a single Empty side is rejected just as two are.
      if (left is SignPostTree<TSignpost, TLeaf>.NonEmpty leftNonEmpty && right is SignPostTree<TSignpost, TLeaf>.NonEmpty rightNonEmpty) {
        NonEmptySignPostTree<TSignpost, TLeaf> rightTree = rightNonEmpty.item;
        // leftTree is the left subtree and rightTree the right, so the order of the arguments to
        // NewNENode is left, signpost, right.
        NonEmptySignPostTree<TSignpost, TLeaf> leftTree = leftNonEmpty.item;
        return SignPostTree<TSignpost, TLeaf>.NewNonEmpty(NonEmptySignPostTree<TSignpost, TLeaf>.NewNENode(leftTree, signpost, rightTree));
      }
      throw new ArgumentException("Cannot make a node of a  Binary Leaf Tree with empty children. Use Leaf or Empty");
    }

    /// <summary>
    /// Folds a subtree bottom-up. A leaf becomes leafmap(leaf), a node becomes folder(left result,
    /// right result), and Empty becomes zero. Signposts are not passed to either function. While
    /// depth &lt;= parallelToDepth, the two children are folded through Array.Parallel.map; deeper
    /// down, both are folded in turn on the current thread.
    /// </summary>
    internal static result FoldTreeAtDepth<signpost, leaf, result>(result zero, FSharpFunc<leaf, result> leafmap, FSharpFunc<result, FSharpFunc<result, result>> folder, int parallelToDepth, SignPostTree<signpost, leaf> tree, int depth, SignPostTree<signpost, leaf> branch) {
      // Applied to depth + 1, this gives the one-argument function that Array.Parallel.map calls
      // on each child.
      FSharpFunc<int, FSharpFunc<SignPostTree<signpost, leaf>, result>> foldAtDepth = new TreeFoldFunc<signpost, leaf, result>(zero, leafmap, folder, parallelToDepth, tree);
      FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit> decomposed = DecomposeTree(branch);
      if (!(decomposed is FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit>.Choice1Of3 leafChoice)) {
        if (!(decomposed is FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit>.Choice2Of3 nodeChoice)) {
          // Only an Empty branch gets here. Node children are always NonEmpty, so zero only comes
          // out when the starting branch itself is Empty.
          return zero;
        }
        SignPostTree<signpost, leaf> right = nodeChoice.Item.Item3;
        SignPostTree<signpost, leaf> left = nodeChoice.Item.Item1;
        // Example: with parallelToDepth = 1 and a start depth of 0, the root and both depth-1
        // nodes fork, so up to four depth-2 subtrees fold concurrently, each one sequentially. A
        // negative parallelToDepth keeps the whole fold sequential.
        if (depth <= parallelToDepth) {
          result[] results = ArrayModule.Parallel.Map(foldAtDepth.Invoke(depth + 1), new SignPostTree<signpost, leaf>[] { left, right });
          // The left child's result goes to folder first and the right child's second, matching
          // the order in the array.
          return FSharpFunc<result, result>.InvokeFast(folder, results[0], results[1]);
        }
        // C# evaluates arguments left to right, so the left subtree is folded before the right
        // one.
        return FSharpFunc<result, result>.InvokeFast(folder, FoldTreeAtDepth<signpost, leaf, result>(zero, leafmap, folder, parallelToDepth, tree, depth + 1, left), FoldTreeAtDepth<signpost, leaf, result>(zero, leafmap, folder, parallelToDepth, tree, depth + 1, right));
      }
      return leafmap.Invoke(leafChoice.Item);
    }

    /// <summary>
    /// Turns a non-empty BinaryLeafTree into a SignPostTree while computing an annotation
    /// bottom-up. A leaf becomes an NELeaf annotated with leafmap(leaf). For a fork, both children
    /// are converted first, then folder(leftAnnotation, rightAnnotation) gives the node's signpost
    /// and the annotation passed up. Example: with leafmap giving 1 and folder giving (l, l + r), a
    /// fork of two leaves gets signpost 1 and annotation 2. A fork of that with a third leaf gets
    /// signpost 2 and annotation 3.
    /// </summary>
    internal static Tuple<SignPostTree<signpost, leaf>, annotation> AnnotateBinaryLeafTree<signpost, leaf, annotation>(FSharpFunc<leaf, annotation> leafmap, FSharpFunc<annotation, FSharpFunc<annotation, Tuple<signpost, annotation>>> folder, int parallelToDepth, int depth, BinaryLeafTrees.BinaryLeafTree<leaf> branch) {
      FSharpFunc<int, FSharpFunc<BinaryLeafTrees.BinaryLeafTree<leaf>, Tuple<SignPostTree<signpost, leaf>, annotation>>> annotateAtDepth = new BinaryAnnotateFunc<signpost, leaf, annotation>(leafmap, folder, parallelToDepth);
      // Choice1Of3 holds the two children of a fork and Choice2Of3 a leaf value. The third choice
      // is rejected below.
      FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<leaf>, BinaryLeafTrees.BinaryLeafTree<leaf>>, leaf, Unit> decomposed = BinaryLeafTrees.DecomposeNonEmpty(branch);
      if (decomposed is FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<leaf>, BinaryLeafTrees.BinaryLeafTree<leaf>>, leaf, Unit>.Choice2Of3 leafChoice) {
        leaf leafValue = leafChoice.Item;
        return new Tuple<SignPostTree<signpost, leaf>, annotation>(SignPostTree<signpost, leaf>.NewNonEmpty(NonEmptySignPostTree<signpost, leaf>.NewNELeaf(leafValue)), leafmap.Invoke(leafValue));
      }
      if (!(decomposed is FSharpChoice<Tuple<BinaryLeafTrees.BinaryLeafTree<leaf>, BinaryLeafTrees.BinaryLeafTree<leaf>>, leaf, Unit>.Choice1Of3 forkChoice)) {
        // annotateLeafTree filters out an Empty tree before the first call, so this is reached
        // only when DecomposeNonEmpty yields its third choice for some branch.
        throw new ArgumentException("branch should not be Empty");
      }
      BinaryLeafTrees.BinaryLeafTree<leaf> right = forkChoice.Item.Item2;
      BinaryLeafTrees.BinaryLeafTree<leaf> left = forkChoice.Item.Item1;
      Tuple<SignPostTree<signpost, leaf>, annotation> leftResult = null;
      Tuple<SignPostTree<signpost, leaf>, annotation> rightResult = null;
      // Same depth rule as the fold: the children are annotated concurrently at depths up to
      // parallelToDepth, and in turn below that.
      if (depth <= parallelToDepth) {
        BinaryLeafTrees.BinaryLeafTree<leaf>[] children = new BinaryLeafTrees.BinaryLeafTree<leaf>[] { left, right };
        Tuple<SignPostTree<signpost, leaf>, annotation>[] results = ArrayModule.Parallel.Map(annotateAtDepth.Invoke(depth + 1), children);
        leftResult = results[0];
        rightResult = results[1];
      } else {
        leftResult = AnnotateBinaryLeafTree<signpost, leaf, annotation>(leafmap, folder, parallelToDepth, depth + 1, left);
        rightResult = AnnotateBinaryLeafTree<signpost, leaf, annotation>(leafmap, folder, parallelToDepth, depth + 1, right);
      }
      annotation rightAnnotation = rightResult.Item2;
      annotation leftAnnotation = leftResult.Item2;
      SignPostTree<signpost, leaf> rightTree = rightResult.Item1;
      SignPostTree<signpost, leaf> leftTree = leftResult.Item1;
      // folder receives the left annotation first. Its signpost goes into the node, and its
      // annotation becomes this subtree's result.
      Tuple<signpost, annotation> folded = FSharpFunc<annotation, annotation>.InvokeFast(folder, leftAnnotation, rightAnnotation);
      annotation combined = folded.Item2;
      signpost signpostValue = folded.Item1;
      // Both child results are NonEmpty (a leaf or a node built here), so makenode cannot throw at
      // this point.
      return new Tuple<SignPostTree<signpost, leaf>, annotation>(makenode(leftTree, signpostValue, rightTree), combined);
    }

    /// <summary>
    /// Public entry point. An Empty BinaryLeafTree maps to Empty. Otherwise annotation starts at
    /// depth 0, and the root's annotation is dropped so only the tree is returned. With
    /// parallelToDepth = 0, only the root's two children are processed in parallel.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static SignPostTree<signpost, leaf> annotateLeafTree<leaf, annotation, signpost>(FSharpFunc<leaf, annotation> leafmap, FSharpFunc<annotation, FSharpFunc<annotation, Tuple<signpost, annotation>>> folder, int parallelToDepth, BinaryLeafTrees.BinaryLeafTree<leaf> tree) {
      FSharpFunc<int, FSharpFunc<BinaryLeafTrees.BinaryLeafTree<leaf>, Tuple<SignPostTree<signpost, leaf>, annotation>>> annotateAtDepth = new AnnotateLeafTreeFunc<leaf, annotation, signpost>(leafmap, folder, parallelToDepth);
      // This check is needed because AnnotateBinaryLeafTree throws ArgumentException on an Empty
      // branch.
      if (tree is BinaryLeafTrees.BinaryLeafTree<leaf>._Empty) {
        return SignPostTree<signpost, leaf>.Empty;
      }
      return annotateAtDepth.Invoke(0).Invoke(tree).Item1;
    }

    /// <summary>
    /// Rebuilds a SignPostTree with a new signpost type, keeping its shape and leaf order. Leaves
    /// keep their value and are annotated with leafmap(leaf). Each node's new signpost and
    /// annotation come from folder(old signpost, left annotation, right annotation), computed after
    /// both children. Parallel work follows the same depth &lt;= parallelToDepth rule as the fold.
    /// </summary>
    internal static Tuple<SignPostTree<newSignpost, leaf>, annotation> ReannotateSubtree<signpost, newSignpost, leaf, annotation>(FSharpFunc<leaf, annotation> leafmap, FSharpFunc<signpost, FSharpFunc<annotation, FSharpFunc<annotation, Tuple<newSignpost, annotation>>>> folder, int parallelToDepth, int depth, SignPostTree<signpost, leaf> branch) {
      FSharpFunc<int, FSharpFunc<SignPostTree<signpost, leaf>, Tuple<SignPostTree<newSignpost, leaf>, annotation>>> reannotateAtDepth = new ReannotateFunc<signpost, newSignpost, leaf, annotation>(leafmap, folder, parallelToDepth);
      FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit> decomposed = DecomposeTree(branch);
      if (decomposed is FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit>.Choice1Of3 leafChoice) {
        leaf leafValue = leafChoice.Item;
        return new Tuple<SignPostTree<newSignpost, leaf>, annotation>(SignPostTree<newSignpost, leaf>.NewNonEmpty(NonEmptySignPostTree<newSignpost, leaf>.NewNELeaf(leafValue)), leafmap.Invoke(leafValue));
      }
      if (!(decomposed is FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit>.Choice2Of3 nodeChoice)) {
        // reannotate handles an Empty tree at the top; below that, node children are always
        // NonEmpty, so only an Empty starting branch reaches this throw.
        throw new ArgumentException("branch should not be Empty");
      }
      signpost oldSignpost = nodeChoice.Item.Item2;
      SignPostTree<signpost, leaf> right = nodeChoice.Item.Item3;
      SignPostTree<signpost, leaf> left = nodeChoice.Item.Item1;
      Tuple<SignPostTree<newSignpost, leaf>, annotation> leftResult = null;
      Tuple<SignPostTree<newSignpost, leaf>, annotation> rightResult = null;
      if (depth <= parallelToDepth) {
        SignPostTree<signpost, leaf>[] children = new SignPostTree<signpost, leaf>[] { left, right };
        Tuple<SignPostTree<newSignpost, leaf>, annotation>[] results = ArrayModule.Parallel.Map(reannotateAtDepth.Invoke(depth + 1), children);
        leftResult = results[0];
        rightResult = results[1];
      } else {
        leftResult = ReannotateSubtree<signpost, newSignpost, leaf, annotation>(leafmap, folder, parallelToDepth, depth + 1, left);
        rightResult = ReannotateSubtree<signpost, newSignpost, leaf, annotation>(leafmap, folder, parallelToDepth, depth + 1, right);
      }
      SignPostTree<newSignpost, leaf> rightTree = rightResult.Item1;
      SignPostTree<newSignpost, leaf> leftTree = leftResult.Item1;
      annotation rightAnnotation = rightResult.Item2;
      annotation leftAnnotation = leftResult.Item2;
      // folder is curried over three arguments; InvokeFast applies the old signpost, the left
      // annotation and the right annotation in one call.
      Tuple<newSignpost, annotation> folded = FSharpFunc<signpost, annotation>.InvokeFast(folder, oldSignpost, leftAnnotation, rightAnnotation);
      annotation combined = folded.Item2;
      newSignpost signpostValue = folded.Item1;
      // Both rebuilt children are NonEmpty, so makenode cannot throw here.
      return new Tuple<SignPostTree<newSignpost, leaf>, annotation>(makenode(leftTree, signpostValue, rightTree), combined);
    }

    /// <summary>
    /// Public entry point. An Empty tree gives Empty of the new signpost type; otherwise rebuilding
    /// starts at depth 0, and the root's annotation is dropped so only the tree is returned.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static SignPostTree<newSignpost, leaf> reannotate<leaf, annotation, signpost, newSignpost>(FSharpFunc<leaf, annotation> leafmap, FSharpFunc<signpost, FSharpFunc<annotation, FSharpFunc<annotation, Tuple<newSignpost, annotation>>>> folder, int parallelToDepth, SignPostTree<signpost, leaf> tree) {
      FSharpFunc<int, FSharpFunc<SignPostTree<signpost, leaf>, Tuple<SignPostTree<newSignpost, leaf>, annotation>>> reannotateAtDepth = new ReannotateTreeFunc<leaf, annotation, signpost, newSignpost>(leafmap, folder, parallelToDepth);
      FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit> decomposed = DecomposeTree(tree);
      if (decomposed is FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit>.Choice3Of3) {
        return SignPostTree<newSignpost, leaf>.Empty;
      }
      return reannotateAtDepth.Invoke(0).Invoke(tree).Item1;
    }

    /// <summary>
    /// Grows a tree top-down from one input. splitOrLeaf decides for each input whether to stop
    /// with a leaf or split into two inputs with a signpost between them. Serial splits recurse on
    /// the current thread, left then right. Parallel splits build their two sides through
    /// Array.Parallel.map, and nested ParallelSplits fork again with no depth limit. The recursion
    /// ends only if splitOrLeaf eventually returns LeafValue on every path.
    /// </summary>
    internal static SignPostTree<signpost, leaf> BuildTreeFromSplits<intype, leaf, signpost>(FSharpFunc<intype, SplitOrLeafValue<intype, signpost, leaf>> splitOrLeaf, intype input) {
      // The closure is only used by the ParallelSplit branch, as the mapping function for
      // Array.Parallel.map.
      FSharpFunc<intype, SignPostTree<signpost, leaf>> buildTree = new SplitOrLeafFunc<intype, leaf, signpost>(splitOrLeaf);
      SplitOrLeafValue<intype, signpost, leaf> splitOrLeafValue = splitOrLeaf.Invoke(input);
      if (!(splitOrLeafValue is SplitOrLeafValue<intype, signpost, leaf>.SerialSplit serialSplit)) {
        if (splitOrLeafValue is SplitOrLeafValue<intype, signpost, leaf>.LeafValue leafValue) {
          leaf value = leafValue.item;
          return SignPostTree<signpost, leaf>.NewNonEmpty(NonEmptySignPostTree<signpost, leaf>.NewNELeaf(value));
        }
        // The value is neither SerialSplit nor LeafValue, so the cast assumes ParallelSplit and
        // throws otherwise.
        SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit parallelSplit = (SplitOrLeafValue<intype, signpost, leaf>.ParallelSplit)splitOrLeafValue;
        signpost parallelSignpost = parallelSplit.item2;
        intype parallelRightInput = parallelSplit.item3;
        intype parallelLeftInput = parallelSplit.item1;
        // Parallel.Map keeps order, so results[0] is built from item1 (the left input) and
        // results[1] from item3 (the right input).
        SignPostTree<signpost, leaf>[] results = ArrayModule.Parallel.Map(buildTree, new intype[] { parallelLeftInput, parallelRightInput });
        // Every built side is NonEmpty, so makenode cannot throw here.
        return makenode(results[0], parallelSignpost, results[1]);
      }
      signpost serialSignpost = serialSplit.item2;
      intype serialRightInput = serialSplit.item3;
      intype serialLeftInput = serialSplit.item1;
      // Arguments are evaluated left to right, so the whole left side is built before the right
      // side starts.
      return makenode(BuildTreeFromSplits<intype, leaf, signpost>(splitOrLeaf, serialLeftInput), serialSignpost, BuildTreeFromSplits<intype, leaf, signpost>(splitOrLeaf, serialRightInput));
    }

    /// <summary>
    /// Returns the right subtree for a direction with tag 1 and the left subtree for any other tag.
    /// A leaf or an Empty tree has no children, so it returns Empty instead of throwing. Each call
    /// decomposes the tree again, allocating fresh wrappers for both children.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static SignPostTree<signpost, leaf> child<signpost, leaf>(DirectionChoice direction, SignPostTree<signpost, leaf> tree) {
      FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit> decomposed = DecomposeTree(tree);
      if (!(decomposed is FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit>.Choice2Of3 nodeChoice)) {
        return SignPostTree<signpost, leaf>.Empty;
      }
      if (direction.Tag == 1) {
        return nodeChoice.Item.Item3;
      }
      return nodeChoice.Item.Item1;
    }

    /// <summary>
    /// Walks down from branch while threading a state. At a leaf it returns leaffolder(state,
    /// leaf); at Empty it returns the state unchanged. At a node, downrule(signpost) picks the
    /// child to search first. seeSecondRule(signpost, other(direction), result of that search) then
    /// decides whether to also search the other child, starting from that result. Example: if
    /// seeSecondRule always returns false, the search follows one root-to-leaf path; if it always
    /// returns true, it folds every leaf, chosen side first.
    /// </summary>
    internal static state SearchFoldPath<state, signpost, leaf>(FSharpFunc<signpost, DirectionChoice> downrule, FSharpFunc<state, FSharpFunc<leaf, state>> leaffolder, FSharpFunc<signpost, FSharpFunc<DirectionChoice, FSharpFunc<state, bool>>> seeSecondRule, SignPostTree<signpost, leaf> branch, state current) {
      // The second child is handled by looping with an updated branch and state instead of
      // recursing, so only first-child visits add stack depth.
      while (true) {
        FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit> decomposed = DecomposeTree(branch);
        if (!(decomposed is FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit>.Choice2Of3 nodeChoice)) {
          if (decomposed is FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit>.Choice3Of3) {
            // Empty branch: leave the loop and return the current state unchanged.
            break;
          }
          leaf leafValue = ((FSharpChoice<leaf, Tuple<SignPostTree<signpost, leaf>, signpost, SignPostTree<signpost, leaf>>, Unit>.Choice1Of3)decomposed).Item;
          return FSharpFunc<state, leaf>.InvokeFast(leaffolder, current, leafValue);
        }
        signpost signpostValue = nodeChoice.Item.Item2;
        DirectionChoice direction = downrule.Invoke(signpostValue);
        // The first child is searched recursively with the incoming state; its result becomes both
        // the candidate answer and the state for any second visit.
        state firstResult = SearchFoldPath(downrule, leaffolder, seeSecondRule, child(direction, branch), current);
        // seeSecondRule gets the signpost, the direction not yet taken and the first result. false
        // means the first result is final.
        if (!FSharpFunc<signpost, DirectionChoice>.InvokeFast(seeSecondRule, signpostValue, other(direction), firstResult)) {
          return firstResult;
        }
        // The next loop pass searches the other child with firstResult as its starting state.
        current = firstResult;
        branch = child(other(direction), branch);
      }
      return current;
    }
  }
}
