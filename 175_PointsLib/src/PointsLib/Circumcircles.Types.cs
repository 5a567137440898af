/*
 * Defines the value types used by the circumcircle code, each shaped as an F# union or record: an
 * X/Y orientation, an axis-parallel line that holds one coordinate, an axis-aligned rectangle, and
 * a triangulation edge that wraps a TwoDEdge as either a Hypoteneuse or a Generic case. The unions
 * and the record implement structural equality, hashing and ordering. Union cases compare first by
 * their integer Tag and then by their payload. Small function objects (OrderPairFunction,
 * TwoDEdgeFactory, EdgeIntersectionTest, TriangleEdgeClassifier) each capture one value or none
 * and forward to static helpers in Circumcircles. This lets them be passed to F# Seq and List
 * functions such as SortBy, Exists and Map.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using static PointsLib.PlanarGeometry;

namespace PointsLib
{
	internal static partial class Circumcircles
	{
		/// <summary>
		/// Two-case union with no payload: X has tag 0 and Y has tag 1. Equality, hashing and
		/// ordering read only the tag, so X sorts before Y.
		/// </summary>
		[CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
		internal sealed class RectilinearOrientation : IEquatable<Circumcircles.RectilinearOrientation>, IStructuralEquatable, IComparable<Circumcircles.RectilinearOrientation>, IComparable, IStructuralComparable
		{
			/// <summary>
			/// 0 for X and 1 for Y; every comparison and hash below reads only this value.
			/// </summary>
			internal readonly int _tag;

			/// <summary>
			/// Shared instance handed out by the X property.
			/// </summary>
			internal static readonly Circumcircles.RectilinearOrientation _unique_X = new Circumcircles.RectilinearOrientation(0);

			internal static readonly Circumcircles.RectilinearOrientation _unique_Y = new Circumcircles.RectilinearOrientation(1);

			/// <summary>
			/// The constructor is internal, so code in the assembly can build further instances;
			/// these compare equal to X or Y by tag.
			/// </summary>
			internal RectilinearOrientation(int _tag)
			{
				this._tag = _tag;
			}

			internal static Circumcircles.RectilinearOrientation X
			{
				[CompilationMapping(SourceConstructFlags.UnionCase, 0)]
				get
				{
					return _unique_X;
				}
			}

			internal bool IsX => Tag == 0;

			internal static Circumcircles.RectilinearOrientation Y
			{
				[CompilationMapping(SourceConstructFlags.UnionCase, 1)]
				get
				{
					return _unique_Y;
				}
			}

			internal bool IsY => Tag == 1;

			internal int Tag => _tag;

			public override string ToString()
			{
				// Formats through F# sprintf with the %+A structured format.
				return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Circumcircles.RectilinearOrientation, string>>(new PrintfFormat<FSharpFunc<Circumcircles.RectilinearOrientation, string>, Unit, string, string, Circumcircles.RectilinearOrientation>("%+A")).Invoke(this);
			}

			/// <summary>
			/// Orders by the difference of the tags, so X compared with Y gives -1. A null argument
			/// gives 1, placing null before any instance.
			/// </summary>
			public int CompareTo(Circumcircles.RectilinearOrientation obj)
			{
				if (!object.ReferenceEquals(obj, null))
				{
					return this._tag - obj._tag;
				}
				else
				{
					return 1;
				}
			}

			/// <summary>
			/// The cast throws InvalidCastException when obj is some other type.
			/// </summary>
			public int CompareTo(object obj) => CompareTo((Circumcircles.RectilinearOrientation)obj);

			/// <summary>
			/// comp is not consulted, since the tags are plain integers.
			/// </summary>
			public int CompareTo(object obj, IComparer comp)
			{
				Circumcircles.RectilinearOrientation that = (Circumcircles.RectilinearOrientation)obj;
				if (!object.ReferenceEquals(that, null))
				{
					return this._tag - that._tag;
				}
				else
				{
					return 1;
				}
			}

			/// <summary>
			/// The tag itself is the hash, so X hashes to 0 and Y to 1.
			/// </summary>
			public int GetHashCode(IEqualityComparer comp)
			{
				return this._tag;
			}

			public sealed override int GetHashCode()
			{
				return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
			}

			public bool Equals(object obj, IEqualityComparer comp)
			{
				Circumcircles.RectilinearOrientation that = obj as Circumcircles.RectilinearOrientation;
				return !object.ReferenceEquals(that, null) && this._tag == that._tag;
			}

			public bool Equals(Circumcircles.RectilinearOrientation obj)
			{
				return !object.ReferenceEquals(obj, null) && this._tag == obj._tag;
			}

			public sealed override bool Equals(object obj)
			{
				Circumcircles.RectilinearOrientation that = obj as Circumcircles.RectilinearOrientation;
				if (that != null)
				{
					return Equals(that);
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Axis-parallel line. VerticalLine holds the x coordinate it passes through and
		/// HorizontalLine holds the y coordinate, as areOnSameSide and pointAt read them.
		/// </summary>
		[CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
		internal abstract class RectilinearLine : IEquatable<Circumcircles.RectilinearLine>, IStructuralEquatable, IComparable<Circumcircles.RectilinearLine>, IComparable, IStructuralComparable
		{
			internal RectilinearLine()
			{
			}

			internal class VerticalLine : Circumcircles.RectilinearLine
			{
				internal readonly double item;

				internal VerticalLine(double item)
				{
					this.item = item;
				}

				[CompilationMapping(SourceConstructFlags.Field, 0, 0)]
				internal double Item => item;
			}

			internal class HorizontalLine : Circumcircles.RectilinearLine
			{
				internal readonly double item;

				internal HorizontalLine(double item)
				{
					this.item = item;
				}

				[CompilationMapping(SourceConstructFlags.Field, 1, 0)]
				internal double Item => item;
			}

			[CompilationMapping(SourceConstructFlags.UnionCase, 0)]
			internal static Circumcircles.RectilinearLine NewVerticalLine(double item)
			{
				var newInstance = new Circumcircles.RectilinearLine.VerticalLine(item);
				return newInstance;
			}
			internal bool IsVerticalLine => this is Circumcircles.RectilinearLine.VerticalLine;

			[CompilationMapping(SourceConstructFlags.UnionCase, 1)]
			internal static Circumcircles.RectilinearLine NewHorizontalLine(double item)
			{
				var newInstance = new Circumcircles.RectilinearLine.HorizontalLine(item);
				return newInstance;
			}
			internal bool IsHorizontalLine => this is Circumcircles.RectilinearLine.HorizontalLine;

			/// <summary>
			/// Derived from the subclass: 1 for HorizontalLine and 0 for anything else, so
			/// VerticalLine sorts before HorizontalLine in CompareLines.
			/// </summary>
			internal int Tag
			{
				get
				{
					return this is Circumcircles.RectilinearLine.HorizontalLine ? 1 : 0;
				}
			}

			public override string ToString()
			{
				return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Circumcircles.RectilinearLine, string>>(new PrintfFormat<FSharpFunc<Circumcircles.RectilinearLine, string>, Unit, string, string, Circumcircles.RectilinearLine>("%+A")).Invoke(this);
			}

			/// <summary>
			/// Delegates to CompareLines, which orders by tag and then by the coordinate.
			/// </summary>
			public int CompareTo(Circumcircles.RectilinearLine obj)
			{
				return Circumcircles.CompareLines(this, obj, null);
			}

			public int CompareTo(object obj) => CompareTo((Circumcircles.RectilinearLine)obj);

			/// <summary>
			/// Passes both the raw obj and its cast to CompareLinesWithComparer; the cast throws if
			/// obj is not a RectilinearLine.
			/// </summary>
			public int CompareTo(object obj, IComparer comp)
			{
				Circumcircles.RectilinearLine that = (Circumcircles.RectilinearLine)obj;
				return Circumcircles.CompareLinesWithComparer(comp, this, obj, that, null);
			}

			/// <summary>
			/// Mixes the case tag into the coordinate's hash. For a vertical line the shift terms
			/// are 0; for a horizontal line they are (1 &lt;&lt; 6) + (1 &gt;&gt; 2) = 64. Equal
			/// coordinates on different cases therefore hash 64 apart once the fixed constant is
			/// added.
			/// </summary>
			public int GetHashCode(IEqualityComparer comp)
			{
				int hash = 0;
				if (this is Circumcircles.RectilinearLine.VerticalLine)
				{
					Circumcircles.RectilinearLine.VerticalLine verticalLine = (Circumcircles.RectilinearLine.VerticalLine)this;
					hash = 0;
					return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, verticalLine.item) + ((hash << 6) + (hash >> 2)));
				}
				else
				{
					Circumcircles.RectilinearLine.HorizontalLine horizontalLine = (Circumcircles.RectilinearLine.HorizontalLine)this;
					hash = 1;
					return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, horizontalLine.item) + ((hash << 6) + (hash >> 2)));
				}
			}

			public sealed override int GetHashCode()
			{
				return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
			}

			/// <summary>
			/// Lines of different cases are never equal. Same-case lines compare coordinates with
			/// ==, so two NaN coordinates are unequal here.
			/// </summary>
			public bool Equals(object obj, IEqualityComparer comp)
			{
				Circumcircles.RectilinearLine that = obj as Circumcircles.RectilinearLine;
				if (object.ReferenceEquals(that, null))
				{
					return false;
				}
				else if (this.Tag == that.Tag)
				{
					if (this is Circumcircles.RectilinearLine.VerticalLine)
					{
						Circumcircles.RectilinearLine.VerticalLine thisVertical = (Circumcircles.RectilinearLine.VerticalLine)this;
						Circumcircles.RectilinearLine.VerticalLine objVertical = (Circumcircles.RectilinearLine.VerticalLine)that;
						return thisVertical.item == objVertical.item;
					}
					else
					{
						Circumcircles.RectilinearLine.HorizontalLine thisHorizontal = (Circumcircles.RectilinearLine.HorizontalLine)this;
						Circumcircles.RectilinearLine.HorizontalLine objHorizontal = (Circumcircles.RectilinearLine.HorizontalLine)that;
						return thisHorizontal.item == objHorizontal.item;
					}
				}
				else
				{
					return false;
				}
			}

			/// <summary>
			/// Unlike the comparer-based overload, this one treats two NaN coordinates as equal, so
			/// a line with a NaN coordinate equals itself.
			/// </summary>
			public bool Equals(Circumcircles.RectilinearLine obj)
			{
				if (object.ReferenceEquals(obj, null) || this.Tag != obj.Tag)
				{
					return false;
				}
				double value;
				double otherValue;
				if (this is Circumcircles.RectilinearLine.VerticalLine)
				{
					value = ((Circumcircles.RectilinearLine.VerticalLine)this).item;
					otherValue = ((Circumcircles.RectilinearLine.VerticalLine)obj).item;
				}
				else
				{
					value = ((Circumcircles.RectilinearLine.HorizontalLine)this).item;
					otherValue = ((Circumcircles.RectilinearLine.HorizontalLine)obj).item;
				}
				return value == otherValue || (double.IsNaN(value) && double.IsNaN(otherValue));
			}

			/// <summary>
			/// Null and values of other types give false.
			/// </summary>
			public sealed override bool Equals(object obj)
			{
				Circumcircles.RectilinearLine that = obj as Circumcircles.RectilinearLine;
				if (that != null)
				{
					return Equals(that);
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Function object that binds a fixed orientation to orderPair; medianBy uses it as the
		/// SortBy key.
		/// </summary>
		internal sealed class OrderPairFunction : FSharpFunc<Bare2DPoint, Tuple<double, double>>
		{
			public Circumcircles.RectilinearOrientation direction;

			internal OrderPairFunction(Circumcircles.RectilinearOrientation direction)
			{
				this.direction = direction;
			}

			public override Tuple<double, double> Invoke(Bare2DPoint point)
			{
				return Circumcircles.orderPair(direction, point);
			}
		}

		/// <summary>
		/// Axis-aligned box stored as four bounds in fields that are not readonly, so assigning one
		/// after construction changes equality, hashing and ordering.
		/// </summary>
		[CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
		internal sealed class RectilinearRectangle : IEquatable<Circumcircles.RectilinearRectangle>, IStructuralEquatable, IComparable<Circumcircles.RectilinearRectangle>, IComparable, IStructuralComparable
		{
			internal double MinX;

			internal double MaxX;

			internal double MinY;

			internal double MaxY;

			[CompilationMapping(SourceConstructFlags.Field, 0)]
			internal double XMin => this.MinX;

			[CompilationMapping(SourceConstructFlags.Field, 1)]
			internal double XMax => this.MaxX;

			[CompilationMapping(SourceConstructFlags.Field, 2)]
			internal double YMin => this.MinY;

			[CompilationMapping(SourceConstructFlags.Field, 3)]
			internal double YMax => this.MaxY;

			/// <summary>
			/// Arguments come as the x range and then the y range: xMin, xMax, yMin, yMax. They are
			/// stored as given, with no check that a minimum is at most its maximum.
			/// </summary>
			internal RectilinearRectangle(double xMin, double xMax, double yMin, double yMax)
			{
				this.MinX = xMin;
				this.MaxX = xMax;
				this.MinY = yMin;
				this.MaxY = yMax;
			}

			public override string ToString()
			{
				return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Circumcircles.RectilinearRectangle, string>>(new PrintfFormat<FSharpFunc<Circumcircles.RectilinearRectangle, string>, Unit, string, string, Circumcircles.RectilinearRectangle>("%+A")).Invoke(this);
			}

			/// <summary>
			/// Orders by MinX first and returns that result whenever it is nonzero; only ties on
			/// MinX go on to amc. A null argument gives 1.
			/// </summary>
			public int CompareTo(Circumcircles.RectilinearRectangle obj)
			{
				if (!object.ReferenceEquals(obj, null))
				{
					int minXResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, this.MinX, obj.MinX);
					if (minXResult < 0)
					{
						return minXResult;
					}
					else if (minXResult > 0)
					{
						return minXResult;
					}
					else
					{
						return Circumcircles.amc(this, obj, null);
					}
				}
				else
				{
					return 1;
				}
			}

			public int CompareTo(object obj) => CompareTo((Circumcircles.RectilinearRectangle)obj);

			/// <summary>
			/// Same scheme with the supplied comparer, handing MinX ties to amd.
			/// </summary>
			public int CompareTo(object obj, IComparer comp)
			{
				Circumcircles.RectilinearRectangle that = (Circumcircles.RectilinearRectangle)obj;
				if (!object.ReferenceEquals(that, null))
				{
					int minXResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, this.MinX, that.MinX);
					if (minXResult < 0)
					{
						return minXResult;
					}
					else if (minXResult > 0)
					{
						return minXResult;
					}
					else
					{
						return Circumcircles.amd(comp, this, that, null);
					}
				}
				else
				{
					return 1;
				}
			}

			/// <summary>
			/// Folds the four bounds in the order MaxY, MinY, MaxX, MinX. Each step sets hash to
			/// the fixed constant plus the field's hash plus (hash &lt;&lt; 6) + (hash &gt;&gt; 2).
			/// Since hash starts at 0, the first step adds no shift term.
			/// </summary>
			public int GetHashCode(IEqualityComparer comp)
			{
				int hash = 0;
				hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.MaxY) + ((hash << 6) + (hash >> 2)));
				hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.MinY) + ((hash << 6) + (hash >> 2)));
				hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.MaxX) + ((hash << 6) + (hash >> 2)));
				return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.MinX) + ((hash << 6) + (hash >> 2)));
			}

			public sealed override int GetHashCode()
			{
				return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
			}

			/// <summary>
			/// Compares all four bounds field by field with ==, so any NaN bound makes a rectangle
			/// unequal to itself here.
			/// </summary>
			public bool Equals(object obj, IEqualityComparer comp)
			{
				Circumcircles.RectilinearRectangle that = obj as Circumcircles.RectilinearRectangle;
				if (object.ReferenceEquals(that, null))
				{
					return false;
				}
				else
				{
					return this.MinX == that.MinX && this.MaxX == that.MaxX && this.MinY == that.MinY && this.MaxY == that.MaxY;
				}
			}

			/// <summary>
			/// After the null check, equality is delegated to ame.
			/// </summary>
			public bool Equals(Circumcircles.RectilinearRectangle obj)
			{
				return !object.ReferenceEquals(obj, null) && Circumcircles.ame(this, obj, null);
			}

			public sealed override bool Equals(object obj)
			{
				Circumcircles.RectilinearRectangle that = obj as Circumcircles.RectilinearRectangle;
				if (that != null)
				{
					return Equals(that);
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Two-argument function object that builds a TwoDEdge from a start and an end point. It
		/// holds no state, so the single shared Instance serves every caller.
		/// </summary>
		internal sealed class TwoDEdgeFactory : OptimizedClosures.FSharpFunc<Bare2DPoint, Bare2DPoint, TwoDEdge>
		{
			internal TwoDEdgeFactory()
			{
			}

			public override TwoDEdge Invoke(Bare2DPoint start, Bare2DPoint end)
			{
				return new TwoDEdge(start, end);
			}

			internal static readonly Circumcircles.TwoDEdgeFactory Instance = new Circumcircles.TwoDEdgeFactory();
		}

		internal sealed partial class EdgeIntersectionTest : FSharpFunc<TwoDEdge, bool>
		{
			/// <summary>
			/// Edge captured for intersects, which applies this test to each edge of a box through
			/// List.exists.
			/// </summary>
			public TwoDEdge edge;

			internal EdgeIntersectionTest(TwoDEdge edge)
			{
				this.edge = edge;
			}
		}

		/// <summary>
		/// Returns the wrapped TwoDEdge whichever case edge is. Anything that is not Generic is
		/// cast to Hypoteneuse, so a null edge throws when its item is read.
		/// </summary>
		internal static TwoDEdge asEdge(Circumcircles.TriangulationEdge edge)
		{
			TwoDEdge item = edge is Circumcircles.TriangulationEdge.Generic ? ((Circumcircles.TriangulationEdge.Generic)edge).item : ((Circumcircles.TriangulationEdge.Hypoteneuse)edge).item;
			return item;
		}

		/// <summary>
		/// Two-case union over TwoDEdge: Hypoteneuse has tag 0 and Generic has tag 1. Ordering puts
		/// every Hypoteneuse before every Generic and otherwise uses TwoDEdge's own comparison.
		/// </summary>
		[CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
		internal abstract class TriangulationEdge : IEquatable<Circumcircles.TriangulationEdge>, IStructuralEquatable, IComparable<Circumcircles.TriangulationEdge>, IComparable, IStructuralComparable
		{
			internal TriangulationEdge()
			{
			}

			[CompilationMapping(SourceConstructFlags.UnionCase, 0)]
			internal static Circumcircles.TriangulationEdge NewHypoteneuse(TwoDEdge item)
			{
				var newInstance = new Circumcircles.TriangulationEdge.Hypoteneuse(item);
				return newInstance;
			}
			internal bool IsHypoteneuse => this is Circumcircles.TriangulationEdge.Hypoteneuse;

			[CompilationMapping(SourceConstructFlags.UnionCase, 1)]
			internal static Circumcircles.TriangulationEdge NewGeneric(TwoDEdge item)
			{
				var newInstance = new Circumcircles.TriangulationEdge.Generic(item);
				return newInstance;
			}
			internal bool IsGeneric => this is Circumcircles.TriangulationEdge.Generic;

			/// <summary>
			/// 1 for Generic and 0 otherwise; the compare and hash methods use it.
			/// </summary>
			internal int Tag
			{
				get
				{
					return this is Circumcircles.TriangulationEdge.Generic ? 1 : 0;
				}
			}

			internal class Hypoteneuse : Circumcircles.TriangulationEdge
			{
				internal readonly TwoDEdge item;

				internal Hypoteneuse(TwoDEdge item)
				{
					this.item = item;
				}

				[CompilationMapping(SourceConstructFlags.Field, 0, 0)]
				internal TwoDEdge Item => item;
			}

			internal class Generic : Circumcircles.TriangulationEdge
			{
				internal readonly TwoDEdge item;

				internal Generic(TwoDEdge item)
				{
					this.item = item;
				}

				[CompilationMapping(SourceConstructFlags.Field, 1, 0)]
				internal TwoDEdge Item => item;
			}

			public override string ToString()
			{
				return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Circumcircles.TriangulationEdge, string>>(new PrintfFormat<FSharpFunc<Circumcircles.TriangulationEdge, string>, Unit, string, string, Circumcircles.TriangulationEdge>("%+A")).Invoke(this);
			}

			/// <summary>
			/// Null gives 1. Different cases give the tag difference, so Hypoteneuse against
			/// Generic gives -1. Same cases compare their edges with the F# generic comparer.
			/// </summary>
			public int CompareTo(Circumcircles.TriangulationEdge obj)
			{
				if (!object.ReferenceEquals(obj, null))
				{
					if (this.Tag == obj.Tag)
					{
						if (this is Circumcircles.TriangulationEdge.Hypoteneuse)
						{
							Circumcircles.TriangulationEdge.Hypoteneuse thisHypoteneuse = (Circumcircles.TriangulationEdge.Hypoteneuse)this;
							Circumcircles.TriangulationEdge.Hypoteneuse objHypoteneuse = (Circumcircles.TriangulationEdge.Hypoteneuse)obj;
							return thisHypoteneuse.item.CompareTo(objHypoteneuse.item, LanguagePrimitives.GenericComparer);
						}
						else
						{
							Circumcircles.TriangulationEdge.Generic thisGeneric = (Circumcircles.TriangulationEdge.Generic)this;
							Circumcircles.TriangulationEdge.Generic objGeneric = (Circumcircles.TriangulationEdge.Generic)obj;
							return thisGeneric.item.CompareTo(objGeneric.item, LanguagePrimitives.GenericComparer);
						}
					}
					else
					{
						return this.Tag - obj.Tag;
					}
				}
				else
				{
					return 1;
				}
			}

			public int CompareTo(object obj) => CompareTo((Circumcircles.TriangulationEdge)obj);

			/// <summary>
			/// Same as the overload above, but passes comp through to the edge comparison.
			/// </summary>
			public int CompareTo(object obj, IComparer comp)
			{
				Circumcircles.TriangulationEdge that = (Circumcircles.TriangulationEdge)obj;
				if (!object.ReferenceEquals(that, null))
				{
					if (this.Tag == that.Tag)
					{
						if (this is Circumcircles.TriangulationEdge.Hypoteneuse)
						{
							Circumcircles.TriangulationEdge.Hypoteneuse thisHypoteneuse = (Circumcircles.TriangulationEdge.Hypoteneuse)this;
							Circumcircles.TriangulationEdge.Hypoteneuse objHypoteneuse = (Circumcircles.TriangulationEdge.Hypoteneuse)that;
							return thisHypoteneuse.item.CompareTo(objHypoteneuse.item, comp);
						}
						else
						{
							Circumcircles.TriangulationEdge.Generic thisGeneric = (Circumcircles.TriangulationEdge.Generic)this;
							Circumcircles.TriangulationEdge.Generic objGeneric = (Circumcircles.TriangulationEdge.Generic)that;
							return thisGeneric.item.CompareTo(objGeneric.item, comp);
						}
					}
					else
					{
						return this.Tag - that.Tag;
					}
				}
				else
				{
					return 1;
				}
			}

			/// <summary>
			/// Hash of the wrapped edge plus a case term and the fixed constant. The case term is 0
			/// for Hypoteneuse and 64 for Generic, from (1 &lt;&lt; 6) + (1 &gt;&gt; 2).
			/// </summary>
			public int GetHashCode(IEqualityComparer comp)
			{
				int hash = 0;
				if (this is Circumcircles.TriangulationEdge.Hypoteneuse)
				{
					Circumcircles.TriangulationEdge.Hypoteneuse hypoteneuse = (Circumcircles.TriangulationEdge.Hypoteneuse)this;
					hash = 0;
					return -1640531527 + (hypoteneuse.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
				}
				else
				{
					Circumcircles.TriangulationEdge.Generic generic = (Circumcircles.TriangulationEdge.Generic)this;
					hash = 1;
					return -1640531527 + (generic.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
				}
			}

			public sealed override int GetHashCode()
			{
				return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
			}

			public bool Equals(object obj, IEqualityComparer comp)
			{
				Circumcircles.TriangulationEdge that = obj as Circumcircles.TriangulationEdge;
				if (object.ReferenceEquals(that, null))
				{
					return false;
				}
				else if (this.Tag == that.Tag)
				{
					if (this is Circumcircles.TriangulationEdge.Hypoteneuse)
					{
						Circumcircles.TriangulationEdge.Hypoteneuse thisHypoteneuse = (Circumcircles.TriangulationEdge.Hypoteneuse)this;
						Circumcircles.TriangulationEdge.Hypoteneuse objHypoteneuse = (Circumcircles.TriangulationEdge.Hypoteneuse)that;
						return thisHypoteneuse.item.Equals(objHypoteneuse.item, comp);
					}
					else
					{
						Circumcircles.TriangulationEdge.Generic thisGeneric = (Circumcircles.TriangulationEdge.Generic)this;
						Circumcircles.TriangulationEdge.Generic objGeneric = (Circumcircles.TriangulationEdge.Generic)that;
						return thisGeneric.item.Equals(objGeneric.item, comp);
					}
				}
				else
				{
					return false;
				}
			}

			/// <summary>
			/// Start point of the wrapped edge, read from either case.
			/// </summary>
			internal Bare2DPoint Start
			{
				get
				{
					Bare2DPoint startPoint = this is Circumcircles.TriangulationEdge.Generic ? ((Circumcircles.TriangulationEdge.Generic)this).item.startPoint : ((Circumcircles.TriangulationEdge.Hypoteneuse)this).item.startPoint;
					return startPoint;
				}
			}

			internal Bare2DPoint End
			{
				get
				{
					Bare2DPoint endPoint = this is Circumcircles.TriangulationEdge.Generic ? ((Circumcircles.TriangulationEdge.Generic)this).item.endPoint : ((Circumcircles.TriangulationEdge.Hypoteneuse)this).item.endPoint;
					return endPoint;
				}
			}

			/// <summary>
			/// Requires the same case, then compares the two wrapped edges with their own Equals.
			/// </summary>
			public bool Equals(Circumcircles.TriangulationEdge obj)
			{
				if (object.ReferenceEquals(obj, null) || this.Tag != obj.Tag)
				{
					return false;
				}
				return this is Circumcircles.TriangulationEdge.Hypoteneuse ? ((Circumcircles.TriangulationEdge.Hypoteneuse)this).item.Equals(((Circumcircles.TriangulationEdge.Hypoteneuse)obj).item) : ((Circumcircles.TriangulationEdge.Generic)this).item.Equals(((Circumcircles.TriangulationEdge.Generic)obj).item);
			}

			public sealed override bool Equals(object obj)
			{
				Circumcircles.TriangulationEdge that = obj as Circumcircles.TriangulationEdge;
				if (that != null)
				{
					return Equals(that);
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Function object that unpacks a vertex triple and passes it, with the captured tolerance,
		/// to classifiedEdge. classifiedEdges maps it over a triangle's three vertex rotations.
		/// </summary>
		internal sealed class TriangleEdgeClassifier : FSharpFunc<Tuple<Bare2DPoint, Bare2DPoint, Bare2DPoint>, Circumcircles.TriangulationEdge>
		{
			public double tolerance;

			internal TriangleEdgeClassifier(double tolerance)
			{
				this.tolerance = tolerance;
			}

			public override Circumcircles.TriangulationEdge Invoke(Tuple<Bare2DPoint, Bare2DPoint, Bare2DPoint> vertices)
			{
				Bare2DPoint first = vertices.Item1;
				Bare2DPoint second = vertices.Item2;
				Bare2DPoint third = vertices.Item3;
				return Circumcircles.classifiedEdge(tolerance, first, second, third);
			}
		}
	}
}
