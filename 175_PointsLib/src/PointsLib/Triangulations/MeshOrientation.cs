/*
 * Groups a triangle mesh into connected components and orients each component from a chosen
 * starting triangle. consistentComponents first drops duplicate triangles and builds a dictionary
 * from each triangle to its neighbours. It then hands that dictionary to CollectComponents, which
 * keeps taking the first remaining key, passes it through the starting function, and splits off a
 * component together with the dictionary left over. OrderReachableTriangles walks triangles
 * breadth first and removes each visited one from the shared dictionary, so one call emits a
 * triangle at most once. A second set of helpers builds an edge-to-triangles dictionary from each
 * triangle's three directed edges, and the nested FSharpFunc subclasses are function objects
 * handed to F# collection functions, several of them holding a dictionary they query or mutate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Triangulations
{
    /// <summary>
    /// this class is intended to provide oreintation information neccesery for voxilization.
    /// </summary>
    public static partial class  MeshOrientation
    {
        /// <summary>
        /// eeturns edges over the triangle, opersatign on an IPoint or just a DPoint
        /// </summary>
        /// <param name="triangle"></param>
        /// <returns></returns>
        internal static Microsoft.FSharp.Collections.FSharpList<Edge> edges<a>(a triangle) where a : ITriangle
        {
            // Edges follow the winding v1 to v2 to v3 and back to v1, so each edge is directed.
            // The nested Cons calls build the list (v1,v2), (v2,v3), (v3,v1) in that order, and a
            // triangle given as (v2,v1,v3) yields the reversed edges.
            I3DCoordinate v1 = triangle.Vertex1;
             I3DCoordinate v2 = triangle.Vertex2;
             I3DCoordinate v3 = triangle.Vertex3;
            return
                Microsoft.FSharp.Collections.FSharpList<Edge>.Cons(new Edge(v1, v2),
                    Microsoft.FSharp.Collections.FSharpList<Edge>.Cons(new Edge(v2, v3),
                        Microsoft.FSharp.Collections.FSharpList<Edge>.Cons(new Edge(v3, v1), Microsoft.FSharp.Collections.FSharpList<Edge>.Empty)));
        }
        /// <summary>
        /// boolean function that checks whether an edge is in a list of edges.
        /// </summary>
        /// <param name="edge"></param>
        /// <param name="e"></param>
        /// <param name="remaining"></param>
        /// <returns></returns>
        internal static bool ContainsEdge<a>(Edge edge, a e, Microsoft.FSharp.Collections.FSharpList<Edge> remaining) 
        {
            // Walks the F# list one node per pass. The empty list is the node whose TailOrNull is
            // null, so reaching it means no match was found. The loop variables are reassigned as
            // a tail call would pass them.
            while (true) {
                if (remaining.TailOrNull == null)
                    return false;
                else {
                    var current = remaining;
                    var rest = current.TailOrNull;
                    var candidate = current.HeadOrDefault;
                    // The comparer-taking Equals compares start to start and end to end, so
                    // direction matters. Example: searching for (A,B) in [(B,A); (A,B)] fails on
                    // the first node and returns true on the second.
                    if (edge.Equals(candidate, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
                        return true;
                    }
                    else {
                        var nextEdge = edge;
                        var nextE = e;
                        var nextRemaining = rest;
                        e = nextE;
                        remaining = nextRemaining;
                        edge = nextEdge;
                       continue;
                    }
                }
            }
        }
        internal static System.Collections.Generic.IEnumerable<Edge> unorderedEdges<a>(System.Collections.Generic.IEnumerable<a> mesh) where a : ITriangle
        {
            // Collect joins the three edges of every triangle in mesh order. Distinct with the
            // UnorderedEquality comparer keeps the first edge of each group that comparer treats
            // as equal. Distinct is lazy, so the mesh is enumerated only when the result is.
            return Microsoft.FSharp.Collections.SeqModule.Collect<a, Microsoft.FSharp.Collections.FSharpList<Edge>, Edge>(TriangleEdges<a>.Instance, mesh).Distinct(new UnorderedEquality());
        }
        /// <summary>
        /// adds a triangle to the list of triangles adjacent to an edge in a dictionary keyed by edges.
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="triangle"></param>
        /// <param name="edge"></param>
        /// <returns></returns>
        internal static void addTriangleToEdge<a>(Dictionary<Edge,Microsoft.FSharp.Collections.FSharpList<a>> dictionary,a triangle, Edge edge) 
        {
            // ContainsKey and the indexer both use the dictionary's comparer, so an edge equal to
            // an existing key under it joins that key's list. Cons puts the newest triangle first:
            // adding T1 and then T2 to one edge leaves [T2; T1].
            if (dictionary.ContainsKey(edge))
            {
                dictionary[edge] = Microsoft.FSharp.Collections.FSharpList<a>.Cons(triangle, dictionary[edge]);
            }
            else 
            {
                // A key not yet present starts a one-element list.
                dictionary.Add(edge, Microsoft.FSharp.Collections.FSharpList<a>.Cons(triangle, Microsoft.FSharp.Collections.FSharpList<a>.Empty));
            }
        }
        /// <summary>
        /// takes a mesh and a dictionary and adds a triangle to the dictionary by way of its edges.
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="triangle"></param>
        internal static void addTriangle<a>(System.Collections.Generic.Dictionary<Edge, Microsoft.FSharp.Collections.FSharpList<a>> dictionary, a triangle) where a :ITriangle
        {
            // The triangle is added under each of its three directed edges. If two of those edges
            // compare equal under the dictionary's comparer, that key's list holds the triangle
            // twice.
            Microsoft.FSharp.Collections.FSharpList<Edge> edgestream = edges<a>(triangle);
            // EdgeTriangleAdder carries the dictionary and the triangle, so Iterate can call
            // addTriangleToEdge once per edge.
            Microsoft.FSharp.Collections.SeqModule.Iterate(new EdgeTriangleAdder<a>(dictionary, triangle), edgestream);
            return;
         }
        /// <summary>
        /// edgestriangledictionary
        /// creates a dictionary where each edge corresponds to a list of triangles adjacent to this edge, 
        /// so triangles will be listed twice if they have edges in common.
        /// </summary>
        /// <param name="triangles"></param>
        /// <returns></returns>
        internal static System.Collections.Generic.Dictionary<Edge, Microsoft.FSharp.Collections.FSharpList<a>> edgesWithAdjacentTriangles<b, a>(b triangles) 
            where b : System.Collections.Generic.IEnumerable<a> 
            where a : ITriangle
        {
            // The edge keys are compared with UnorderedEquality, so that comparer decides which
            // edges share a triangle list. Triangles are added in input order, so each list ends
            // up newest first.
            var edgesToAdjacentTriangles =
                new System.Collections.Generic.Dictionary<Edge, Microsoft.FSharp.Collections.FSharpList<a>>(new UnorderedEquality());
            Microsoft.FSharp.Collections.SeqModule.Iterate(new TriangleAdder<a>(edgesToAdjacentTriangles) , (System.Collections.Generic.IEnumerable<a>)triangles); 
            return edgesToAdjacentTriangles;
        }
        internal static Microsoft.FSharp.Core.FSharpFunc<ITriangle, ITriangle> ConstantTriangleFunc(ITriangle tri)
        {
            // Wraps tri in a ConstantTriangleFunc2 so that ListModule.Map in NeighboursOf can
            // apply it to each neighbour. The value it yields is set by that class's Invoke.
            return new ConstantTriangleFunc2(tri);
        }
        /// <summary>
        /// returns the neighbours of a triangle that are still in the dictionary, mapped through a function of the triangle.
        /// </summary>
        /// <param name="unorderedneighboutDictionary"></param>
        /// <param name="tri"></param>
        internal static Microsoft.FSharp.Collections.FSharpList<ITriangle> NeighboursOf<a>(System.Collections.Generic.Dictionary<ITriangle, a> unorderedneighboutDictionary, ITriangle tri) where a : System.Collections.Generic.IEnumerable<ITriangle>
        {
            a neighbours;
            // The lookup uses the dictionary's own comparer. A triangle that is absent throws
            // KeyNotFoundException with the message "tri" rather than giving an empty list.
            if (unorderedneighboutDictionary.TryGetValue(tri, out neighbours))
            { }
            else 
            {
                throw new System.Collections.Generic.KeyNotFoundException("tri");
            }
            
            // Only neighbours still present as keys pass the filter. ToList forces the lazy filter
            // at once, before OrderReachableTriangles removes tri, so the filter sees the
            // dictionary as it is at this call, with tri itself still a key.
            var remaining = Microsoft.FSharp.Collections.SeqModule.ToList<ITriangle>(
                Microsoft.FSharp.Collections.SeqModule.Filter<ITriangle>(new ContainsKeyFilter<a>(unorderedneighboutDictionary), neighbours));
            // Map keeps the length and order of the list and passes each remaining neighbour
            // through the function built from tri.
            return Microsoft.FSharp.Collections.ListModule.Map<ITriangle, ITriangle>(ConstantTriangleFunc(tri), remaining);
        }
        /// <summary>
        ///  structured like tail recursion to buld the consistent component
        /// </summary>
        /// <param name="unorderedneighboutDictionary"></param>
        /// <param name="inpile"></param>
        /// <param name="outpile"></param>
        internal static  Microsoft.FSharp.Collections.FSharpList<ITriangle> OrderReachableTriangles<a>(System.Collections.Generic.Dictionary<ITriangle, a> unorderedneighboutDictionary, Microsoft.FSharp.Collections.FSharpList<ITriangle> inpile, Microsoft.FSharp.Collections.FSharpList<ITriangle> outpile)
            where a : System.Collections.Generic.IEnumerable<ITriangle>
        {
            
            // Treats inpile as a queue, and an empty list (TailOrNull null) ends the loop. The
            // caller's dictionary is mutated: every triangle emitted is removed, so afterwards it
            // holds only the triangles this walk did not reach.
            while (inpile.TailOrNull != null)
            {
                Microsoft.FSharp.Collections.FSharpList <ITriangle > current;
                Microsoft.FSharp.Collections.FSharpList<ITriangle> ts;
                ITriangle tri;
                current = inpile;
                
                // A head still in the dictionary is visited. A head already removed was queued
                // twice or visited earlier and is simply dropped, which is how duplicates in
                // inpile are absorbed.
                if (unorderedneighboutDictionary.ContainsKey(current.HeadOrDefault))
                {
                    ts = current.TailOrNull;
                    tri = current.HeadOrDefault;
                    // New neighbours go to the end of the queue, giving breadth-first order.
                    // Example: inpile [A] with remaining neighbours B and C becomes [B; C], and A
                    // is then removed and emitted. On the next pass B is visited, and its own
                    // remaining neighbours are appended after C. op_Append copies ts, so each step
                    // costs time in proportion to the queue length.
                    var nextInpile = Microsoft.FSharp.Core.Operators.op_Append(ts, NeighboursOf(unorderedneighboutDictionary, tri));
                    // Removal happens after NeighboursOf has read the dictionary and before the
                    // next pass, so this call never emits tri again.
                    var removed = unorderedneighboutDictionary.Remove(tri);
                    if (removed) { }
                    else 
                    {
                        throw new System.Exception(" this is set up wrong");
                    }
                     
                    var sameDictionary = unorderedneighboutDictionary;
                    // Cons puts the latest visit first, so the result is in reverse visiting
                    // order. Visiting A, B and C gives [C; B; A] in front of the outpile that was
                    // passed in.
                    var nextOutpile = Microsoft.FSharp.Collections.FSharpList<ITriangle>.Cons(tri, outpile);
                    inpile = nextInpile;
                    outpile = nextOutpile;
                    unorderedneighboutDictionary = sameDictionary;
                   
                    continue;
                }
                
                // A skipped head adds nothing to the output; only the queue shrinks.
                ts = current.TailOrNull;
                tri = current.HeadOrDefault;
                var unchangedDictionary = unorderedneighboutDictionary;
                var restOfInpile = ts;
                inpile = restOfInpile;
                unorderedneighboutDictionary = unchangedDictionary;
                continue;
                
            }
            // With an empty inpile, the outpile passed in is returned unchanged.
            return outpile;
        }
        /// <summary>
        /// returbns wheter or not a trirngle is oriented towards teh mroigin, as determines by its coordinate.
        /// </summary>
        /// <param name="triangle"></param>
        internal static bool isTowardOrigin<a>(a triangle) where a : ITriangle
        {
            // The winding's normal (v2-v1)×(v3-v1) faces the origin when it points against v1. For
            // example, v1=(0,0,1), v2=(1,0,1), v3=(0,1,1) gives (0,0,1)·(0,0,1)=1, so the result is
            // false, and the reversed triangle gives true.
            var v1 = triangle.Vertex1.AsVector3d();
            var v2 = triangle.Vertex2.AsVector3d();
            var v3 = triangle.Vertex3.AsVector3d();
            // A zero product, as for a degenerate triangle or a plane through the origin, is not
            // below zero, so such triangles count as not facing the origin.
            return ((v2 - v1).Cross(v3 - v1).Dot(v1)) < 0;
        }
        /// <summary>
        /// returns a list of consistent components. each component is started from a remaining triangle
        /// passed through the starting function, and the size of each component is printed.
        /// </summary>
        /// <param name="startingTrianglesProcessor"></param>
        /// <param name="components"></param>
        /// <param name="inDic"></param>
        internal static  Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<ITriangle>> CollectComponents<a, b>(Microsoft.FSharp.Core.FSharpFunc<ITriangle, a> startingTrianglesProcessor,
            Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<ITriangle>> components, System.Collections.Generic.Dictionary<ITriangle, b> inDic)
            where a : ITriangle
            where b : System.Collections.Generic.IEnumerable<ITriangle>
        {
            // Each pass seeds a component from the key the dictionary enumerates first. Dictionary
            // enumeration order is not sorted, so the seed depends on the history of additions and
            // removals.
            while (true) {
                Microsoft.FSharp.Core.FSharpOption<ITriangle> head;
                var keys = inDic.Keys;
                // TryHead gives null when there are no keys, since F# represents None as null.
                // That ends the loop with the components gathered so far.
                head = Microsoft.FSharp.Collections.SeqModule.TryHead(keys);
                if (head != null) {

                }
                else { return components; }
                var tri = head.Value;
                // The seed goes through startingTrianglesProcessor before
                // consistantComponentAndRemainder receives it together with the current
                // dictionary. The returned pair holds the component and the dictionary to continue
                // with.
                var result = consistantComponentAndRemainder(inDic, startingTrianglesProcessor.Invoke(tri));
                var remnant = result.Item2;
                var comp = result.Item1;
                // The component's triangle count is written to standard output with "%d" and no
                // newline, so successive counts run together: sizes 12 and then 3 print as "123".
                Microsoft.FSharp.Core.PrintfModule.PrintFormatToTextWriter(Console.Out,
                    new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>,
                    System.IO.TextWriter, Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit, int>("%d")).Invoke(comp.Length);
                var sameProcessor = startingTrianglesProcessor;
                // Cons means the component found last ends up first in the result.
                var nextComponents = Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<ITriangle>>.Cons(comp, components);
                
                // The next pass works on the remainder, so the loop ends only once a remainder has
                // no keys.
                inDic = remnant;
                components = nextComponents;
                startingTrianglesProcessor = sameProcessor;
                continue;
            }
        }
        /// <summary>
        /// returns a list of list of consistent componts described above
        /// </summary>
        /// <param name="startingTrianglesProcessor"></param>
        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
        public static System.Collections.Generic.IEnumerable<IEnumerable<ITriangle>> consistentComponents<a> (Microsoft.FSharp.Core.FSharpFunc<ITriangle, a> startingTrianglesProcessor, System.Collections.Generic.IEnumerable<ITriangle> mesh) 
            where a : ITriangle
        {
            // Triangles that are equal under TriangleRotationsRefEqComparer are dropped, keeping
            // the first occurrence. Distinct is lazy and runs only when it is enumerated.
            var distinctmesh = mesh.Distinct(new TriangleRotationsRefEqComparer<ITriangle>());
            // Keys are compared with TriangleUnorderedRefEqComparer. Dictionary.Add throws
            // ArgumentException if two triangles from trianglesWithNeighbours are equal under that
            // comparer.
            var startingDictionary = new Dictionary<ITriangle, System.Collections.Generic.IEnumerable<ITriangle>>(new TriangleUnorderedRefEqComparer());
            var trianglesWithNeighbours = MeshOrientation.trianglesWithNeighbours<ITriangle>(distinctmesh);
            // StartingDictionaryAdder stores each (triangle, neighbours) pair, and this dictionary
            // is then consumed by CollectComponents.
            Microsoft.FSharp.Collections.SeqModule.Iterate(new StartingDictionaryAdder( startingDictionary), trianglesWithNeighbours);
            // The list comes back with the component found last at its front.
            Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<ITriangle>> components = CollectComponents<a, System.Collections.Generic.IEnumerable<ITriangle>>(startingTrianglesProcessor, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<ITriangle>>.Empty, startingDictionary);
            // For an empty mesh there are no components, and an empty list stands in for the head.
            var head = components.IsEmpty ? Microsoft.FSharp.Collections.FSharpList<ITriangle>.Empty : Microsoft.FSharp.Collections.SeqModule.Head<Microsoft.FSharp.Collections.FSharpList<ITriangle>>(components);
            var firstComponentSize = Microsoft.FSharp.Collections.SeqModule.Length<ITriangle>(head);
            // SeqModule.Map is lazy, so each list is exposed as a sequence only on enumeration.
            // The components themselves have already been computed by this point.
            return Microsoft.FSharp.Collections.SeqModule.Map(ListToSequence.Instance, components);
        }
        /// <summary>
        /// method to call this from c#. takes a system.func instatce as its function argument
        /// </summary>
        /// <param name="startAction"></param>
        public static System.Collections.Generic.IEnumerable<System.Collections.Generic.IEnumerable<ITriangle>> systemFuncComponents<a>(System.Func<ITriangle, a> startAction, System.Collections.Generic.IEnumerable<ITriangle> mesh) where a : ITriangle
        {
            // SystemFuncAdapter holds the delegate so it can be passed where an F# function value
            // is expected.
            return consistentComponents<a>(new SystemFuncAdapter<a>(startAction), mesh);
        }
        /// <summary>
        /// utility method for getting asequence of triangles toawrds the origni.
        /// </summary>
        /// <param name="mesh"></param>
        public static System.Collections.Generic.IEnumerable<IEnumerable<ITriangle>> componentsTowardOrigin(System.Collections.Generic.IEnumerable<ITriangle> mesh)
        {
            // Each component's seed passes through putTowardsOrigin before its component is built.
            return consistentComponents<ITriangle>(PutTowardsOriginFunc.Instance, mesh);
            
        }
        /// <summary>
        /// method to call conistent components with a function that orients in teh pooposite direction of thw first.
        /// </summary>
        /// <param name="mesh"></param>
        public static System.Collections.Generic.IEnumerable<IEnumerable<ITriangle>> conponentsAwayFromOrigin(System.Collections.Generic.IEnumerable<ITriangle> mesh)
        {
            // The seed is first put toward the origin and then reversed, so it is oriented
            // opposite to the seed that componentsTowardOrigin uses.
            return consistentComponents<ITriangle>(PutAwayFromOriginFunc.Instance, mesh);
        }


        /// <summary>
        /// an Edge over two floating point triples. includes IStructuralEquatble for structural comparison.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        [System.Serializable]
        public sealed class Edge : System.IEquatable<Edge>, System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// the starpoint oft eh edge
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly I3DCoordinate startVertex;
            /// <summary>
            /// the end pont ofthe edge.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly I3DCoordinate endVertex;
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public I3DCoordinate Start
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get { return startVertex; }
            }
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public I3DCoordinate End
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get { return endVertex; }
            }

            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields, typeof(Edge))]
            /// <summary>
            /// creats an Edge consisting of two IPoints
            /// </summary>
            /// <param name="start"></param>
            /// <param name="end"></param>
            public Edge(I3DCoordinate start, I3DCoordinate end)
            {
                // The endpoints are stored as given, and their order fixes the edge's direction
                // for equality and hashing.
                startVertex = start;
                endVertex = end;
            }
            public override string ToString()
            {
                // %+A is F# structured formatting, so the output shows the record's fields.
                var spec = new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Edge, string>, Microsoft.FSharp.Core.Unit, string, string, Edge>("%+A");
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(spec).Invoke(this);
            }

            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this == null)
                {
                    return 0;
                }
                else
                {
                    // The end vertex is folded in first and the start vertex second. Each step
                    // adds a constant, the field's hash under comp, and shifted copies of the
                    // previous value, and the arithmetic wraps on overflow unless the code is
                    // compiled as checked. Because hash starts at 0, the first step is just the
                    // constant plus the end vertex's hash. The fixed order means Edge(a,b) and
                    // Edge(b,a) usually hash differently, which matches the directed Equals.
                    int hash = 0;
                    hash = (-1640531527 + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare
                        .GenericHashWithComparerIntrinsic(comp, this.endVertex) + (((hash << 6) + (hash >> 2))));
                    hash = (-1640531527 + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare
                        .GenericHashWithComparerIntrinsic(comp, this.startVertex) + (((hash << 6) + (hash >> 2))));
                    return hash;
                }
            }
            public sealed override int GetHashCode()
            {
                // Uses the F# generic comparer, so the result agrees with Equals(object, comp)
                // when that is called with the same comparer.
                return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this == null)
                {
                    return obj == null;
                }
                // An obj that is null or not an Edge gives false.
                var objEdge = obj as Edge;
                if (objEdge != null)
                {
                    // The start vertices are compared first, and a mismatch there returns false
                    // without checking the end vertices.
                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.startVertex, objEdge.startVertex))
                    {
                        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.endVertex, objEdge.endVertex);
                    }
                    else
                    { 
                        return false; }

                }
                else
                {
                    return false;
                }
            }
            public bool Equals(Edge obj)
            {
                if (this == null)
                {
                    return obj == null;
                }
                else if (obj == null)
                {
                    return false;
                }
                else
                {
                    // This overload uses GenericEqualityERIntrinsic instead of a passed comparer.
                    // Both fields must match in the same direction, so an edge does not equal its
                    // reverse.
                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.startVertex, obj.startVertex))
                    {
                        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.endVertex, obj.endVertex);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            
            public sealed override bool Equals(object obj)
            {
                var other = obj as Edge;
                if (other != null)
                {
                    // Delegates to the typed overload, so object equality follows the same
                    // directed rule.
                    return Equals(other);
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Wraps edges as an F# function and is shared through Instance, so unorderedEdges does not
        /// allocate a new wrapper on each call.
        /// </summary>
        [Serializable]
        internal sealed class TriangleEdges<a> : Microsoft.FSharp.Core.FSharpFunc<a, Microsoft.FSharp.Collections.FSharpList<Edge>> where a:ITriangle
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal TriangleEdges() {}
            public override Microsoft.FSharp.Collections.FSharpList<Edge> Invoke(a triangle)
            {
                return MeshOrientation.edges<a>(triangle);
            }

            internal static readonly TriangleEdges<a> Instance = new TriangleEdges<a>();
        }
        /// <summary>
        /// Closure created by addTriangle. Invoke adds the held triangle under the given edge,
        /// mutating the held dictionary, and returns null because F# represents the unit value as
        /// null.
        /// </summary>
        [Serializable]
        internal sealed class EdgeTriangleAdder<a> : Microsoft.FSharp.Core.FSharpFunc<Edge, Microsoft.FSharp.Core.Unit> where a:ITriangle 
        { 
            public Dictionary<Edge, Microsoft.FSharp.Collections.FSharpList<a>> dictionary;
            public a triangle;
            [System.Diagnostics.DebuggerNonUserCode]
            internal EdgeTriangleAdder(System.Collections.Generic.Dictionary<Edge, Microsoft.FSharp.Collections.FSharpList<a>> dictionary, a triangle) 
            {
                this.dictionary = dictionary;
                this.triangle = triangle;
            
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Edge edge)
            {
                MeshOrientation.addTriangleToEdge<a>(dictionary, triangle, edge);
                return null;
            }
        }
        /// <summary>
        /// Closure used by edgesWithAdjacentTriangles, so Iterate can feed every triangle to
        /// addTriangle against one shared dictionary.
        /// </summary>
        [Serializable]
        internal sealed class TriangleAdder<a> : Microsoft.FSharp.Core.FSharpFunc<a, Microsoft.FSharp.Core.Unit> where a : ITriangle 
        {
            public Dictionary<Edge, Microsoft.FSharp.Collections.FSharpList<a>> edgesToAdjacentTriangles;
            [System.Diagnostics.DebuggerNonUserCode]
            internal TriangleAdder(System.Collections.Generic.Dictionary<Edge, Microsoft.FSharp.Collections.FSharpList<a>> edgesToAdjacentTriangles) 
            {
                this.edgesToAdjacentTriangles = edgesToAdjacentTriangles;            
            }
            public override Microsoft.FSharp.Core.Unit Invoke(a triangle)
            {
                MeshOrientation.addTriangle<a>(edgesToAdjacentTriangles, triangle);
                return null;
            }
        }
        [Serializable]
        internal sealed class DifferentTriangleFilter<a> : Microsoft.FSharp.Core.FSharpFunc<a, bool> where a:ITriangle
        {
            public a triangle;
            [System.Diagnostics.DebuggerNonUserCode]
            internal DifferentTriangleFilter(a triangle) 
            {
                this.triangle = triangle;
            }
            public override bool Invoke(a other)
            {
                // Returns true when other is not equal to the held triangle under F# generic
                // equality.
                return  (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<a>(this.triangle, other));
            }
        }
        [Serializable]
        internal sealed partial class EdgeTriangleMapper<a> : Microsoft.FSharp.Core.FSharpFunc<Edge, Microsoft.FSharp.Collections.FSharpList<a>> where a:ITriangle
        {
            public Dictionary<Edge, Microsoft.FSharp.Collections.FSharpList<a>> edgesToAdjacentTriangles;
            public a triangle;
            [System.Diagnostics.DebuggerNonUserCode]
            internal EdgeTriangleMapper(System.Collections.Generic.Dictionary<Edge, Microsoft.FSharp.Collections.FSharpList<a>> edgesToAdjacentTriangles, a triangle) 
            {
                this.edgesToAdjacentTriangles = edgesToAdjacentTriangles;
                this.triangle = triangle;
            
            }
        }
        [Serializable]
        internal sealed partial class TriangleNeighbourPairer<a> : Microsoft.FSharp.Core.FSharpFunc<a, Tuple<a, System.Collections.Generic.IEnumerable<a>>> where a:ITriangle
        {
            public Dictionary<Edge, Microsoft.FSharp.Collections.FSharpList<a>> edgesToAdjacentTriangles;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TriangleNeighbourPairer(Dictionary<Edge, Microsoft.FSharp.Collections.FSharpList<a>> edgesToAdjacentTriangles)
            {
                this.edgesToAdjacentTriangles = edgesToAdjacentTriangles;
            }
        }
        [Serializable]
        internal sealed class ReverseEdge: Microsoft.FSharp.Core.FSharpFunc<Edge, Edge>
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ReverseEdge() {}
            public override Edge Invoke(Edge edge)
            {
                // Returns a new edge with the endpoints swapped. Under Edge's directed Equals the
                // result differs from the input unless both endpoints are equal.
                return new Edge(edge.endVertex,edge.startVertex);
                
            }
            internal static readonly ReverseEdge Instance = new ReverseEdge();
        }
        [Serializable]
        internal sealed partial class NeighbourEdgeFilter: Microsoft.FSharp.Core.FSharpFunc<Edge,bool>
        {
            public ITriangle neighbour;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal NeighbourEdgeFilter(ITriangle neighbour) {
                this.neighbour = neighbour;
            }
        }
        [Serializable]
        internal sealed partial class ConstantTriangleFunc2: Microsoft.FSharp.Core.FSharpFunc<ITriangle, ITriangle>
        {
            public ITriangle triangle2;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ConstantTriangleFunc2(ITriangle tri) {
                this.triangle2 = tri;
            }
           
        }
        /// <summary>
        /// The predicate holds the dictionary itself rather than a copy, so its answers change as
        /// OrderReachableTriangles removes triangles, and key matching uses the dictionary's
        /// comparer.
        /// </summary>
        [Serializable]
        internal sealed class ContainsKeyFilter<a>: Microsoft.FSharp.Core.FSharpFunc<ITriangle,bool> where a:System.Collections.Generic.IEnumerable<ITriangle>
        {
            public Dictionary<ITriangle, a> unorderedneighboutDictionary;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ContainsKeyFilter(System.Collections.Generic.Dictionary<ITriangle, a> unorderedneighboutDictionary) {
                this.unorderedneighboutDictionary = unorderedneighboutDictionary;
            }
            public override bool Invoke(ITriangle key)
            {
                return this.unorderedneighboutDictionary.ContainsKey(key);
            }
        }
        [Serializable]
        internal sealed class StartingDictionaryAdder: Microsoft.FSharp.Core.FSharpFunc<Tuple<ITriangle,System.Collections.Generic.IEnumerable<ITriangle>>,Microsoft.FSharp.Core.Unit> 
        {
            public Dictionary<ITriangle, System.Collections.Generic.IEnumerable<ITriangle>> startingDictionary;
            
            [System.Diagnostics.DebuggerNonUserCode]
            internal StartingDictionaryAdder(System.Collections.Generic.Dictionary<ITriangle, System.Collections.Generic.IEnumerable<ITriangle>> startingDictionary)
            {
                this.startingDictionary = startingDictionary;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Tuple<ITriangle, System.Collections.Generic.IEnumerable<ITriangle>> triangleAndNeighbours)
            {
                var triangle = triangleAndNeighbours.Item1;
                var neighbours = triangleAndNeighbours.Item2;
                // Add throws on a key already present under the dictionary's comparer, so each
                // triangle may arrive only once.
                this.startingDictionary.Add(triangle,neighbours);
                return null;

            }
        }
        [Serializable]
        internal sealed class ListToSequence : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<ITriangle>, System.Collections.Generic.IEnumerable<ITriangle>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal ListToSequence() { }
            public override System.Collections.Generic.IEnumerable<ITriangle> Invoke(Microsoft.FSharp.Collections.FSharpList<ITriangle> list)
             {
                // FSharpList implements IEnumerable, so the list object itself is returned as the
                // sequence.
                return list;
             }
            internal static readonly ListToSequence Instance = new ListToSequence();
        }
        [Serializable]
        internal sealed partial class SystemFuncAdapter<a> : Microsoft.FSharp.Core.FSharpFunc<ITriangle, a> where a : ITriangle
        {
            public System.Func<ITriangle, a> startAction;
            [System.Diagnostics.DebuggerNonUserCode]
            internal SystemFuncAdapter(System.Func<ITriangle, a> startAction) 
            {
                this.startAction = startAction;
            }
           
        }
        /// <summary>
        /// Singleton wrapper that lets putTowardsOrigin be passed as the function that prepares
        /// each component's starting triangle.
        /// </summary>
        [Serializable]
        internal sealed class PutTowardsOriginFunc: Microsoft.FSharp.Core.FSharpFunc<ITriangle, ITriangle>
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal PutTowardsOriginFunc() {}
            public override ITriangle Invoke(ITriangle triangle)
            {
                return MeshOrientation.putTowardsOrigin(triangle);
            }

            internal static readonly PutTowardsOriginFunc Instance = new PutTowardsOriginFunc();
        }
        [Serializable]
        internal sealed class PutAwayFromOriginFunc: Microsoft.FSharp.Core.FSharpFunc<ITriangle, ITriangle>
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal PutAwayFromOriginFunc() {}
            public override ITriangle Invoke(ITriangle tri)
            {
                // Reverse is applied to the triangle that putTowardsOrigin returns, giving the
                // opposite orientation.
                return MeshOrientation.putTowardsOrigin(tri).Reverse;
            }
            internal static readonly PutAwayFromOriginFunc Instance = new PutAwayFromOriginFunc();
        }
    }
}
