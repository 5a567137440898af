/*
 * Supplies F# closure objects for graph code built on F# maps and sets. Some turn a vertex and its
 * neighbours into reversed (neighbour, vertex) pairs, adapt map entries to tuples, add edges to a
 * Digraph one at a time, merge a vertex's neighbour sets from two digraphs, or read keys from map
 * entries. KeyValueAdapter lets a tuple-taking reverser such as SetEdgeReverser run over map
 * entries, and AddEdgeFunc and VertexMerger take an accumulated Digraph plus one item, as a fold
 * step does. Graphs delegates neighbour lookup and union to a Graph's Digraph.
 * HigherOrderFunctions holds closures that store the functions and settings given to their
 * constructors.
 */
using System;
using System.Collections.Generic;

using MathsLib.DataStructures;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.OptimizedClosures;

using BinaryLeafTrees = MathsLib.DataStructures.BinaryLeafTrees;
namespace Adapters {
  internal static class EdgeHelpers {
    /// <summary>
    /// Reverses each edge: (1, [2; 3]) yields (2, 1) then (3, 1). Seq.map is lazy, so pairs are
    /// built only as the result is enumerated, and an empty neighbour sequence gives an empty
    /// result.
    /// </summary>
    internal static IEnumerable<Tuple<c, b>> PairWithVertex<b, c>(Tuple<b, IEnumerable<c>> vertexAndNeighbours) {
      b vertex = vertexAndNeighbours.Item1;
      return Microsoft.FSharp.Collections.SeqModule.Map<c, Tuple<c, b>>(
        new VertexPairer<b, c>(vertex),
        vertexAndNeighbours.Item2
          );
    }
    /// <summary>
    /// Captures the vertex so the same value is paired with every neighbour mapped over.
    /// </summary>
    internal sealed class VertexPairer<b, c> : FSharpFunc<c, Tuple<c, b>> {
      public  b vertex;
      internal VertexPairer(
        b vertex) {
        this.vertex = vertex;
      }
      public override Tuple<c, b> Invoke(c neighbour) => Tuple.Create(neighbour, vertex);
    }
    /// <summary>
    /// Two-step generic type function: Specialize fixes the vertex type b, the returned
    /// PairerSpecializer's Specialize fixes the neighbour type c, and the result is an
    /// EdgeReversalFunc.
    /// </summary>
    internal sealed class GenericFactory : FSharpTypeFunc {
      internal GenericFactory() {
      }
      public override object Specialize<b>() => new PairerSpecializer<b>(this);
      internal static readonly GenericFactory Instance = new GenericFactory();
    }
    internal sealed class PairerSpecializer<b> : FSharpTypeFunc {
      public GenericFactory Factory;
      internal PairerSpecializer(
        GenericFactory factory) {
        Factory = factory;
      }
      public override object Specialize<c>() => new EdgeReversalFunc<b, c>(Factory, this);
    }
    /// <summary>
    /// Wraps PairWithVertex as an F# function value; Invoke does not read the factory and
    /// specializer fields.
    /// </summary>
    internal sealed class EdgeReversalFunc<b, c> : FSharpFunc<Tuple<b, IEnumerable<c>>, IEnumerable<Tuple<c, b>>> {
      public GenericFactory Factory;
      public PairerSpecializer<b> Specializer;
      internal EdgeReversalFunc(
        GenericFactory factory,
        PairerSpecializer<b> specializer) {
        Factory = factory;
        Specializer = specializer;
      }
      public override IEnumerable<Tuple<c, b>> Invoke(Tuple<b, IEnumerable<c>> vertexAndNeighbours) {
        return PairWithVertex<b, c>(vertexAndNeighbours);
      }
    }
    /// <summary>
    /// Same reversal when vertices and neighbours share a type; an FSharpSet enumerates in sorted
    /// order, so pairs come out ordered by neighbour.
    /// </summary>
    internal sealed class SetEdgeReverser<a> : FSharpFunc<Tuple<a, FSharpSet<a>>, IEnumerable<Tuple<a, a>>> {
      internal SetEdgeReverser() {
      }
      public override IEnumerable<Tuple<a, a>> Invoke(Tuple<a, FSharpSet<a>> vertexAndNeighbours) {
        var vertex = vertexAndNeighbours.Item1;
        var neighbours = vertexAndNeighbours.Item2;
        return PairWithVertex<a, a>(new Tuple<a, IEnumerable<a>>(vertex, neighbours));
      }
      internal static readonly SetEdgeReverser<a> Instance = new SetEdgeReverser<a>();
    }


