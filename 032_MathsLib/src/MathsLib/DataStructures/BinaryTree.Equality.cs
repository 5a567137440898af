/*
 * Tests BinaryTree values for structural equality. Differing cases are unequal, and Nodes compare
 * the left subtree, the value and then the right subtree through the comparer, short-circuiting.
 * CompareTo casts obj, which throws for other types, and hands off to
 * BinaryTreeComparison.CompareTrees.
 */
using System.Collections;
using Adapters;
using Microsoft.FSharp.Core;

namespace MathsLib.DataStructures
{
    // The structural equality and comparer-taking comparison of the BinaryTree union (BinaryTree.cs).
    public abstract partial class BinaryTree<a>
    {
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (!(obj is BinaryTree<a> other))
                return false;
            if (this.Tag != other.Tag)
                return false;
            if (this is BinaryTree<a>.Node node)
            {
                var otherNode = (BinaryTree<a>.Node)other;
                return node.item1.Equals(otherNode.item1, comp)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, node.item2, otherNode.item2)
                    && node.item3.Equals(otherNode.item3, comp);
            }
            // Any matching case other than Node counts as equal without inspecting fields.
            return true;
        }

        public bool Equals(BinaryTree<a> obj)
        {
            return this.Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return BinaryTreeComparison.CompareTrees<a>(this, (BinaryTree<a>)obj, null);
        }
    }
}
