using System;
using System.Linq;
using MathsFSharp;
using PointsLib.PlanarGeometry;
using Expr = PointsLib.Expressions;
using PointsLib.IO;
using Microsoft.FSharp.Collections;
using FSharp.Collections.ParallelSeq;
using System.Collections.Concurrent;
using Microsoft.FSharp.Core;
using static PointsLib.Circumcircles;
using Microsoft.FSharp.Reflection;
using PointsLib.Graphing;
using MathsLib.DataStructures;
using static MathsLib.DataStructures.SignPostTrees;
using static Utilities.Funcs;
using Utilities;

namespace PointsLib.Triangulations
{
    internal static partial class DelauneyGrapher
    {
        internal static Bare2DPoint pointMostSteeplyDownFrom<a>(SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint> tree, Bare2DPoint point)
        {
            //this is an optimisation of the fold search for transversing a signpost tree. 
            //  We know that point has to be a corner of a rectilinear rectangle, because we began with a square, and edges begin at points and are perfectly vertical
            //  or perfectly horitontal, meaning that they travel across the boundaries of every rectiilnear rectangle they touch

            //The reason it's unrestricted <a> is that this function applies to a tree whose annotation type A doesn't need to be known
            //  since it only handles the rectilinear rectangle/geometric parts of those annotations

            FSharpFunc<FSharpOption<Bare2DPoint>, FSharpFunc<Bare2DPoint, FSharpOption<Bare2DPoint>>> nearestLeafSelector = new NearestLeafSelector(point);
            //the search we do is a fold, with an initial state of None, to whichever point is returned by nearestLeafSelector
            FSharpOption<Bare2DPoint> searchResult = SignPostTrees.firstAttemptThenPrune(CreatePointDirectionChooser<a>(point), nearestLeafSelector, CreatePointCandidateFilter<a>(point), null, tree);
            //we just extract the val from the maybe named searchResult
            if (searchResult != null) { 
                return searchResult.Value; 
            }
            else
            {
                // Reached only when the search returns None, for example on a tree with no points.
                throw new InvalidOperationException("Search process has failed to find any point. This should never happen ");
            }
        }
       
        //edgesBOrC is either the first two points of a new box, or ostensibly any edge
        internal static FSharpOption<Tuple<TwoDEdge, BeginOrConsecutive<TwoDEdge>>> startEdgeGenerator(
            SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, Bare2DPoint> tree, 
            BeginOrConsecutive<TwoDEdge> edgesBOrC)
        {
            //used to seed the boundarygraph unfold
            TwoDEdge edge; 
            // A Consecutive pair whose two edges are equal means the last step produced no new
            // edge, which ends the unfold by returning None; otherwise the newer edge, item2,
            // seeds the next step.
            if((edgesBOrC is BeginOrConsecutive<TwoDEdge>.Consecutive))
            {
                var edges = (BeginOrConsecutive<TwoDEdge>.Consecutive)edgesBOrC;
                edge = edges.item1;
                if (edge.Equals(edges.item2)) 
                {
                    return null;
                }
                edge = edges.item2;
            }
            else
            {
                edge = ((BeginOrConsecutive<TwoDEdge>.Begin)edgesBOrC).item;
            }
            // The tree must be a two-way split (Choice2Of3) whose orientation tag is 0; any other
            // shape, including a single leaf or an empty tree, falls through to the
            // ArgumentException below.
            FSharpChoice<Bare2DPoint, Tuple<SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, Bare2DPoint>, Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, Bare2DPoint>>, Unit> startTreeMatch = SignPostTrees.__n73760699e64ce365ba9d5959(tree);
            if (startTreeMatch is FSharpChoice<Bare2DPoint, Tuple<SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, Bare2DPoint>, Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, Bare2DPoint>>, Unit>.Choice2Of3 twoMatch && twoMatch.Item.Item2.Item2.Tag == 0) {
               
                SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, Bare2DPoint> RBTreeSubtree = twoMatch.Item.Item3;
                SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, Bare2DPoint> LTSubTree = twoMatch.Item.Item1;
                
                Bare2DPoint yStreamTopPoint = pointMostSteeplyDownFrom(LTSubTree, edge.startPoint); //Low-Top (LT) subtree side
                // The bottom point is searched from the top point, not from the edge start, so the
                // second search depends on the first result and the two calls cannot be reordered.
                Bare2DPoint yStreamBottomPoint = pointMostSteeplyDownFrom(RBTreeSubtree, yStreamTopPoint);

                TwoDEdge newEdge = new TwoDEdge(yStreamBottomPoint, yStreamTopPoint);

                // The state carries the previous edge and the new one, so that on the next call a
                // repeat of newEdge is caught by the equality check above.
                BeginOrConsecutive<TwoDEdge> nextState = BeginOrConsecutive<TwoDEdge>.NewConsecutive(edge, newEdge);
                return FSharpOption<Tuple<TwoDEdge, BeginOrConsecutive<TwoDEdge>>>.Some(new Tuple<TwoDEdge, BeginOrConsecutive<TwoDEdge>>(newEdge, nextState));
                
            }
            else {
                throw new ArgumentException("tree had fewer than 2 points or was split first along Y, or edgeoption was None; startEdgeGenerator should not be used in these cases");
                
            }


        }


