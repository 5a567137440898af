/*
 * Wraps a Digraph. Union delegates to the digraph union, and Copy builds a new Graph around the
 * same digraph instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace MathsLib.DataStructures
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class Graph<a>
    {
        internal Digraph<a> digraph;

        public Graph<a> Union(Graph<a> other)
        {
            return new Graph<a>(this.digraph.Union(other.digraph));
        }
        public static Graph<T0> Copy<T0>(Graph<T0> tocopy)
        {
            return new Graph<T0>(tocopy.digraph);
        }
    }
}
