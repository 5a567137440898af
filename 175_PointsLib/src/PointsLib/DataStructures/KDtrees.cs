/*
 * Spatial indexes that map each point to a VectorNd through an embedding function, keep a
 * dictionary from vector back to point, and build a binary tree over the vectors. Queries embed
 * the query point, search the tree under a chosen distance or length function, then map the
 * returned vectors back to points. KDTree answers k-nearest and radius queries. KDForest builds
 * several trees in parallel over one shared dictionary.
 */
namespace PointsLib.DataStructures
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.FSharp.Core;
    
    using Microsoft.FSharp.Collections;

    using MathsLib;
    using MathsLib.DataStructures;
    using MathsLib.Geometry;

    using Builders;

    using Unit = Microsoft.FSharp.Core.Unit;

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class KDTree<a>
    {
        /// <summary>
        /// Tree over the embedded vectors, each paired with an int. Queries read it; Create builds
        /// it and it is not changed afterwards here.
        /// </summary>
        internal BinaryTree<Tuple<VectorNd, int>> tree;
        internal FSharpFunc<a, VectorNd> embedding;
        internal int dimension;
        /// <summary>
        /// Maps each embedded vector back to the point that produced it, and its keys are the
        /// vectors the tree is built from.
        /// </summary>
        internal Dictionary<VectorNd, a> dic;

        [CompilationArgumentCounts(new int[] { 1, 1})]
        public IEnumerable<a> NearestNeighboursCartesian(int numberOfNeighbours, a point)
        {
            KDTree<a> q = this;
            // The search returns vectors in the order the priority queue drains them, and each
            // vector is turned back into its point through this tree's data.
            return SeqModule.Map<VectorNd, a>(new KdTreeFunctions.DictionaryLookup<a>(this), q.nearestNeighbours(KdTreeFunctions.SquaredMagnitude.Instance, numberOfNeighbours, embedding.Invoke(point)));
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public IEnumerable<a> NearestNeighboursManhatten(int numberOfNeighbours, a point)
        {
            KDTree<a> q = this;
            return SeqModule.Map<VectorNd, a>(new KdTreeFunctions.ValueLookup<a>(this), q.nearestNeighbours(new KdTreeFunctions.ManhattanDistanceMetric<a>(this), numberOfNeighbours, embedding.Invoke(point)));
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public IEnumerable<a> NearestNeighboursInfinity(int numberOfNeighbours, a point)
        {
            KDTree<a> q = this;
            return SeqModule.Map<VectorNd, a>(new KdTreeFunctions.TreeValueLookup<a>(this), q.nearestNeighbours(new KdTreeFunctions.InfinityDistanceMetric<a>(this), numberOfNeighbours, embedding.Invoke(point)));
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public FSharpList<a> RadiusCartesian(double radius, a point)
        {
            KDTree<a> q = this;
            // Radius queries return an F# list built by the recursive search rather than a lazy
            // sequence.
            return ListModule.Map<VectorNd, a>(new KdTreeFunctions.NodeValueLookup<a>(this), q.radiusSearch(KdTreeFunctions.SquaredDot.Instance, radius, embedding.Invoke(point)));
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public FSharpList<a> RadiusManhatten(double radius, a point)
        {
            KDTree<a> q = this;
            return ListModule.Map<VectorNd, a>(new KdTreeFunctions.PointValueLookup<a>(this), q.radiusSearch(new KdTreeFunctions.ManhattanLengthMetric<a>(this), radius, embedding.Invoke(point)));
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public FSharpList<a> RadiusInfinity(double radius, a point)
        {
            KDTree<a> q = this;
            return ListModule.Map<VectorNd, a>(new KdTreeFunctions.DictionaryValueLookup<a>(this), q.radiusSearch(new KdTreeFunctions.InfinityLengthMetric<a>(this), radius, embedding.Invoke(point)));
        }

        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        public static KDTree<a> Create(int dimension, FSharpFunc<a, VectorNd> embedding, FSharpFunc<int, FSharpFunc<VectorNd[], VectorNd>> pivotStrategy, IEnumerable<a> points)
        {
            Dictionary<VectorNd, a> dic = new Dictionary<VectorNd, a>();
            // The dictionary must be filled first because its Keys are the only input to the tree
            // build on the next line.
            SeqModule.Iterate<a>(new KdTreeFunctions.DictionaryInserter<a>(embedding, dic), points);
            // pivotStrategy is curried: it takes an int and then an array of vectors, and returns
            // the chosen pivot vector.
            BinaryTree<Tuple<VectorNd, int>> tree = KDTrees.makeKDTree(dimension, new KdTreeFunctions.DimensionModulo(dimension), pivotStrategy, dic.Keys);
            return new KDTree<a>(dimension, embedding, tree, dic);
        }

        public static KDTree<T0> CreateFromCoordinates<T0>(IEnumerable<T0> points) where T0 : PointsLib.I3DCoordinate
        {
            // Coordinates are fixed to three dimensions, with the coordinate embedding and the
            // NearestFactory pivot strategy.
            return KDTree<T0>.Create(3, KdTreeFunctions.CoordinateEmbedding<T0>.Instance, KdTreeFunctions.NearestFactory.Instance, points);
        }

        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal IEnumerable<VectorNd> nearestNeighbours(FSharpFunc<VectorNd, double> squareDistance, int numberOfNeighbours, VectorNd point)
        {
            // The bounded collector keeps the numberOfNeighbours vectors with the smallest
            // squareDistance from point, using a priority queue whose backing list starts with
            // capacity 10.
            SmallestNImperative<VectorNd> smallestNimperative = new SmallestNImperative<VectorNd>(new PriorityQ<VectorNd>(new List<Tuple<VectorNd, double>>(10)), numberOfNeighbours, new KdTreeFunctions.DistanceToPoint(squareDistance, point));
            KdTreeFunctions.CollectNearest(point, smallestNimperative, tree);
            // Draining the queue yields the collected candidates after CollectNearest has walked
            // the tree.
            return smallestNimperative.queue.Drain();
        }
        
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal FSharpList<VectorNd> radiusSearch(FSharpFunc<VectorNd, double> squareLength, double radius, VectorNd point)
        {
            // The length function yields squared values, so the radius is squared to match. For
            // example, radius 2 is compared against 4, and a negative radius such as -2 behaves
            // like 2.
            double sqRadius = radius * radius;
            // The search starts with an empty list as its accumulator.
            return KdTreeFunctions.RadiusSearch(squareLength, point, sqRadius, tree, FSharpList<VectorNd>.Empty);
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class KDForest<a>
    {
        /// <summary>
        /// Each tree node also carries an NDimensionalCuboid alongside the vector and int.
        /// </summary>
        internal BinaryTree<Tuple<VectorNd, int, NDimensionalCuboid>>[] trees;
        internal FSharpFunc<a, VectorNd> embedding;
        internal Dictionary<VectorNd, a> dic;

        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        public static KDForest<a> Create(int dimension, FSharpFunc<a, VectorNd> embedding, int numberOfTrees, IEnumerable<a> points)
        {
            Dictionary<VectorNd, a> dic = new Dictionary<VectorNd, a>();
            // As in KDTree.Create, the dictionary is complete before any tree is built, since
            // every builder reads from it.
            SeqModule.Iterate<a>(new KdTreeFactory.StoreByEmbedding<a>(embedding, dic), points);
            MailBoxRandom mailBoxRandom = new MailBoxRandom();
            // Builds numberOfTrees trees concurrently, calling the builder once per index, with
            // the same dictionary and the single MailBoxRandom shared by every builder call.
            BinaryTree<Tuple<VectorNd, int, NDimensionalCuboid>>[] trees = ArrayModule.Parallel.Initialize<BinaryTree<Tuple<VectorNd, int, NDimensionalCuboid>>>(numberOfTrees, KdTreeFactory.CreateBoxedTreeBuilder<a, int>(dimension, dic, mailBoxRandom));
            return new KDForest<a>(trees, embedding, dic);
        }
    }
}