        internal static Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>> partition(RectilinearRectangle firstbox, FSharpSet<TriangulationEdge> edgesToHandle)
        {
            FSharpFunc<TriangulationEdge, bool> insideFirstBox = new BothEndsInFirstBox(firstbox);
            FSharpFunc<TriangulationEdge, bool> touchesFirstBox = new EdgeTouchesBox(firstbox);
            // The first pass takes edges with both ends inside firstbox; only the remainder is
            // tested against the second predicate, so the three returned sets never overlap and
            // together hold every input edge.
            Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>> firstPass = SetModule.Partition(insideFirstBox, edgesToHandle); //first pass splits edges into insideFirstBox, others
            FSharpSet<TriangulationEdge> other = firstPass.Item2; 
            FSharpSet<TriangulationEdge> edgesInsideFirstBox = firstPass.Item1;
            //second pass splits the other set into the edges that pass the second test, and the rest
            Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>> secondPass = SetModule.Partition(touchesFirstBox, other); 
            // The order is (both ends in firstbox, touching firstbox, the rest); callers read the
            // tuple by position.
            return new Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>(edgesInsideFirstBox, secondPass.Item1, secondPass.Item2) ;

        }
        //From a given edge, make the triangle that optimally covers (maximal angle) on the LHS of that edge
        
        internal static FSharpOption<Triangle2DRecord> tryMakeTriangle<a>(SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint> tree, TwoDEdge edge)
        {
            // Yields None when no point on the left of the edge is found, and then no triangle is
            // made.
            return maybe.Bind(pointOnLeftSubtendingBiggestAngle<a>(tree, edge), new PointToTriangle(edge));
        }

        /// <summary>
        /// Binds the edge set tuple and processes triEdge against it for the given first box.
        /// </summary>
        /// <param name="firstbox"></param>
        /// <param name="maybefirstBoxEdgesWallCrossingEdgesSecondBoxEdges"></param>
        /// <param name="triEdge"></param>
        /// <returns></returns>
        internal static FSharpOption<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>> processEdge(RectilinearRectangle firstbox, 
            FSharpOption<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>> maybefirstBoxEdgesWallCrossingEdgesSecondBoxEdges,
            TriangulationEdge triEdge)
        //maybefirstBoxEdgesWallCrossingEdgesSecondBoxEdges has to be set to none when we're not in a position to triangulate
        {
            // None in the incoming state stays None, so one failed step disables every later edge
            // in the same fold.
            return maybe.Bind(maybefirstBoxEdgesWallCrossingEdgesSecondBoxEdges, new EdgeSetPartitioner(firstbox, triEdge));
        }
        
        internal static FSharpFunc<FSharpOption<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>>,
           FSharpOption<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>>> CreateEdgeProcessor(RectilinearRectangle firstbox, TriangulationEdge edge)
        {
            return new EdgeProcessor(firstbox, edge);
        }

        //maybefirstBoxEdgesWallCrossingEdgesSecondBoxEdges is an output - the foldstate of mapping the edges of the triangle across
        internal static Tuple<Expr.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>, FSharpSet<Triangle2DRecord>> processTriangle(RectilinearRectangle firstbox, Triangle2DRecord triangle,
            Expr.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge> passfailEdgeColections, FSharpSet<Triangle2DRecord> triangles)
        {
            // Edges are classified with a tolerance of 1e-11 and folded left to right into the
            // pass/fail edge collections, while the triangle is added to the set whatever the
            // fold's outcome.
            return new Tuple<Expr.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>,
                FSharpSet<Triangle2DRecord>>(ListModule.Fold(new BoxEdgeStep(firstbox), passfailEdgeColections, classifiedEdges(1e-11, triangle)), triangles.Add(triangle));
        }


        //checks whether untiledge is in the list using structural equality
        internal static bool ListContainsEdge<a>(TwoDEdge untiledge, a e, FSharpList<TwoDEdge> remaining)
        {
            // Written as a loop rather than recursion so that long lists do not grow the stack;
            // the parameter e is never read.
            while (true) {
                
                // An empty F# list has a null tail, so a null TailOrNull marks the end of the list
                // and the edge was not found.
                if (remaining.TailOrNull == null) // if list is empty then return false
                {
                    return false;
                }
                else
                {
                    FSharpList<TwoDEdge> current = remaining;
                    FSharpList<TwoDEdge> rest = current.TailOrNull;
                    TwoDEdge candidate = current.HeadOrDefault;
                    
                    if (untiledge.Equals(candidate)) { return true; } //check it
                   
                    else {
                        remaining = rest; //recurse
                        continue;
                    } }
                
            }
        }

        internal static bool MaybeUntiledEdgeMatches<c>(FSharpOption<TwoDEdge> maybeUntilEdge, FSharpOption<c> maybetri)
            where c: I2DTriangle
        {
            // The result is true only when both options are Some and the bound check yields
            // Some(true); None from either input gives false.
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                maybe.Bind(maybeUntilEdge, new TriangleBinder<c>(maybetri)),
                FSharpOption<bool>.Some(true));
        }


    }
}
