/*
 * Structural equality for non-empty signpost trees that tests case types rather than Tag. A leaf
 * equals only a leaf with an equal item; a node equals only a node whose left subtree, signpost
 * and right subtree match, checked in that order. The typed Equals uses F#'s ER comparer, under
 * which NaN equals NaN.
 */
using System.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib.DataStructures
{
    // The structural equality and comparer-taking comparison of NonEmptySignPostTree (SignPostTrees.cs).
    public static partial class SignPostTrees
    {
        public abstract partial class NonEmptySignPostTree<signpost, leaf>
        {
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (!(obj is NonEmptySignPostTree<signpost, leaf> other))
                    return false;
                if (this is NELeaf thisLeaf)
                    return other is NELeaf otherLeaf && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisLeaf.item, otherLeaf.item);
                // this is a node here, so a leaf on the other side is unequal.
                if (!(other is NENode otherNode))
                    return false;
                var thisNode = (NENode)this;
                return thisNode.item1.Equals(otherNode.item1, comp)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisNode.item2, otherNode.item2)
                    && thisNode.item3.Equals(otherNode.item3, comp);
            }

            public bool Equals(NonEmptySignPostTree<signpost, leaf> obj)
            {
                return this.Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                // The cast throws InvalidCastException when obj is not this tree type.
                return CompareTo((NonEmptySignPostTree<signpost, leaf>)obj);
            }
        }
    }
}
