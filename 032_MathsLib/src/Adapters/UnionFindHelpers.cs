/*
 * Provides the function objects a union-find structure over values of T uses: building a
 * standalone tree node per value, registering key–node pairs in the structure's dictionary, and
 * grouping elements into lists keyed by their root's value, which can then be exposed as
 * sequences. The adder and collector reach the structure through a public @this field, so it must
 * be assigned before they run.
 */
using System.Collections.Generic;
using MathsLib;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Adapters {
    // Helpers powering the union find data structure
    internal static class UnionFindHelpers {
        /// <summary>
        /// F# represents None as null, so a node with no parent is returned as is. Otherwise this
        /// moves up exactly one level.
        /// </summary>
        internal static MutableParentPointingTree<T> FindRoot<T>(MutableParentPointingTree<T> tree) {
            FSharpOption<MutableParentPointingTree<T>> parent = tree.parent;
            if (parent == null)
                return tree;
            return parent.Value;
        }

        internal sealed class TreeNodeFactory<T> : FSharpFunc<T, MutableParentPointingTree<T>> {
            internal TreeNodeFactory() {
            }

            public override MutableParentPointingTree<T> Invoke(T value) {
                return new MutableParentPointingTree<T>(value);
            }

            internal static readonly TreeNodeFactory<T> Instance = new TreeNodeFactory<T>();
        }

        internal sealed class UnionFindAdder<T> : OptimizedClosures.FSharpFunc<T, MutableParentPointingTree<T>, Unit> {
            public UnionFind<T> @this;

            /// <summary>
            /// Returning null is the runtime form of F# unit.
            /// </summary>
            public override Unit Invoke(T key, MutableParentPointingTree<T> value) {
                this.@this.dictionary.Add(key, value);
                return null;
            }
        }

        // Groups every element under the root of its tree
        internal sealed class ComponentCollector<T> : FSharpFunc<T, Unit> {
            public UnionFind<T> @this;
            public Dictionary<T, FSharpList<T>> componentDic;

            public override Unit Invoke(T element) {
                // Finds the root of the element's node and uses the root's value as the grouping
                // key.
                T root = this.@this.InternalFind(this.@this.dictionary[element]).head;
                if (componentDic.ContainsKey(root)) {
                    // Prepends, so each group lists elements in reverse of visiting order:
                    // visiting a then b under root r gives [b; a].
                    componentDic[root] = FSharpList<T>.Cons(element, componentDic[root]);
                    return null;
                }
                componentDic.Add(root, FSharpList<T>.Cons(element, FSharpList<T>.Empty));
                return null;
            }
        }

        internal sealed class ListAsEnumerable<T> : FSharpFunc<FSharpList<T>, IEnumerable<T>> {
            internal ListAsEnumerable() {
            }

            /// <summary>
            /// An F# list already implements IEnumerable&lt;T&gt;, so the same list is returned
            /// without copying.
            /// </summary>
            public override IEnumerable<T> Invoke(FSharpList<T> list) {
                return list;
            }

            internal static readonly ListAsEnumerable<T> Instance = new ListAsEnumerable<T>();
        }
    }
}
