/*
 * Compares non-empty leaf trees structurally. Differing Tags are unequal, leaves compare their
 * items through the given comparer, and nodes recurse into both children, stopping at the first
 * mismatch. The typed Equals supplies F#'s ER comparer, and the comparer-taking CompareTo casts
 * obj before deferring to the typed CompareTo.
 */
using System.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib.DataStructures
{
    // The structural equality and comparer-taking comparison of NonEmptyBinaryLeafTree (BinaryLeafTrees.cs).
    public static partial class BinaryLeafTrees
    {
        public abstract partial class NonEmptyBinaryLeafTree<a>
        {
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (!(obj is NonEmptyBinaryLeafTree<a> other))
                    return false;
                if (this.Tag != other.Tag)
                    return false;
                // Equal Tags mean other is the same union case, so the casts to NELeaf and NENode
                // below cannot fail.
                if (this is NELeaf leaf)
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, leaf.item, ((NELeaf)other).item);
                var node = (NENode)this;
                var otherNode = (NENode)other;
                return node.item1.Equals(otherNode.item1, comp) && node.item2.Equals(otherNode.item2, comp);
            }

            public bool Equals(NonEmptyBinaryLeafTree<a> obj)
            {
                return this.Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                return this.CompareTo((NonEmptyBinaryLeafTree<a>)obj);
            }
        }
    }
}
