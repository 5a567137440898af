/*
 * Holds geometry helpers for the circumcircle code: predicates and projections for axis-parallel
 * lines, a median point along one axis, and point-to-box distances. It also holds the comparison
 * functions behind RectilinearLine.CompareTo. Each line helper tests for one case of
 * RectilinearLine and reaches the other case by a cast. medianBy sorts the points by an
 * OrderPairFunction key and picks a middle one. classifiedEdges turns a triangle into three
 * TriangulationEdge values through TriangleEdgeClassifier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using LocalisationLib;
using static PointsLib.PlanarGeometry;

namespace PointsLib
{
	internal static partial class Circumcircles
	{
		/// <summary>
		/// Backs RectilinearLine.CompareTo. A null obj returns 1. Different cases give the tag
		/// difference, so vertical sorts before horizontal. Same cases compare coordinates with the
		/// F# generic comparer.
		/// </summary>
		internal static int CompareLines(Circumcircles.RectilinearLine @this, Circumcircles.RectilinearLine obj, Unit unitVar)
		{
			if (obj == null)
			{
				return 1;
			}
			int thisTag = @this.Tag;
			int objTag = obj.Tag;
			if (thisTag != objTag)
			{
				return thisTag - objTag;
			}
			IComparer comp = LanguagePrimitives.GenericComparer;
			if (@this is Circumcircles.RectilinearLine.VerticalLine thisVertical)
			{
				Circumcircles.RectilinearLine.VerticalLine objVertical = (Circumcircles.RectilinearLine.VerticalLine)obj;
				return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisVertical.item, objVertical.item);
			}
			Circumcircles.RectilinearLine.HorizontalLine thisHorizontal = (Circumcircles.RectilinearLine.HorizontalLine)@this;
			Circumcircles.RectilinearLine.HorizontalLine objHorizontal = (Circumcircles.RectilinearLine.HorizontalLine)obj;
			return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisHorizontal.item, objHorizontal.item);
		}

		/// <summary>
		/// Variant that takes the caller's comparer. objTemp is obj already cast, and the null test
		/// is made on obj.
		/// </summary>
		internal static int CompareLinesWithComparer(IComparer comp, Circumcircles.RectilinearLine @this, object obj, Circumcircles.RectilinearLine objTemp, Unit unitVar)
		{
			if ((Circumcircles.RectilinearLine)obj == null)
			{
				return 1;
			}
			int thisTag = @this.Tag;
			int objTag = objTemp.Tag;
			if (thisTag != objTag)
			{
				return thisTag - objTag;
			}
			if (@this is Circumcircles.RectilinearLine.VerticalLine thisVertical)
			{
				Circumcircles.RectilinearLine.VerticalLine objVertical = (Circumcircles.RectilinearLine.VerticalLine)objTemp;
				return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisVertical.item, objVertical.item);
			}
			Circumcircles.RectilinearLine.HorizontalLine thisHorizontal = (Circumcircles.RectilinearLine.HorizontalLine)@this;
			Circumcircles.RectilinearLine.HorizontalLine objHorizontal = (Circumcircles.RectilinearLine.HorizontalLine)objTemp;
			return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisHorizontal.item, objHorizontal.item);
		}

		/// <summary>
		/// The sign of each point's offset from the line decides its side, and a point on the line
		/// (sign 0) counts with the negative side. Example: for a horizontal line y = 5, points at
		/// y = 5 and y = 3 give true, while points at y = 5 and y = 7 give false.
		/// </summary>
		internal static bool areOnSameSide(Circumcircles.RectilinearLine rline, Bare2DPoint point1, Bare2DPoint point2)
		{
			double line;
			double first;
			double second;
			if (rline is Circumcircles.RectilinearLine.HorizontalLine horizontalLine)
			{
				line = horizontalLine.item;
				first = point1.YValue;
				second = point2.YValue;
			}
			else
			{
				line = ((Circumcircles.RectilinearLine.VerticalLine)rline).item;
				first = point1.XValue;
				second = point2.XValue;
			}
			int firstSide = Math.Sign(first - line);
			int secondSide = Math.Sign(second - line);
			switch (firstSide)
			{
				case -1:
				case 0:
					return secondSide == -1 || secondSide == 0;
				case 1:
					return secondSide == 1;
				default:
					return false;
			}
		}

		/// <summary>
		/// a is the coordinate along the line: x for a horizontal line and y for a vertical one.
		/// Example: HorizontalLine 2 with a = 5 gives (5, 2).
		/// </summary>
		internal static Bare2DPoint pointAt(Circumcircles.RectilinearLine line, double a)
		{
			if (line is Circumcircles.RectilinearLine.HorizontalLine horizontalLine)
			{
				return new Bare2DPoint(a, horizontalLine.item);
			}
			return new Bare2DPoint(((Circumcircles.RectilinearLine.VerticalLine)line).item, a);
		}

		/// <summary>
		/// Uses exact floating-point equality, with no tolerance.
		/// </summary>
		internal static bool onLine(Circumcircles.RectilinearLine rline, Bare2DPoint point)
		{
			if (rline is Circumcircles.RectilinearLine.HorizontalLine horizontalLine)
			{
				return horizontalLine.item == point.YValue;
			}
			return ((Circumcircles.RectilinearLine.VerticalLine)rline).item == point.XValue;
		}

		/// <summary>
		/// True when the point's coordinate is at most the line's, that is, at or below a
		/// horizontal line or at or left of a vertical one.
		/// </summary>
		internal static bool beforeOrOn(Circumcircles.RectilinearLine rline, Bare2DPoint point)
		{
			if (rline is Circumcircles.RectilinearLine.HorizontalLine horizontalLine)
			{
				return horizontalLine.item >= point.YValue;
			}
			return ((Circumcircles.RectilinearLine.VerticalLine)rline).item >= point.XValue;
		}

		/// <summary>
		/// Absolute difference in the one coordinate the line fixes.
		/// </summary>
		internal static double distanceTo(Circumcircles.RectilinearLine rline, Bare2DPoint point)
		{
			if (rline is Circumcircles.RectilinearLine.HorizontalLine horizontalLine)
			{
				return Math.Abs(horizontalLine.item - point.YValue);
			}
			return Math.Abs(((Circumcircles.RectilinearLine.VerticalLine)rline).item - point.XValue);
		}

		/// <summary>
		/// Projects the point onto the line by replacing one coordinate. Example: VerticalLine 3
		/// and the point (7, 4) give (3, 4).
		/// </summary>
		internal static Bare2DPoint nearestPointOn(Circumcircles.RectilinearLine rline, Bare2DPoint point)
		{
			if (rline is Circumcircles.RectilinearLine.HorizontalLine horizontalLine)
			{
				return new Bare2DPoint(point.XValue, horizontalLine.item);
			}
			return new Bare2DPoint(((Circumcircles.RectilinearLine.VerticalLine)rline).item, point.YValue);
		}

		/// <summary>
		/// Returns the median point in orderPair order for the given direction; for an even count
		/// it takes the lower of the two middle points. The points sequence is walked separately by
		/// IsEmpty, Length and SortBy.
		/// </summary>
		internal static Bare2DPoint medianBy(Circumcircles.RectilinearOrientation direction, IEnumerable<Bare2DPoint> points)
		{
			FSharpFunc<Bare2DPoint, Tuple<double, double>> order = new Circumcircles.OrderPairFunction(direction);
			if (SeqModule.IsEmpty(points))
			{
				// An empty input throws InvalidOperationException with
				// Mathematics.MEDIAN_OF_EMPTY_SEQUENCE as the message.
				throw new InvalidOperationException(Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
			}
			int length = SeqModule.Length(points);
			// Example: 4 points give skip 1 and return the 2nd sorted point; 5 points give skip 2
			// and return the 3rd.
			int skip = length % 2 == 0 ? (length / 2) - 1 : length / 2;
			IEnumerable<Bare2DPoint> sorted = SeqModule.SortBy(order, points);
			// Keeping length / 2 + 1 items always reaches index skip, so Head after Skip finds an
			// element.
			IEnumerable<Bare2DPoint> truncated = SeqModule.Truncate((length / 2) + 1, sorted);
			Tuple<double, double> pair = orderPair(direction, SeqModule.Head(SeqModule.Skip(skip, truncated)));
			double secondary = pair.Item2;
			double primary = pair.Item1;
			// For Y the pair is swapped back: primary becomes the result's y value and secondary
			// its x value.
			if (direction.Tag == 1)
			{
				return new Bare2DPoint(secondary, primary);
			}
			return new Bare2DPoint(primary, secondary);
		}

		/// <summary>
		/// True when EdgeIntersectionTest holds for any edge that edges returns for the box;
		/// List.exists stops at the first match.
		/// </summary>
		internal static bool intersects(Circumcircles.RectilinearRectangle box, TwoDEdge edge)
		{
			FSharpFunc<TwoDEdge, bool> test = new Circumcircles.EdgeIntersectionTest(edge);
			return ListModule.Exists<TwoDEdge>(test, edges(box));
		}

		/// <summary>
		/// Corner regions give the Euclidean distance to that corner, side regions give the gap
		/// along one axis, and points inside or on the border give 0. Example: (-3, -4) against the
		/// box [0, 1] x [0, 1] lies below and to the left, giving dist to (0, 0) = 5.
		/// </summary>
		internal static double distancePointToBox(Bare2DPoint point, Circumcircles.RectilinearRectangle box)
		{
			if (point.XValue < box.XMin && point.YValue < box.YMin)
			{
				return PlanarGeometry.dist(point, new Bare2DPoint(box.XMin, box.YMin));
			}
			else if (point.XValue > box.XMax && point.YValue < box.YMin)
			{
				return PlanarGeometry.dist(point, new Bare2DPoint(box.XMax, box.YMin));
			}
			else if (point.XValue < box.XMin && point.YValue > box.YMax)
			{
				return PlanarGeometry.dist(point, new Bare2DPoint(box.XMin, box.YMax));
			}
			else if (point.XValue > box.XMax && point.YValue > box.YMax)
			{
				return PlanarGeometry.dist(point, new Bare2DPoint(box.XMax, box.YMax));
			}
			else if (point.XValue < box.XMin)
			{
				return box.XMin - point.XValue;
			}
			else if (point.XValue > box.XMax)
			{
				return point.XValue - box.XMax;
			}
			else if (point.YValue < box.YMin)
			{
				return box.YMin - point.YValue;
			}
			else if (point.YValue > box.YMax)
			{
				return point.YValue - box.YMax;
			}
			else
			{
				return 0.0;
			}
		}

		/// <summary>
		/// Uses the same region tests as distancePointToBox but returns the squared distance, e.g.
		/// 25 for (-3, -4) and the unit box. The Bare2DPoint copy serves only the tests; the corner
		/// cases pass the original point to sqDist.
		/// </summary>
		internal static double squareDistancePointToBox(I2DCoordinate point, Circumcircles.RectilinearRectangle box)
		{
			Bare2DPoint bPoint = PlanarGeometry.toBare<I2DCoordinate>(point);
			if (bPoint.XValue < box.XMin && bPoint.YValue < box.YMin)
			{
				//bottom left corner of bounding box
				return PlanarGeometry.sqDist<I2DCoordinate, Bare2DPoint>(point, new Bare2DPoint(box.XMin, box.YMin));
			}
			else if (bPoint.XValue > box.XMax && bPoint.YValue < box.YMin)
			{
				//bottom right corner of bounding box
				return PlanarGeometry.sqDist<I2DCoordinate, Bare2DPoint>(point, new Bare2DPoint(box.XMax, box.YMin));
			}
			else if (bPoint.XValue < box.XMin && bPoint.YValue > box.YMax)
			{
				//top left corner of bounding box
				return PlanarGeometry.sqDist<I2DCoordinate, Bare2DPoint>(point, new Bare2DPoint(box.XMin, box.YMax));
			}
			else if (bPoint.XValue > box.XMax && bPoint.YValue > box.YMax)
			{
				//top right corner of bounding box
				return PlanarGeometry.sqDist<I2DCoordinate, Bare2DPoint>(point, new Bare2DPoint(box.XMax, box.YMax));
			}
			else if (bPoint.XValue < box.XMin)
			{
				//on left side
				double line = box.XMin;
				return (bPoint.XValue - line) * (bPoint.XValue - line);
			}
			else if (bPoint.XValue > box.XMax)
			{
				//on right side
				double line = box.XMax;
				return (line - bPoint.XValue) * (line - bPoint.XValue);
			}
			else if (bPoint.YValue < box.YMin)
			{
				//on bottom side
				double line = box.YMin;
				return (bPoint.YValue - line) * (bPoint.YValue - line);
			}
			else if (bPoint.YValue > box.YMax)
			{
				//on the top side
				double line = box.YMax;
				return (line - bPoint.YValue) * (line - bPoint.YValue);
			}
			else
			{
				return 0.0;
			}
		}

		/// <summary>
		/// Classifies the triangle's three vertex rotations, (first, second, third), (second,
		/// third, first) and (third, first, second), with the given tolerance and returns the three
		/// results in that order.
		/// </summary>
		internal static FSharpList<Circumcircles.TriangulationEdge> classifiedEdges(double tolerance, Triangle2DRecord triangle)
		{
			Bare2DPoint third = triangle.ThirdPoint;
			Bare2DPoint second = triangle.SecondPoint;
			Bare2DPoint first = triangle.FirstPoint;
			FSharpFunc<Tuple<Bare2DPoint, Bare2DPoint, Bare2DPoint>, Circumcircles.TriangulationEdge> classifier = new Circumcircles.TriangleEdgeClassifier(tolerance);
			return ListModule.Map(classifier,
				FSharpList<Tuple<Bare2DPoint, Bare2DPoint, Bare2DPoint>>.Cons(new Tuple<Bare2DPoint, Bare2DPoint, Bare2DPoint>(first, second, third),
				FSharpList<Tuple<Bare2DPoint, Bare2DPoint, Bare2DPoint>>.Cons(new Tuple<Bare2DPoint, Bare2DPoint, Bare2DPoint>(second, third, first),
				FSharpList<Tuple<Bare2DPoint, Bare2DPoint, Bare2DPoint>>.Cons(new Tuple<Bare2DPoint, Bare2DPoint, Bare2DPoint>(third, first, second),
				FSharpList<Tuple<Bare2DPoint, Bare2DPoint, Bare2DPoint>>.Empty))));
		}
	}
}
