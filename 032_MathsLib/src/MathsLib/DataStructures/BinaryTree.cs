/*
 * An immutable two-case tree: the shared Empty instance, or a Node holding a first subtree
 * (Item1), a value (Item2) and a second subtree (Item3). Equality, hashing and ordering are
 * structural. Hashing recurses through both subtrees and the value using a supplied comparer, and
 * ordering is handed to BinaryTreeComparison.CompareTrees. Printing and debugger display use F#
 * structured %A formatting. Nested proxy classes control what the debugger shows for each case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Adapters;
using Microsoft.FSharp.Core;

namespace MathsLib.DataStructures
{
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract partial class BinaryTree<a> : IEquatable<BinaryTree<a>>, IStructuralEquatable, IComparable<BinaryTree<a>>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// One Empty instance is shared by every empty tree of this element type, so building trees
        /// never allocates new empty leaves.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly BinaryTree<a> _unique_Empty = new BinaryTree<a>._Empty();
        /// <summary>
        /// The internal constructor means only the nested case classes in this assembly can derive
        /// from the tree.
        /// </summary>
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryTree<>))]
        internal BinaryTree() { }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static BinaryTree<a> Empty
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            get
            {
                return BinaryTree<a>._unique_Empty;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsEmpty
        {
            [DebuggerNonUserCode]
            get
            {
                // Tests the runtime case type rather than comparing against the shared instance.
                return this is BinaryTree<a>._Empty;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static BinaryTree<a> NewNode(BinaryTree<a> item1, a item2, BinaryTree<a> item3)
        {
            // Stores the three arguments as given; no ordering or balancing of values is applied.
            return new BinaryTree<a>.Node(item1, item2, item3);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsNode
        {
            [DebuggerNonUserCode]
            get
            {
                return this is BinaryTree<a>.Node;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                // Empty is 0 and Node is 1, matching the union case indices on the Empty and
                // NewNode members.
                return this is BinaryTree<a>.Node ? 1 : 0;
            }
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Backs the DebuggerDisplay attributes on the tree and on both case classes.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BinaryTree<a>, string>>(new PrintfFormat<FSharpFunc<BinaryTree<a>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BinaryTree<a>, string>>(new PrintfFormat<FSharpFunc<BinaryTree<a>, string>, Unit, string, string, BinaryTree<a>>("%+A")).Invoke(this);
        }

        public int CompareTo(BinaryTree<a> obj)
        {
            // Passes a null comparer, so the helper must cope with that argument being absent.
            return BinaryTreeComparison.CompareTrees<a>(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            // A non-tree argument fails the cast with InvalidCastException, while null is passed
            // through to the typed overload.
            return this.CompareTo((BinaryTree<a>)obj);
        }

        /// <summary>
        /// Combines Item3's hash, then the value's, then Item1's, each mixed with shifted copies of
        /// the running hash. For example, with an Empty Item3 whose hash is 0 and a starting hash
        /// of 1, the first step gives -1640531527 + (0 + 64 + 0) = -1640531463. Arithmetic wraps
        /// silently on overflow.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is BinaryTree<a>.Node node)
            {
                int hash = 1;
                hash = -1640531527 + (node.item3.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, node.item2) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (node.item1.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            // An Empty tree hashes to its Tag, 0.
            return this.Tag;
        }

        public sealed override int GetHashCode()
        {
            // Uses F# generic equality hashing for the stored values, so it agrees with the
            // structural Equals.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public sealed override bool Equals(object obj)
        {
            // The as-cast yields null for both null and non-tree objects, so both return false.
            BinaryTree<a> other = obj as BinaryTree<a>;
            if (other != null)
            {
                // Dispatches to the typed Equals overload for the structural comparison.
                return this.Equals(other);
            }
            return false;
        }

        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(BinaryTree<>.NodeDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Node : BinaryTree<a>
        {
            /// <summary>
            /// All three fields are readonly, so a Node never changes after construction, and
            /// subtrees can be shared between trees.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly BinaryTree<a> item1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly a item2;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly BinaryTree<a> item3;
            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryTree<>))]
            internal Node(BinaryTree<a> item1, a item2, BinaryTree<a> item3)
            {
                this.item1 = item1;
                this.item2 = item2;
                this.item3 = item3;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public BinaryTree<a> Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public a Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item2;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            [DebuggerNonUserCode]
            public BinaryTree<a> Item3
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item3;
                }
            }
        }
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(BinaryTree<>.EmptyDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class _Empty : BinaryTree<a>
        {
            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryTree<>))]
            internal _Empty()
            : base()
            {
            }
        }
        /// <summary>
        /// Debugger proxy for the empty case; it exposes no members, so an empty tree shows no
        /// children.
        /// </summary>
        [SpecialName]
        internal class EmptyDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal BinaryTree<a>._Empty @_obj;
            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryTree<>))]
            public EmptyDebugView(BinaryTree<a>._Empty obj)
            {
                this._obj = obj;
            }
        }
        /// <summary>
        /// Debugger proxy for a node; it exposes the three fields through properties, in place of
        /// the hidden raw fields.
        /// </summary>
        [SpecialName]
        internal class NodeDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal BinaryTree<a>.Node @_obj;
            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BinaryTree<>))]
            public NodeDebugView(BinaryTree<a>.Node obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public BinaryTree<a> Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public a Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item2;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            [DebuggerNonUserCode]
            public BinaryTree<a> Item3
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item3;
                }
            }
        }
    }
}
