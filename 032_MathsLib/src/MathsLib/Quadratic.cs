/*
 * Models quadratics ax^2 + bx + c and lines mx + c as immutable coefficient records, with value
 * equality, ordering and hashing, and with arithmetic: scaling, adding, negating and subtracting
 * quadratics, and multiplying two lines into a quadratic. FindRootsInRange takes an interval and a
 * quadratic, centres on the stationary point -b/(2a), and reports the roots inside as a
 * PossibleRootsInRange case, which tryToList turns into an optional list. RealQuadraticSolution
 * holds a pair of values as either a Real or a Conjugate case. The static helpers FloatsEqual and
 * CompareFloats supply the element-wise equality and ordering behind the typed Equals members and
 * the Linear, PossibleRootsInRange and RealQuadraticSolution comparisons. Because of this, two NaN
 * values count as equal under the typed Equals, while the IStructuralEquatable overloads use plain
 * ==.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using static System.Math;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace MathsLib
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class Quadratics
    {
        /// <summary>
        /// Coefficients of functions of the form
        /// f(x) = ax^2 + bx + c
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class Quadratic :
            IEquatable<Quadratic>, IComparable, IComparable<Quadratic>,
            IStructuralEquatable, IStructuralComparable
        {
            /// <summary>
            /// The three coefficients of f(x) = ax^2 + bx + c: leadingCoeff is a, linearCoeff is b
            /// and constantCoeff is c. Only the constructor assigns them in the shown code. They
            /// are internal so that the operators and FindRootsInRange can read them directly,
            /// while the public properties expose them read-only.
            /// </summary>
            internal double leadingCoeff; [CompilationMapping(SourceConstructFlags.Field, 0)] public double LeadingCoefficient { get { return leadingCoeff; } }
            internal double linearCoeff; [CompilationMapping(SourceConstructFlags.Field, 1)] public double LinearCoefficient { get { return linearCoeff; } }
            internal double constantCoeff; [CompilationMapping(SourceConstructFlags.Field, 2)] public double ConstantTerm { get { return constantCoeff; } }

            /// <summary>
            /// Standard constructor for Quadratic
            /// </summary>
            public Quadratic(double a, double b, double c)
            {
                // Stores the arguments in the order a, b, c without any checks, so a = 0 or NaN
                // coefficients are kept as given.
                leadingCoeff = a; linearCoeff = b; constantCoeff = c;
            }

            /// <summary>
            /// Formats a Quadratic
            /// </summary>
            public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Quadratic, string>, Unit, string, string, Quadratic>("%+A")).Invoke(this); }

            /// <summary>
            /// Orders this against another Quadratic by passing both to ru. A null argument returns
            /// 1, so null sorts before any instance.
            /// </summary>
            public int CompareTo(Quadratic obj)
            {
                if (obj != null)
                {
                    return ru(this, obj, null);
                }
                return 1;
            }

            /// <summary>
            /// Casts before delegating. A null reference passes the cast and yields 1, while an
            /// object of another type throws InvalidCastException.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((Quadratic)obj);
            }

            /// <summary>
            /// Structural comparison with a caller-supplied comparer, which goes to rv together
            /// with both instances. Null again gives 1, and a non-Quadratic throws on the cast.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Quadratic quad = (Quadratic)obj;
                if (quad != null)
                {
                    return rv(comp, this, quad, null);
                }
                return 1;
            }

            /// <summary>
            /// Folds the coefficients into one hash in the order c, b, a. Each step adds the
            /// field's hash under comp, the previous hash shifted left by 6, the previous hash
            /// shifted right by 2, and the constant -1640531527. Starting from 0, the first step is
            /// just that constant plus the hash of c. Changing the fold order changes every hash
            /// value.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, constantCoeff) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, linearCoeff) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, leadingCoeff) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            /// <summary>
            /// Uses the generic equality comparer from FSharp.Core, so the plain hash matches the
            /// structural hash taken with that comparer.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality compares the coefficients with ==, and comp takes no part.
            /// Unlike Equals(Quadratic), a NaN coefficient therefore makes two otherwise identical
            /// quadratics unequal. Null or a non-Quadratic gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                Quadratic quad = obj as Quadratic;
                if (quad != null)
                {
                    return leadingCoeff == quad.leadingCoeff && linearCoeff == quad.linearCoeff && constantCoeff == quad.constantCoeff;
                }
                return false;
            }

            /// <summary>
            /// Multiply a quadratic by a scalar
            /// </summary>
            public static Quadratic operator *(double alpha, Quadratic quad)
            {
                // Scales every coefficient. For example, 2 * (1, -3, 2) gives (2, -6, 4), that is
                // 2x^2 - 6x + 4. A null quad throws NullReferenceException on the first field
                // access.
                return new Quadratic(alpha * quad.leadingCoeff, alpha * quad.linearCoeff, alpha * quad.constantCoeff);
            }

            /// <summary>
            /// Add two quadratics
            /// </summary>
            public static Quadratic operator +(Quadratic left, Quadratic right)
            {
                // Adds coefficient by coefficient. For example, (1, 2, 3) + (0, -2, 1) gives (1,
                // 0, 4).
                return new Quadratic(left.leadingCoeff + right.leadingCoeff, left.linearCoeff + right.linearCoeff, left.constantCoeff + right.constantCoeff);
            }

            /// <summary>
            /// Negate a quadratic
            /// </summary>
            public static Quadratic operator -(Quadratic q)
            {
                // Negation is scaling by -1.0 through operator *, so every coefficient flips sign.
                // A zero coefficient becomes -0.0, which still compares equal to 0.0.
                return -1.0 * q;
            }

            /// <summary>
            /// Subtract one quadratic from another
            /// </summary>
            public static Quadratic operator -(Quadratic q1, Quadratic q2)
            {
                // Subtraction is built from the other operators: q2 is scaled by -1.0 and then
                // added. For example, (3, 1, 0) - (1, 1, 2) becomes (3, 1, 0) + (-1, -1, -2) = (2,
                // 0, -2).
                Quadratic negated = -1.0 * q2;
                return q1 + negated;
            }

            /// <summary>
            /// Typed equality, reached from Equals(object). It compares the coefficients pairwise
            /// with FloatsEqual, so NaN equals NaN and 0.0 equals -0.0. Null gives false.
            /// </summary>
            public bool Equals(Quadratic obj)
            {
                if (obj != null)
                {
                    return FloatsEqual(leadingCoeff, obj.leadingCoeff)
                        && FloatsEqual(linearCoeff, obj.linearCoeff)
                        && FloatsEqual(constantCoeff, obj.constantCoeff);
                }
                return false;
            }

            /// <summary>
            /// Routes any Quadratic to Equals(Quadratic), so this override and the typed overload
            /// always agree. Other types and null give false.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                Quadratic quad = obj as Quadratic;
                if (quad != null)
                {
                    return Equals(quad);
                }
                return false;
            }
        }

        /// <summary>
        /// Coefficients of functions of the form
        /// f(x) = mx + c
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class Linear :
            IEquatable<Linear>, IComparable, IComparable<Linear>,
            IStructuralEquatable, IStructuralComparable
        {
            /// <summary>
            /// Gradient m and y-intercept c of f(x) = mx + c. Only the constructor assigns them.
            /// </summary>
            internal double slopeValue; [CompilationMapping(SourceConstructFlags.Field, 0)] public double Slope { get { return slopeValue; } }
            internal double interceptValue; [CompilationMapping(SourceConstructFlags.Field, 1)] public double Intercept { get { return interceptValue; } }

            /// <summary>
            /// Standard constructor for Linear
            /// </summary>
            /// <param name="m">Gradient of line</param>
            /// <param name="c">y intercept</param>
            public Linear(double m, double c)
            {
                slopeValue = m; interceptValue = c;
            }

            /// <summary>
            /// Format a Linear
            /// </summary>
            public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Linear, string>, Unit, string, string, Linear>("%+A")).Invoke(this); }

            /// <summary>
            /// Orders lexicographically: slope first, and the intercept only when the slopes
            /// compare equal. For example, (1, 5) against (2, 0) gives -1 from the slopes alone.
            /// Both steps pass the generic comparer to CompareFloats, which only matters when a
            /// value is NaN. Null gives 1.
            /// </summary>
            public int CompareTo(Linear obj)
            {
                if (obj != null)
                {
                    int slopeResult = CompareFloats(LanguagePrimitives.GenericComparer, slopeValue, obj.slopeValue);
                    if (slopeResult != 0)
                    {
                        return slopeResult;
                    }
                    return CompareFloats(LanguagePrimitives.GenericComparer, interceptValue, obj.interceptValue);
                }
                return 1;
            }

            /// <summary>
            /// Casts in the same way as the Quadratic overload: null gives 1, and another type
            /// throws InvalidCastException.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((Linear)obj);
            }

            /// <summary>
            /// Same slope-then-intercept order as CompareTo(Linear), but the caller's comparer goes
            /// to CompareFloats for unordered (NaN) pairs.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Linear line = (Linear)obj;
                if (line != null)
                {
                    int slopeResult = CompareFloats(comp, slopeValue, line.slopeValue);
                    if (slopeResult != 0)
                    {
                        return slopeResult;
                    }
                    return CompareFloats(comp, interceptValue, line.interceptValue);
                }
                return 1;
            }

            /// <summary>
            /// Hashes the intercept first, then the slope, with the same shift-and-add fold used by
            /// Quadratic.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, interceptValue) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, slopeValue) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares both fields with ==, so NaN fields make this false even for matching
            /// values. comp is unused.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                Linear line = obj as Linear;
                if (line != null)
                {
                    return slopeValue == line.slopeValue && interceptValue == line.interceptValue;
                }
                return false;
            }

            /// <summary>
            /// Multiply two linear functions to get a quadratic
            /// </summary>
            public static Quadratic operator *(Linear left, Linear right) {
                // Expands (m1 x + c1)(m2 x + c2) into m1m2 x^2 + (m1c2 + m2c1) x + c1c2. For
                // example, (2x + 3)(x - 1) gives m1m2 = 2, m1c2 + m2c1 = -2 + 3 = 1 and c1c2 = -3,
                // which is the Quadratic (2, 1, -3).
                double m1 = left.slopeValue;
                double c1 = left.interceptValue;
                double m2 = right.slopeValue;
                double c2 = right.interceptValue;

                return new Quadratic(m1 * m2, m1 * c2 + m2 * c1, c1 * c2);
                
            }

            /// <summary>
            /// Typed equality over both fields using FloatsEqual. Null gives false.
            /// </summary>
            public bool Equals(Linear obj)
            {
                if (obj != null)
                {
                    return FloatsEqual(slopeValue, obj.slopeValue) && FloatsEqual(interceptValue, obj.interceptValue);
                }
                return false;
            }

            public sealed override bool Equals(object obj)
            {
                Linear line = obj as Linear;
                if (line != null)
                {
                    return Equals(line);
                }
                return false;
            }
        }


        internal static bool RealSolutionsEqual(RealQuadraticSolution @this, RealQuadraticSolution obj, Unit unitVar) {
            if (@this.IsReal)
            {
                var thisReal = (RealQuadraticSolution.Real)@this;
                var objReal = (RealQuadraticSolution.Real)obj;
                return FloatsEqual(thisReal.item1, objReal.item1) && FloatsEqual(thisReal.item2, objReal.item2);
            }
            var thisConjugate = (RealQuadraticSolution.Conjugate)@this;
            var objConjugate = (RealQuadraticSolution.Conjugate)obj;
            return FloatsEqual(thisConjugate.item1, objConjugate.item1) && FloatsEqual(thisConjugate.item2, objConjugate.item2);
        }


        /// <summary>
        /// Equality for PossibleRootsInRange. Differing tags are unequal at once, and this check is
        /// what makes the casts below valid. Tag 1 compares the single root and tag 2 compares both
        /// roots, all with FloatsEqual. Tags 0 and 3 carry no data, so matching tags are enough for
        /// them.
        /// </summary>
        internal static bool RootsInRangeEqual(PossibleRootsInRange @this, PossibleRootsInRange obj, Unit unitVar) {
            if (@this._tag != obj._tag)
            {
                return false;
            }
            switch (@this.Tag)
            {
                case 1:
                    {
                        var thisRoot = (PossibleRootsInRange.OneRoot)@this;
                        var objRoot = (PossibleRootsInRange.OneRoot)obj;
                        return FloatsEqual(thisRoot.item, objRoot.item);
                    }
                case 2:
                    {
                        var thisRoots = (PossibleRootsInRange.BothRoots)@this;
                        var objRoots = (PossibleRootsInRange.BothRoots)obj;
                        return FloatsEqual(thisRoots.item1, objRoots.item1) && FloatsEqual(thisRoots.item2, objRoots.item2);
                    }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Gets the results of substituting in a range to a quadratic, to find roots in that range
        /// </summary>
        internal static PossibleRootsInRange FindRootsInRange(double min, double max, Quadratics.Quadratic quad, Unit unitVar) {
            // Returns only NoRoots, OneRoot or BothRoots; this method never produces WholeRange.
            // unitVar is unused.
            double leading = quad.leadingCoeff;
            double linear = quad.linearCoeff;
            // Finds the stationary point x = -b / (2a), written as -0.5 * b / a. For x^2 - 4x + 3,
            // a = 1 and b = -4 give stationaryX = 2.
            double stationaryX = (-0.5 * linear / leading);
            // b2 comes from squareFromStationaryToRoot, and the code below treats it as the square
            // of the distance from stationaryX to each root. Zero means one root at stationaryX. A
            // positive value means roots at stationaryX ± sqrt(b2). Anything else, including NaN,
            // falls through to NoRoots.
            double b2 = squareFromStationaryToRoot(quad);
            if (b2 == 0.0) {
                // The bounds are inclusive, so a root lying exactly on min or max counts as
                // inside.
                if ((min <= stationaryX) && (stationaryX <= max)) {
                    return PossibleRootsInRange.NewOneRoot(stationaryX);
                }
                return PossibleRootsInRange.NoRoots;
            }
            if (0.0 <= b2) {
                // The square root is non-negative, so stationaryX - sqrt is always the lower root
                // and stationaryX + sqrt the upper root.
                var sqrtDiffFromTurning = System.Math.Sqrt(b2);
                // Both roots are inside when each end of the range lies at least sqrt away from
                // stationaryX. Example: stationaryX = 2 and sqrt = 1 give roots 1 and 3. For [0,
                // 5], 2 - 0 >= 1 and 5 - 2 >= 1 both hold, so the result is BothRoots(1, 3), lower
                // root first.
                if ((stationaryX - min >= sqrtDiffFromTurning) && (max - stationaryX >= sqrtDiffFromTurning)) {
                    return PossibleRootsInRange.NewBothRoots(stationaryX - sqrtDiffFromTurning, stationaryX + sqrtDiffFromTurning);
                }
                // Otherwise the upper root alone is tried. For [2.5, 5], the first test fails
                // because 2 - 2.5 < 1. Here 5 - 2 >= 1 and 3 >= 2.5 both hold, giving OneRoot(3).
                if ((max - stationaryX >= sqrtDiffFromTurning) && (stationaryX + sqrtDiffFromTurning >= min)) {
                    return PossibleRootsInRange.NewOneRoot(stationaryX + sqrtDiffFromTurning);
                }
                // Then the lower root alone is tried. For [0, 2.5], 2.5 - 2 < 1 rules out the
                // upper root, while 2 - 0 >= 1 and 1 <= 2.5 give OneRoot(1). For [4, 5], all three
                // tests fail and NoRoots is returned.
                if ((stationaryX - min >= sqrtDiffFromTurning) && (stationaryX - sqrtDiffFromTurning <= max)) {
                    return PossibleRootsInRange.NewOneRoot(stationaryX - sqrtDiffFromTurning);
                }
                return PossibleRootsInRange.NoRoots;
            }
            return PossibleRootsInRange.NoRoots;
        }

        /// <summary>
        /// Converts a result to an optional list. NoRoots gives Some of an empty list, and OneRoot
        /// gives a one-element list. BothRoots gives [item1; item2] in that order, which is lower
        /// then upper when FindRootsInRange built it. Any other tag, which is WholeRange, returns
        /// null, the representation FSharpOption uses for None. An empty Some and WholeRange
        /// therefore stay distinguishable.
        /// </summary>
        public static FSharpOption<FSharpList<double>> tryToList(PossibleRootsInRange roots) {
            switch (roots.Tag) {
                case 0:
                    return FSharpOption<FSharpList<double>>.Some(FSharpList<double>.Empty);
                case 1: {
                        var oneRoot = (PossibleRootsInRange.OneRoot)roots;
                        var root = oneRoot.item;
                        return FSharpOption<FSharpList<double>>.Some(FSharpList<double>.Cons(root, FSharpList<double>.Empty));
                    }
                case 2: {
                        var bothRoots = (PossibleRootsInRange.BothRoots)roots;
                        var upper = bothRoots.item2;
                        var lower = bothRoots.item1;
                        return FSharpOption<FSharpList<double>>.Some(FSharpList<double>.Cons(lower, FSharpList<double>.Cons(upper, FSharpList<double>.Empty)));
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// A possible root in a given range
        /// </summary>
        [Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public class PossibleRootsInRange :
            IEquatable<PossibleRootsInRange>, IComparable, IComparable<PossibleRootsInRange>,
            IStructuralEquatable, IStructuralComparable
        {
            /// <summary>
            /// The case tag: 0 is NoRoots, 1 OneRoot, 2 BothRoots and 3 WholeRange. It is set once
            /// by the constructor and drives every case test, comparison and hash.
            /// </summary>
            internal readonly int _tag;

            /// <summary>
            /// NoRoots carries no data, so the NoRoots property hands out this one shared instance.
            /// Equality and ordering still go by tag, not by reference.
            /// </summary>
            internal static readonly PossibleRootsInRange _unique_NoRoots = new Quadratics.PossibleRootsInRange(0);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static PossibleRootsInRange NoRoots { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get { return _unique_NoRoots; } }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Boolean IsNoRoots { get { return Tag == 0; } }

            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(OneRootDebugProxy))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class OneRoot : PossibleRootsInRange
            {
                /// <summary>
                /// The single root reported for the range.
                /// </summary>
                internal readonly double item;
                [DebuggerNonUserCode]
                internal OneRoot(double item) : base(1) { this.item = item; }
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                public double Item { get { return item; } }
            }

            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(BothRootsDebugProxy))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class BothRoots : PossibleRootsInRange
            {
                /// <summary>
                /// The two roots. FindRootsInRange puts the lower one in item1, and both comparison
                /// and tryToList keep that order.
                /// </summary>
                internal readonly double item1;
                internal readonly double item2;
                [DebuggerNonUserCode]
                internal BothRoots(double item1, double item2) : base(2) { this.item1 = item1; this.item2 = item2; }
                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                public double Item1 { get { return item1; } }
                [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
                [DebuggerNonUserCode]
                public double Item2 { get { return item2; } }
            }


            /// <summary>
            /// Like NoRoots, WholeRange is one shared, data-free instance, here with tag 3.
            /// </summary>
            internal static readonly PossibleRootsInRange _unique_WholeRange = new Quadratics.PossibleRootsInRange(3);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static PossibleRootsInRange WholeRange { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get { return _unique_WholeRange; } }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Boolean IsWholeRange { get { return Tag == 3; } }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int Tag { get { return _tag; } }

            /// <summary>
            /// Factory for tag 1. The OneRoot constructor is internal, so this is the public way to
            /// build that case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static PossibleRootsInRange NewOneRoot(double item) { return new Quadratics.PossibleRootsInRange.OneRoot(item); }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Boolean IsOneRoot { get { return Tag == 1; } }

            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            public static PossibleRootsInRange NewBothRoots(double item1, double item2) { return new Quadratics.PossibleRootsInRange.BothRoots(item1, item2); }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Boolean IsBothRoots { get { return Tag == 2; } }

            [DebuggerNonUserCode]
            internal PossibleRootsInRange(int _tag)
            {
                this._tag = _tag;
            }

            [SpecialName]
            internal Object __DebugDisplay()
            {
                // Text shown by the DebuggerDisplay attributes, where nq drops the surrounding
                // quotes. It is formatted with the F# %+0.8A pattern.
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PossibleRootsInRange, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Format a PossibleRootsInRange
            /// </summary>
            public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PossibleRootsInRange, string>, Unit, string, string, PossibleRootsInRange>("%+A")).Invoke(this); }

            /// <summary>
            /// Orders by tag first, so NoRoots &lt; OneRoot &lt; BothRoots &lt; WholeRange; for
            /// example, NoRoots against BothRoots gives 0 - 2 = -2. Only when the tags are equal is
            /// CompareRootsInRange called, and that function relies on the match for its casts.
            /// Null gives 1.
            /// </summary>
            public int CompareTo(PossibleRootsInRange obj)
            {
                if (obj != null)
                {
                    int thisTag = _tag;
                    int objTag = obj._tag;
                    if (thisTag == objTag)
                    {
                        return CompareRootsInRange(this, obj, null);
                    }
                    return thisTag - objTag;
                }
                return 1;
            }

            public int CompareTo(object obj)
            {
                return CompareTo((PossibleRootsInRange)obj);
            }

            /// <summary>
            /// Same tag-first rule, with comp forwarded so that NaN roots can be ordered.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                PossibleRootsInRange roots = (PossibleRootsInRange)obj;
                if (roots != null)
                {
                    int thisTag = _tag;
                    int objTag = roots._tag;
                    if (thisTag == objTag)
                    {
                        return CompareRootsInRangeWith(comp, this, roots, null);
                    }
                    return thisTag - objTag;
                }
                return 1;
            }

            /// <summary>
            /// The data cases seed the hash with their tag, 1 or 2. They then fold in the roots,
            /// item2 before item1, with the same shift-and-add step as Quadratic. NoRoots and
            /// WholeRange hash to their tags, 0 and 3.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                switch (Tag)
                {
                    case 1:
                        {
                            var oneRoot = (OneRoot)this;
                            hash = 1;
                            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, oneRoot.item) + ((hash << 6) + (hash >> 2)));
                            return hash;
                        }
                    case 2:
                        {
                            var bothRoots = (BothRoots)this;
                            hash = 2;
                            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, bothRoots.item2) + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, bothRoots.item1) + ((hash << 6) + (hash >> 2)));
                            return hash;
                        }
                    default:
                        return _tag;
                }
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality requires matching tags, then compares roots with ==, so a NaN
            /// root makes the result false. comp is unused, and the data-free cases are equal by
            /// tag alone.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                PossibleRootsInRange roots = obj as PossibleRootsInRange;
                if (roots != null && _tag == roots._tag)
                {
                    switch (Tag)
                    {
                        case 1:
                            return ((OneRoot)this).item == ((OneRoot)roots).item;
                        case 2:
                            {
                                var thisRoots = (BothRoots)this;
                                var objRoots = (BothRoots)roots;
                                return thisRoots.item1 == objRoots.item1 && thisRoots.item2 == objRoots.item2;
                            }
                        default:
                            return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Typed equality delegates to RootsInRangeEqual, which checks the tags itself and
            /// treats NaN roots as equal.
            /// </summary>
            public bool Equals(PossibleRootsInRange obj)
            {
                if (obj != null)
                {
                    return RootsInRangeEqual(this, obj, null);
                }
                return false;
            }

            public sealed override bool Equals(object obj)
            {
                PossibleRootsInRange roots = obj as PossibleRootsInRange;
                if (roots != null)
                {
                    return Equals(roots);
                }
                return false;
            }

            /// <summary>
            /// Debugger view for a OneRoot, attached by its DebuggerTypeProxy attribute and showing
            /// only Item.
            /// </summary>
            [SpecialName]
            internal class OneRootDebugProxy
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal OneRoot _obj;

                [DebuggerNonUserCode]
                public OneRootDebugProxy(OneRoot obj)
                {
                    _obj = obj;
                }

                [DebuggerNonUserCode]
                public double Item { get { return _obj.item; } }
            }

            /// <summary>
            /// Debugger view for a BothRoots, showing Item1 and Item2.
            /// </summary>
            [SpecialName]
            internal class BothRootsDebugProxy
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal BothRoots _obj;

                [DebuggerNonUserCode]
                public BothRootsDebugProxy(BothRoots obj)
                {
                    _obj = obj;
                }

                [DebuggerNonUserCode]
                public double Item1 { get { return _obj.item1; } }

                [DebuggerNonUserCode]
                public double Item2 { get { return _obj.item2; } }
            }
        }

        /// <summary>
        /// Solutions to a quadratic equation
        /// </summary>
        [Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract class RealQuadraticSolution :
            IEquatable<RealQuadraticSolution>, IComparable, IComparable<RealQuadraticSolution>,
            IStructuralEquatable, IStructuralComparable
        {
            /// <summary>
            /// The constructor is internal, so the cases are the nested Real and Conjugate classes,
            /// built through NewReal and NewConjugate.
            /// </summary>
            [DebuggerNonUserCode]
            internal RealQuadraticSolution() { }

            /// <summary>
            /// Two real solutions
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            public static RealQuadraticSolution NewReal(double item1, double item2) { return new Quadratics.RealQuadraticSolution.Real(item1, item2); }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Boolean IsReal { get { return this is RealQuadraticSolution.Real; } }

            /// <summary>
            /// Solution is a pair of conjugates
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static RealQuadraticSolution NewConjugate(double item1, double item2) { return new Quadratics.RealQuadraticSolution.Conjugate(item1, item2); }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Boolean IsConjugate { get { return this is RealQuadraticSolution.Conjugate; } }

            /// <summary>
            /// The tag is worked out by a type test rather than stored: Conjugate is 1 and anything
            /// else, which is Real, is 0.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int Tag { get { if (this is RealQuadraticSolution.Conjugate) { return 1; } else { return 0; } } }

            [SpecialName]
            internal Object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RealQuadraticSolution, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Format a RealQuadraticSolution
            /// </summary>
            public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RealQuadraticSolution, string>, Unit, string, string, RealQuadraticSolution>("%+A")).Invoke(this); }

            /// <summary>
            /// Orders Real before Conjugate, since 0 - 1 = -1. Within one case it orders by item1,
            /// then item2, through CompareRealSolutions. Null gives 1.
            /// </summary>
            public int CompareTo(RealQuadraticSolution obj)
            {
                if (obj != null)
                {
                    int thisTag = Tag;
                    int objTag = obj.Tag;
                    if (thisTag == objTag)
                    {
                        return CompareRealSolutions(this, obj, null);
                    }
                    return thisTag - objTag;
                }
                return 1;
            }

            public int CompareTo(object obj)
            {
                return CompareTo((RealQuadraticSolution)obj);
            }

            /// <summary>
            /// Comparer-aware variant; comp reaches CompareFloats for NaN items.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                RealQuadraticSolution solution = (RealQuadraticSolution)obj;
                if (solution != null)
                {
                    int thisTag = Tag;
                    int objTag = solution.Tag;
                    if (thisTag == objTag)
                    {
                        return CompareRealSolutionsWith(comp, this, solution, null);
                    }
                    return thisTag - objTag;
                }
                return 1;
            }

            /// <summary>
            /// Real seeds the hash with 0 and Conjugate with 1, so the case enters the hash. After
            /// the seed, item2 and then item1 are folded in with the shared shift-and-add step.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash;
                if (this is RealQuadraticSolution.Real)
                {
                    var real = (RealQuadraticSolution.Real)this;
                    hash = 0;
                    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, real.item2) + ((hash << 6) + (hash >> 2)));
                    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, real.item1) + ((hash << 6) + (hash >> 2)));
                    return hash;
                }
                var conjugate = (RealQuadraticSolution.Conjugate)this;
                hash = 1;
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, conjugate.item2) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, conjugate.item1) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality requires the same Tag, then compares both items with ==. NaN
            /// items make the result false, and comp is unused.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                RealQuadraticSolution solution = obj as RealQuadraticSolution;
                if (solution != null && Tag == solution.Tag)
                {
                    if (this is RealQuadraticSolution.Real)
                    {
                        var thisReal = (RealQuadraticSolution.Real)this;
                        var objReal = (RealQuadraticSolution.Real)solution;
                        return thisReal.item1 == objReal.item1 && thisReal.item2 == objReal.item2;
                    }
                    var thisConjugate = (RealQuadraticSolution.Conjugate)this;
                    var objConjugate = (RealQuadraticSolution.Conjugate)solution;
                    return thisConjugate.item1 == objConjugate.item1 && thisConjugate.item2 == objConjugate.item2;
                }
                return false;
            }

            public bool Equals(RealQuadraticSolution obj)
            {
                if (obj != null && Tag == obj.Tag)
                {
                    return RealSolutionsEqual(this, obj, null);
                }
                return false;
            }

            public sealed override bool Equals(object obj)
            {
                RealQuadraticSolution solution = obj as RealQuadraticSolution;
                if (solution != null)
                {
                    return Equals(solution);
                }
                return false;
            }

            [Serializable]
            [DebuggerTypeProxy(typeof(RealDebugProxy))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [SpecialName]
            public class Real : RealQuadraticSolution
            {
                /// <summary>
                /// The two real values, kept in the order passed to NewReal; nothing sorts them.
                /// </summary>
                internal readonly double item1;
                internal readonly double item2;

                [DebuggerNonUserCode]
                internal Real(double item1, double item2)
                {
                    this.item1 = item1; this.item2 = item2;
                }

                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [DebuggerNonUserCode]
                public double Item1 { get { return item1; } }

                [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
                [DebuggerNonUserCode]
                public double Item2 { get { return item2; } }
            }

            /// <summary>
            /// Debugger view for Real, listing Item1 and Item2.
            /// </summary>
            [SpecialName]
            internal class RealDebugProxy
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal Real _obj;

                [DebuggerNonUserCode]
                public RealDebugProxy(Real obj)
                {
                    _obj = obj;
                }

                [DebuggerNonUserCode]
                public double Item1 { get { return _obj.item1; } }

                [DebuggerNonUserCode]
                public double Item2 { get { return _obj.item2; } }
            }

            [Serializable]
            [DebuggerTypeProxy(typeof(ConjugateDebugProxy))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [SpecialName]
            public class Conjugate : RealQuadraticSolution
            {
                /// <summary>
                /// The pair passed to NewConjugate, stored in that order.
                /// </summary>
                internal readonly double item1;
                internal readonly double item2;

                [DebuggerNonUserCode]
                internal Conjugate(double item1, double item2)
                {
                    this.item1 = item1; this.item2 = item2;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                public double Item1 { get { return item1; } }

                [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
                [DebuggerNonUserCode]
                public double Item2 { get { return item2; } }
            }

            /// <summary>
            /// Debugger view for Conjugate, listing Item1 and Item2.
            /// </summary>
            [SpecialName]
            internal class ConjugateDebugProxy
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal Conjugate _obj;

                [DebuggerNonUserCode]
                public ConjugateDebugProxy(Conjugate obj)
                {
                    _obj = obj;
                }

                [DebuggerNonUserCode]
                public double Item1 { get { return _obj.item1; } }

                [DebuggerNonUserCode]
                public double Item2 { get { return _obj.item2; } }
            }
        }

        internal static int CompareRealSolutions(RealQuadraticSolution @this, RealQuadraticSolution obj, Unit unitVar) {
            if (@this.IsReal)
            {
                var thisReal = (RealQuadraticSolution.Real)@this;
                var objReal = (RealQuadraticSolution.Real)obj;
                int realResult = CompareFloats(LanguagePrimitives.GenericComparer, thisReal.item1, objReal.item1);
                if (realResult != 0)
                {
                    return realResult;
                }
                return CompareFloats(LanguagePrimitives.GenericComparer, thisReal.item2, objReal.item2);
            }
            var thisConjugate = (RealQuadraticSolution.Conjugate)@this;
            var objConjugate = (RealQuadraticSolution.Conjugate)obj;
            int conjugateResult = CompareFloats(LanguagePrimitives.GenericComparer, thisConjugate.item1, objConjugate.item1);
            if (conjugateResult != 0)
            {
                return conjugateResult;
            }
            return CompareFloats(LanguagePrimitives.GenericComparer, thisConjugate.item2, objConjugate.item2);
        }

        /// <summary>
        /// Same as CompareRealSolutions, except that the caller's comparer goes to CompareFloats
        /// instead of the generic comparer.
        /// </summary>
        internal static int CompareRealSolutionsWith(IComparer comp, RealQuadraticSolution @this, RealQuadraticSolution obj, Unit unitVar) {
            if (@this.IsReal)
            {
                var thisReal = (RealQuadraticSolution.Real)@this;
                var objReal = (RealQuadraticSolution.Real)obj;
                int realResult = CompareFloats(comp, thisReal.item1, objReal.item1);
                if (realResult != 0)
                {
                    return realResult;
                }
                return CompareFloats(comp, thisReal.item2, objReal.item2);
            }
            var thisConjugate = (RealQuadraticSolution.Conjugate)@this;
            var objConjugate = (RealQuadraticSolution.Conjugate)obj;
            int conjugateResult = CompareFloats(comp, thisConjugate.item1, objConjugate.item1);
            if (conjugateResult != 0)
            {
                return conjugateResult;
            }
            return CompareFloats(comp, thisConjugate.item2, objConjugate.item2);
        }


        internal static int CompareRootsInRange(PossibleRootsInRange @this, PossibleRootsInRange obj, Unit unitVar) {
            switch (@this.Tag)
            {
                case 1:
                    {
                        var thisRoot = (PossibleRootsInRange.OneRoot)@this;
                        var objRoot = (PossibleRootsInRange.OneRoot)obj;
                        return CompareFloats(LanguagePrimitives.GenericComparer, thisRoot.item, objRoot.item);
                    }
                case 2:
                    {
                        var thisRoots = (PossibleRootsInRange.BothRoots)@this;
                        var objRoots = (PossibleRootsInRange.BothRoots)obj;
                        int lowerResult = CompareFloats(LanguagePrimitives.GenericComparer, thisRoots.item1, objRoots.item1);
                        if (lowerResult != 0)
                        {
                            return lowerResult;
                        }
                        return CompareFloats(LanguagePrimitives.GenericComparer, thisRoots.item2, objRoots.item2);
                    }
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Same as CompareRootsInRange, with comp passed through to CompareFloats.
        /// </summary>
        internal static int CompareRootsInRangeWith(IComparer comp, PossibleRootsInRange @this, PossibleRootsInRange obj, Unit unitVar) {
            switch (@this.Tag)
            {
                case 1:
                    {
                        var thisRoot = (PossibleRootsInRange.OneRoot)@this;
                        var objRoot = (PossibleRootsInRange.OneRoot)obj;
                        return CompareFloats(comp, thisRoot.item, objRoot.item);
                    }
                case 2:
                    {
                        var thisRoots = (PossibleRootsInRange.BothRoots)@this;
                        var objRoots = (PossibleRootsInRange.BothRoots)obj;
                        int lowerResult = CompareFloats(comp, thisRoots.item1, objRoots.item1);
                        if (lowerResult != 0)
                        {
                            return lowerResult;
                        }
                        return CompareFloats(comp, thisRoots.item2, objRoots.item2);
                    }
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Three-way comparison of doubles. Ordered pairs give -1, 1 or 0 directly: for example,
        /// (1.0, 2.0) gives -1, and (0.0, -0.0) gives 0 because the two are ==. Only when a NaN
        /// makes all three tests false is the result left to GenericComparisonWithComparerIntrinsic
        /// with comp.
        /// </summary>
        private static int CompareFloats(IComparer comp, double x, double y)
        {
            if (x < y)
            {
                return -1;
            }
            if (x > y)
            {
                return 1;
            }
            if (x == y)
            {
                return 0;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
        }

        /// <summary>
        /// Equality that also treats two NaNs as equal, which == alone never does. 0.0 and -0.0 are
        /// equal through ==.
        /// </summary>
        private static bool FloatsEqual(double x, double y)
        {
            return x == y || (double.IsNaN(x) && double.IsNaN(y));
        }


    }
}