    /// <summary>
    /// Converts a map entry to a (key, value) tuple so a tuple-taking function, such as
    /// SetEdgeReverser, can be applied to each entry of a map.
    /// </summary>
    internal sealed class KeyValueAdapter<a> : FSharpFunc<KeyValuePair<a, FSharpSet<a>>, IEnumerable<Tuple<a, a>>> {
      public  FSharpFunc<Tuple<a, FSharpSet<a>>, IEnumerable<Tuple<a, a>>> func2;
      internal KeyValueAdapter(
        FSharpFunc<Tuple<a, FSharpSet<a>>, IEnumerable<Tuple<a, a>>> func2) {
        this.func2 = func2;
      }
      public override IEnumerable<Tuple<a, a>> Invoke(KeyValuePair<a, FSharpSet<a>> entry) => func2.Invoke(Tuple.Create(entry.Key, entry.Value));
    }
    /// <summary>
    /// A two-argument optimized closure that takes the accumulated digraph and one edge, so it can
    /// serve as a fold step; the result is whatever AddEdge returns.
    /// </summary>
    internal sealed class AddEdgeFunc<a> : FSharpFunc<Digraph<a>, Tuple<a, a>, Digraph<a>> {
      internal AddEdgeFunc() {
      }
      public override Digraph<a> Invoke(Digraph<a> amap, Tuple<a, a> edge) {
        var vertex1 = edge.Item1;
        var vertex2 = edge.Item2;
        return amap.AddEdge(vertex1, vertex2);
      }
      internal static readonly AddEdgeFunc<a> Instance = new AddEdgeFunc<a>();
    }
    internal sealed class VertexMerger<a> : FSharpFunc<Digraph<a>, a, Digraph<a>> {
      public Digraph<a> @this;
      public override Digraph<a> Invoke(Digraph<a> digraph, a vertex) {
        // F# represents an absent option as null, so the null checks below test whether each map
        // has the vertex.
        var digraphEntry = Microsoft.FSharp.Collections.MapModule.TryFind<a, FSharpSet<a>>(vertex, digraph.map);
        var optionAfterRemoval = Microsoft.FSharp.Collections.MapModule.TryFind<a, FSharpSet<a>>(vertex, @this.map);
        FSharpOption<FSharpSet<a>> ownEntry;
        FSharpOption<FSharpSet<a>> unmergedEntry;
        if (optionAfterRemoval != null) {
          ownEntry = optionAfterRemoval;
          if (digraphEntry != null) {
            var beforeRemoval = digraphEntry.Value;
            var afterRemoval = ownEntry.Value;
            var mapAfterRemoval = digraph.map.Remove(vertex);
            // Set + is union: if digraph maps v to {2} and @this maps v to {3}, v ends up mapped
            // to {2, 3}.
            var mergedNeighbours = beforeRemoval + afterRemoval;
            return new Digraph<a>(mapAfterRemoval.Add(vertex, mergedNeighbours));
          }
          unmergedEntry = ownEntry;
        }
        else {
          // Reached only when @this has no entry for the vertex.
          throw new Exception("This should never happen");
        }
        var ownNeighbours = unmergedEntry.Value;
        // The accumulator lacks the vertex, so @this's neighbour set is copied in as it is.
        return new Digraph<a>(digraph.map.Add(vertex, ownNeighbours));
      }
    }
    internal sealed class KeyExtractor<a> : FSharpFunc<KeyValuePair<a, FSharpSet<a>>, a> {
      internal KeyExtractor() {
      }

