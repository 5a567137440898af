using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Adapters
{
    /// <summary>
    /// Structural ordering for binary trees: any non-Node case sorts before a Node, and Nodes
    /// compare field by field.
    /// </summary>
    internal static class BinaryTreeComparison
    {
        internal static int CompareTrees<T>(MathsLib.DataStructures.BinaryTree<T> @this, MathsLib.DataStructures.BinaryTree<T> obj, Unit unitVar)
        {
            // A null tree on the right always compares as smaller, so this returns 1.
            if (obj != null)
            {
                int tag = @this is MathsLib.DataStructures.BinaryTree<T>.Node ? 1 : 0;
                int tag2 = obj is MathsLib.DataStructures.BinaryTree<T>.Node ? 1 : 0;
                // When the cases differ, tag - tag2 decides: 1 puts a Node after a non-Node, and
                // -1 puts it before.
                if (tag == tag2)
                {
                    if (@this is MathsLib.DataStructures.BinaryTree<T>.Node)
                    {
                        MathsLib.DataStructures.BinaryTree<T>.Node node = (MathsLib.DataStructures.BinaryTree<T>.Node)@this;
                        MathsLib.DataStructures.BinaryTree<T>.Node node2 = (MathsLib.DataStructures.BinaryTree<T>.Node)obj;
                        {
                            // Fields are compared in order item1, item2, item3, and the first
                            // nonzero result wins. Later fields are only reached on a tie.
                            IComparer gcomparer = LanguagePrimitives.GenericComparer;
                            int num = node.item1.CompareTo(node2.item1, gcomparer);
                            if (num < 0)
                            {
                                return num;
                            }
                            if (num > 0)
                            {
                                return num;
                            }
                        }
                        {
                            IComparer gcomparer = LanguagePrimitives.GenericComparer;
                            // item2 has type T and is compared through F# generic comparison, so T
                            // does not need to implement IComparable<T>.
                            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<T>(gcomparer, node.item2, node2.item2);
                            if (num2 < 0)
                            {
                                return num2;
                            }
                            if (num2 > 0)
                            {
                                return num2;
                            }
                        }
                        {
                            IComparer gcomparer = LanguagePrimitives.GenericComparer;
                            return node.item3.CompareTo(node2.item3, gcomparer);
                        }
                    }
                    // Two non-Node values carry no fields, so they are always equal.
                    return 0;
                }
                return tag - tag2;
            }
            return 1;
        }
    }
}
