/*
 * Orders two binary trees. A non-null tree sorts after a null one, and trees of different cases
 * are ordered by case. Two nodes are compared field by field, first item1, then the T value item2,
 * then item3, stopping at the first nonzero result. Two trees that share the non-Node case compare
 * equal.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Adapters
{
    internal static class BinaryTreeComparison
    {
        internal static int CompareTrees<T>(MathsLib.DataStructures.BinaryTree<T> @this, MathsLib.DataStructures.BinaryTree<T> obj, Unit unitVar)
        {
            // A null obj returns 1 at the end, so @this sorts after it.
            if (obj != null)
            {
                // The tag is 1 for a Node and 0 for any other case, so only these two groups are
                // told apart.
                int thisTag = @this is MathsLib.DataStructures.BinaryTree<T>.Node ? 1 : 0;
                int objTag = obj is MathsLib.DataStructures.BinaryTree<T>.Node ? 1 : 0;
                // When the cases differ, thisTag - objTag decides: 1 puts a Node after a non-Node, and
                // -1 puts it before.
                if (thisTag == objTag)
                {
                    if (@this is MathsLib.DataStructures.BinaryTree<T>.Node)
                    {
                        MathsLib.DataStructures.BinaryTree<T>.Node thisNode = (MathsLib.DataStructures.BinaryTree<T>.Node)@this;
                        MathsLib.DataStructures.BinaryTree<T>.Node objNode = (MathsLib.DataStructures.BinaryTree<T>.Node)obj;
                        {
                            IComparer comparer = LanguagePrimitives.GenericComparer;
                            // item1 decides first. A nonzero result is returned at once, so item2
                            // and item3 are only read when item1 ties.
                            int leftResult = thisNode.item1.CompareTo(objNode.item1, comparer);
                            if (leftResult < 0)
                            {
                                return leftResult;
                            }
                            if (leftResult > 0)
                            {
                                return leftResult;
                            }
                        }
                        {
                            IComparer comparer = LanguagePrimitives.GenericComparer;
                            // item2 has the generic type T, so it goes through the generic
                            // comparison with the shared comparer instead of a CompareTo method.
                            int valueResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<T>(comparer, thisNode.item2, objNode.item2);
                            if (valueResult < 0)
                            {
                                return valueResult;
                            }
                            if (valueResult > 0)
                            {
                                return valueResult;
                            }
                        }
                        {
                            IComparer comparer = LanguagePrimitives.GenericComparer;
                            // Once item1 and item2 tie, item3's result is returned as it stands,
                            // which gives 0 for nodes equal in all three fields.
                            return thisNode.item3.CompareTo(objNode.item3, comparer);
                        }
                    }
                    // Both trees share the non-Node case, and no fields are compared for it, so
                    // they count as equal.
                    return 0;
                }
                return thisTag - objTag;
            }
            return 1;
        }
    }
}
