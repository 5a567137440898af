/*
 * A disjoint-set structure over T. The dictionary maps each element to its tree node. Find walks a
 * node to its root and repoints nodes on the way. Add registers an element as its own singleton
 * set. Joined reports two elements as linked when their roots are equal. Components groups every
 * registered element by its set.
 */
using System.Collections.Generic;
using Adapters;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    public partial class UnionFind<T>
    {
        internal Dictionary<T, MutableParentPointingTree<T>> dictionary;

        internal MutableParentPointingTree<T> InternalFind(MutableParentPointingTree<T> tree)
        {
            var parent = UnionFindHelpers.FindRoot(tree);
            // When FindRoot returns the node itself, the node is taken as its own root.
            if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(parent, tree))
                return tree;
            var root = InternalFind(parent);
            // Path compression: after the recursive call, each node on the path points straight at
            // the root, so later finds take fewer steps.
            tree.parent = FSharpOption<MutableParentPointingTree<T>>.Some(root);
            return UnionFindHelpers.FindRoot(tree);
        }

        internal FSharpOption<MutableParentPointingTree<T>> Find(T comparand)
        {
            MutableParentPointingTree<T> treeToBeFound;
            if (!dictionary.TryGetValue(comparand, out treeToBeFound))
                return null;
            return FSharpOption<MutableParentPointingTree<T>>.Some(InternalFind(treeToBeFound));
        }

        public void Add(T comparand)
        {
            // Adding an element that is already present is ignored, so its existing links are
            // kept.
            if (!dictionary.ContainsKey(comparand))
                dictionary.Add(comparand, new MutableParentPointingTree<T>(comparand));
        }

        public bool Joined(T left, T right)
        {
            var leftRoot = Find(left);
            var rightRoot = Find(right);
            return leftRoot != null
                && rightRoot != null
                && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(leftRoot.Value, rightRoot.Value);
        }

        public IEnumerable<IEnumerable<T>> Components()
        {
            var components = new Dictionary<T, FSharpList<T>>();
            // ComponentCollector visits every registered key and fills the components dictionary.
            SeqModule.Iterate<T>(new UnionFindHelpers.ComponentCollector<T>(this, components), dictionary.Keys);
            return SeqModule.Map<FSharpList<T>, IEnumerable<T>>(UnionFindHelpers.ListAsEnumerable<T>.Instance, components.Values);
        }

        public static UnionFind<T> Empty
        {
            get { return new UnionFind<T>(SeqModule.Empty<T>()); }
        }
    }
}