      /// <summary>
      /// The result is the entry's key; the tuple is built only to take its first item.
      /// </summary>
      public override a Invoke(KeyValuePair<a, FSharpSet<a>> entry) => Tuple.Create(entry.Key, entry.Value).Item1;
      internal static readonly KeyExtractor<a> Instance = new KeyExtractor<a>();
    }
  }
}
namespace MathsLib.DataStructures {
  public static class Graphs {
    /// <summary>
    /// A vertex's neighbours are its out-neighbours in the underlying digraph.
    /// </summary>
    public static FSharpSet<a> neighbours<a>(Graph<a> graph, a vertex) => graph.digraph.OutNeighbours(vertex);
    /// <summary>
    /// Combines the two graphs by taking the union of their digraphs.
    /// </summary>
    public static Graph<a> union<a>(Graph<a> first, Graph<a> second) => new Graph<a>(first.digraph.Union(second.digraph));
  }
}
namespace MathsLib {
  public static partial class HigherOrderFunctions {
    internal sealed class IdentityFunc<b> : FSharpFunc<b, b> {
      internal IdentityFunc() {
      }
      public override b Invoke(b x) => x;
      internal static readonly IdentityFunc<b> Instance = new IdentityFunc<b>();
    }
    internal sealed partial class TreeFolder<b> : FSharpFunc<BinaryLeafTrees.BinaryLeafTree<b>, b> {
      /// <summary>
      /// Holds a depth count, a curried two-argument merge and a function for leaf values, all
      /// taken from the constructor.
      /// </summary>
      public int mergeParallelTodepth;
      public FSharpFunc<b, FSharpFunc<b, b>> merge;
      public FSharpFunc<b, b> leafmap;
      internal TreeFolder(
        int mergeParallelTodepth,
        FSharpFunc<b, FSharpFunc<b, b>> merge,
        FSharpFunc<b, b> leafmap) {
        this.mergeParallelTodepth = mergeParallelTodepth;
        this.merge = merge;
        this.leafmap = leafmap;
      }
    }
    internal sealed partial class SplitFolder<a, b> : FSharpFunc<a, b> {
      /// <summary>
      /// splitOrDoBase maps an input to a SplitOrLeafValue, and func2 reduces a BinaryLeafTree of
      /// results to one value, which is the type a TreeFolder has.
      /// </summary>
      public FSharpFunc<a, BinaryLeafTrees.SplitOrLeafValue<a, b>> splitOrDoBase;
      public FSharpFunc<BinaryLeafTrees.BinaryLeafTree<b>, b> func2;
      internal SplitFolder(
        FSharpFunc<a, BinaryLeafTrees.SplitOrLeafValue<a, b>> splitOrDoBase,
          FSharpFunc<BinaryLeafTrees.BinaryLeafTree<b>, b> func2) {
        this.splitOrDoBase = splitOrDoBase;
        this.func2 = func2;
      }
    }
    internal sealed partial class OptionalStepper<a> : FSharpFunc<a, FSharpOption<Tuple<a, a>>> {
      /// <summary>
      /// The step function this closure is built from.
      /// </summary>
      public FSharpFunc<a, a> func;
      internal OptionalStepper(
        FSharpFunc<a, a> func) {
        this.func = func;
      }
    }
    internal sealed partial class SequenceGenerator<a> : FSharpFunc<a, IEnumerable<a>> {
      /// <summary>
      /// Generator returning either nothing or a pair of values, the shape used to unfold a
      /// sequence.
      /// </summary>
      public FSharpFunc<a, FSharpOption<Tuple<a, a>>> generator;
      internal SequenceGenerator(
        FSharpFunc<a, FSharpOption<Tuple<a, a>>> generator) {
        this.generator = generator;
      }
    }
    internal sealed partial class KeepGoingPredicate<a> : FSharpFunc<a, bool> {
      /// <summary>
      /// Predicate stored for the closure.
      /// </summary>
      public FSharpFunc<a, bool> keepGoing;
      internal KeepGoingPredicate(
        FSharpFunc<a, bool> keepGoing) {
        this.keepGoing = keepGoing;
      }
    }
    internal sealed partial class FirstMatch<a> : FSharpFunc<IEnumerable<a>, a> {
      /// <summary>
      /// Predicate used to pick an element from a sequence.
      /// </summary>
      public FSharpFunc<a, bool> predicate;
      internal FirstMatch(
        FSharpFunc<a, bool> predicate) {
        this.predicate = predicate;
      }
    }
    internal sealed partial class ComposedExpansion<a> : FSharpFunc<a, a> {
      /// <summary>
      /// func1 expands a value into a sequence, and func2 reduces such a sequence back to one
      /// value.
      /// </summary>
      public FSharpFunc<a, IEnumerable<a>> func1;
      public FSharpFunc<IEnumerable<a>, a> func2;
      internal ComposedExpansion(
        FSharpFunc<a, IEnumerable<a>> func1,
        FSharpFunc<IEnumerable<a>, a> func2) {
        this.func1 = func1;
        this.func2 = func2;
      }
    }
  }
}
