/*
 * Tests how pairs of 2D edges relate: whether one crosses the line of another, whether they share
 * an endpoint, lie on one line, overlap, touch, or meet a given line. Several tests are returned
 * as F# function objects (FSharpFunc subclasses) so that F# list functions and the maybe builder
 * can call them. overlappingIfColinear sorts the four endpoints with DistanceAlongEdgeKey and
 * passes the sorted list to LacksSegment. tryIntersectLine intersects the infinite line through
 * the edge and then uses SegmentPointFilter to keep only a point that lies within the segment.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using MathsLib;
using static PointsLib.Expressions;
using static PointsLib.PlanarGeometry;

namespace PointsLib
{
  static partial class TwoDEdges
  {
    public static bool crossesLineOf(TwoDEdge lineedge, TwoDEdge edge)
    {
      // True only when sideOf gives -1 for one endpoint and 1 for the other. Any other pair,
      // including a value other than ±1 for either endpoint, gives false.
      var side2 = sideOf(lineedge, edge.endPoint);
      var side1 = sideOf(lineedge, edge.startPoint);

      if (side2 == -1 && side1 == 1)
        return true;

      else if (side2 == 1 && side1 == -1)
        return true;
      
      else
        return false;
    }

    public static bool shareAVertex(TwoDEdge edge1, TwoDEdge edge2)
    {
      var edge2Start = edge2.startPoint;
      var edge1Start = edge1.startPoint;

      var edge2End = edge2.endPoint;
      var edge1End = edge1.endPoint;
      
      // Compares coordinates exactly, with no tolerance, across all four start/end pairings.
      if (edge2Start.XValue == edge1Start.XValue && edge2Start.YValue == edge1Start.YValue)
        return true;

      if (edge2Start.XValue == edge1End.XValue && edge2Start.YValue == edge1End.YValue)
        return true;
      
      if (edge2End.XValue == edge1Start.XValue && edge2End.YValue == edge1Start.YValue)
        return true;

      if (edge2End.XValue == edge1End.XValue && edge2End.YValue == edge1End.YValue)
        return true;

      return false;
    }

    public static bool colinear(TwoDEdge edge1, TwoDEdge edge2)
    {
      var p1 = edge1.startPoint;
      var p2 = edge1.endPoint;

      var q1 = edge2.startPoint;
      var q2 = edge2.endPoint;

      // A zero-length edge has no direction from which to build a line, so it is rejected before
      // lineFrom is called.
      if ((p1.XValue == p2.XValue && p1.YValue == p2.YValue) ||
          (q1.XValue == q2.XValue && q1.YValue == q2.YValue))
        throw new ArgumentException(" one or more edges has length zero");

      var line = lineFrom(p1, displacement(p1, p2));
      var line2 = lineFrom(q1, displacement(q1, q2));

      // The result is whatever Line.Equals reports for the two lines built from each start point
      // and displacement.
      return line.Equals(line2);
    }

    internal static bool LacksSegment(Bare2DPoint start1,
                              Bare2DPoint end1,
                              FSharpList<Bare2DPoint> ordered,
                              Unit unitVar = null)
    {
      // Returns false only for a list of exactly four points where start1 and end1, in either
      // order, are the first two or the last two. In that case the edge's endpoints are adjacent
      // at one end of the ordering, and the other edge lies wholly beyond them.
      if (ordered.TailOrNull is FSharpList<Bare2DPoint> second && 
          second.TailOrNull is FSharpList<Bare2DPoint> third &&
          third.TailOrNull is FSharpList<Bare2DPoint> fourth &&
          fourth.TailOrNull is FSharpList<Bare2DPoint> rest &&
          rest.TailOrNull is null &&
          ((ordered.HeadOrDefault.Equals(start1) &&
            second.HeadOrDefault.Equals(end1)) ||
           (second.HeadOrDefault.Equals(start1) &&
            ordered.HeadOrDefault.Equals(end1)) ||
           (third.HeadOrDefault.Equals(start1) &&
            fourth.HeadOrDefault.Equals(end1)) ||
           (fourth.HeadOrDefault.Equals(start1) &&
            third.HeadOrDefault.Equals(end1))))

        return false;
      else return true;
    }

    public static bool overlappingIfColinear(TwoDEdge edge1, TwoDEdge edge2)
    {
      var p1 = edge1.startPoint;
      var p2 = edge1.endPoint;
      var q1 = edge2.startPoint;
      var q2 = edge2.endPoint;

      // The sort key projects each point onto edge1's direction, so for colinear points this
      // orders them along the line. Example: p1=(0,0), p2=(1,0), q1=(2,0), q2=(3,0) give keys
      // 0,1,2,3, the order is p1,p2,q1,q2, and LacksSegment returns false.
      FSharpList<Bare2DPoint> ordered
        = ListModule.SortBy(new DistanceAlongEdgeKey(p1, p2), FSharpList<Bare2DPoint>.Cons
              (p1, FSharpList<Bare2DPoint>.Cons
                 (p2, FSharpList<Bare2DPoint>.Cons
                   (q1, FSharpList<Bare2DPoint>.Cons
                     (q2, FSharpList<Bare2DPoint>.Empty)))));

      // Identical edges, in either orientation, overlap even though the sorted order would pair
      // equal points.
      if ((p1.Equals(q1) && p2.Equals(q2)) ||
          (p1.Equals(q2) && p2.Equals(q1)))
        return true;

      // Equal middle points mean the edges meet end to end at a single point, which is not counted
      // as overlap.
      if (ordered.TailOrNull is FSharpList<Bare2DPoint> second &&
          second.TailOrNull is FSharpList<Bare2DPoint> third &&
          third.TailOrNull is FSharpList<Bare2DPoint> fourth &&
          fourth.TailOrNull is FSharpList<Bare2DPoint> rest &&
          rest.TailOrNull is null &&
          second.HeadOrDefault.Equals(third.HeadOrDefault))
        return false;

      return LacksSegment(p1, p2, ordered);
    }

    public static FSharpFunc<Bare2DPoint, bool> isOn(TwoDEdge edge)
      => new IsOnEdgeTest(edge);
    
    /// <summary>
    /// Also true when any endpoint of one edge lies on the other, as well as when interiorsTouch
    /// reports a touch.
    /// </summary>
    public static bool touch(TwoDEdge edge1, TwoDEdge edge2)
      => interiorsTouch(edge1, edge2)
      || isOn(edge2).Invoke(edge1.startPoint)
      || isOn(edge2).Invoke(edge1.endPoint)
      || isOn(edge1).Invoke(edge2.startPoint)
      || isOn(edge1).Invoke(edge2.endPoint);

    /// <summary>
    /// A single builder instance, shared by every call to tryIntersectLine.
    /// </summary>
    public static MaybeBuilder maybe { get; } = new MaybeBuilder();

    public static FSharpOption<I2DCoordinate> tryIntersectLine
      (Line line, TwoDEdge edge)
      => maybe.Bind
          (tryIntersection(line, lineThrough(edge.startPoint, edge.endPoint)),
           new SegmentPointFilter(edge));

    public static FSharpFunc<TwoDEdge, bool> intersects(Line line)
      => new IntersectsLineTest(line);

    internal sealed class DistanceAlongEdgeKey : FSharpFunc<Bare2DPoint, double>
    {
      public Bare2DPoint start1;
      public Bare2DPoint end1;

      internal DistanceAlongEdgeKey(Bare2DPoint start1, Bare2DPoint end1)
      {
        this.start1 = start1;
        this.end1 = end1;
      }

      /// <summary>
      /// The dot product uses the point's coordinates as a vector from the origin, so the key
      /// orders points by position along the edge's direction.
      /// </summary>
      public override double Invoke(Bare2DPoint point)
        => displacement(start1, end1)
             .Dot(new Vector2d(point.XValue, point.YValue));
    }

    internal sealed partial class IsOnEdgeTest : FSharpFunc<Bare2DPoint, bool>
    {
      public TwoDEdge edge;

      internal IsOnEdgeTest(TwoDEdge edge)
      {
        this.edge = edge;
      }
    }

    internal sealed class SegmentPointFilter
      : FSharpFunc<I2DCoordinate, FSharpOption<I2DCoordinate>>
    {
      public TwoDEdge edge;

      internal SegmentPointFilter(TwoDEdge edge)
      {
        this.edge = edge;
      }

      public override FSharpOption<I2DCoordinate> Invoke
        (I2DCoordinate lineIntersection)
      {
        // This is a projection of the intersection point onto the start-to-end direction, divided
        // by the edge length. A value from 0 to the length inclusive keeps the point; any other
        // value gives null, which is F#'s None.
        var dist = -displacement(lineIntersection, edge.startPoint)
                     .Dot(displacement(edge.startPoint, edge.endPoint)) / length(edge);
        
        if (dist >= 0 && dist <= length(edge))
          return FSharpOption<I2DCoordinate>.Some(lineIntersection);
        
        return null;
      }
    }

    internal sealed partial class IntersectsLineTest : FSharpFunc<TwoDEdge, bool>
    {
      public Line line;

      internal IntersectsLineTest(Line line)
      {
        this.line = line;
      }
    }
  }
}
