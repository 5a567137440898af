/*
 * Stores a directed graph as an immutable F# map from each vertex to the set of its successor
 * vertices. ContainsEdge is a map lookup followed by a set lookup. FlipEdges expands every map
 * entry into reversed vertex pairs and folds them into a new digraph, starting from Empty. Union
 * and Copy build new digraphs and leave the current one unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using Adapters;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace MathsLib.DataStructures
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class Digraph<a>
    {
        internal FSharpMap<a, FSharpSet<a>> map;
        public bool ContainsEdge(a first, a second)
        {
            FSharpOption<FSharpSet<a>> fSharpOption = MapModule.TryFind<a, FSharpSet<a>>(first, this.map);
            // An F# None option is null at runtime, so this test means the first vertex has an
            // entry.
            if (fSharpOption is object)
            {
                FSharpOption<FSharpSet<a>> value = fSharpOption;
                if (SetModule.Contains<a>(second, value.Value))
                {
                    return true;
                }
            }
            return false;
        }
        public Digraph<a> FlipEdges()
        {
            FSharpFunc<Tuple<a, FSharpSet<a>>, IEnumerable<Tuple<a, a>>> reverse = EdgeHelpers.SetEdgeReverser<a>.Instance;
            // Collect flattens the reversed pairs from each entry into one sequence of edges.
            IEnumerable<Tuple<a, a>> edges = SeqModule.Collect<KeyValuePair<a, FSharpSet<a>>, IEnumerable<Tuple<a, a>>, Tuple<a, a>>(new EdgeHelpers.KeyValueAdapter<a>(reverse), this.map);
            return SeqModule.Fold<Tuple<a, a>, Digraph<a>>(EdgeHelpers.AddEdgeFunc<a>.Instance, Digraph<a>.Empty, edges);
        }
        public Digraph<a> Union(Digraph<a> other)
        {
            // Starts from other and folds each vertex key of this map into it through a merger
            // that holds this digraph.
            return SeqModule.Fold<a, Digraph<a>>(new EdgeHelpers.VertexMerger<a>(this), other, SeqModule.Map<KeyValuePair<a, FSharpSet<a>>, a>(EdgeHelpers.KeyExtractor<a>.Instance, (IEnumerable<KeyValuePair<a, FSharpSet<a>>>)this.map));
        }
        public static Digraph<T0> Copy<T0>(Digraph<T0> tocopy)
        {
            // The copy references the same map, and since F# maps are immutable, neither digraph
            // can alter it for the other.
            return new Digraph<T0>(tocopy.map);
        }
    }
}
