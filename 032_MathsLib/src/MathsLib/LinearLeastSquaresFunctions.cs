/*
 * Builds the basis functions for linear least-squares fitting and the helpers a fit needs around
 * them. fitPolynomial and fitFourier produce fixed-length lists of one-argument functions (powers
 * of x, or sine/cosine pairs) that are nonzero only up to a chosen index. polynomial and fourier
 * turn a coefficient array into one function per term. FitType is a three-case union (Simple,
 * Polynomial, Fourier) whose ordering, equality and hashing all check Tag first. The remaining
 * closures shift points onto their means, evaluate one basis row per point, invert singular values
 * into a pseudo-inverse, and evaluate a fitted sum back at uncentered x.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace MathsLib
{
    /// <summary>
    /// Static holder for the fit-type union, the basis-function closures and their helpers. Its
    /// only shared state is the singleton closure instances, which none of the closures mutate.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    internal static class LinearLeastSquaresFunctions
    {
        /// <summary>
        /// Orders two non-null fit types, first by case tag so that Simple &lt; Polynomial &lt;
        /// Fourier, and then by the fields of the case. For example, Polynomial 2 against
        /// Fourier(1.0, 3) returns 1 - 2 = -1 without reading any fields. CompareTo handles null
        /// before it calls this method.
        /// </summary>
        internal static int CompareFitTypes(FitType @this, FitType obj, Unit unitVar)
        {
            int thisTag = @this.Tag;
            int objTag = obj.Tag;
            if (thisTag != objTag)
            {
                // Tags are only 0, 1 or 2, so this difference stays within -2..2 and cannot
                // overflow.
                return thisTag - objTag;
            }

            // Equal tags mean obj is the same case as this, so the cast below cannot fail.
            if (@this is FitType.Polynomial thisPolynomial)
            {
                FitType.Polynomial objPolynomial = (FitType.Polynomial)obj;
                int thisDegree = thisPolynomial.item;
                int objDegree = objPolynomial.item;
                // Yields -1, 0 or 1 without subtracting, so extreme degrees cannot overflow the
                // way thisDegree - objDegree could.
                return (thisDegree > objDegree ? 1 : 0) - (thisDegree < objDegree ? 1 : 0);
            }

            // Fourier values compare their double field first and fall back to the int field only
            // on a tie. So Fourier(1.0, 5) sorts before Fourier(2.0, 0).
            if (@this is FitType.Fourier thisFourier)
            {
                FitType.Fourier objFourier = (FitType.Fourier)obj;
                IComparer comparer = LanguagePrimitives.GenericComparer;
                double thisFrequency = thisFourier.item1;
                double objFrequency = objFourier.item1;
                int frequencyResult;
                // The three direct tests cover every pair of ordinary doubles. All three fail only
                // when at least one side is NaN, and then the generic comparer decides.
                if (thisFrequency < objFrequency)
                {
                    frequencyResult = -1;
                }
                else if (thisFrequency > objFrequency)
                {
                    frequencyResult = 1;
                }
                else if (thisFrequency == objFrequency)
                {
                    frequencyResult = 0;
                }
                else
                {
                    frequencyResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, thisFrequency, objFrequency);
                }

                if (frequencyResult != 0)
                {
                    return frequencyResult;
                }

                int thisOrder = thisFourier.item2;
                int objOrder = objFourier.item2;
                return (thisOrder > objOrder ? 1 : 0) - (thisOrder < objOrder ? 1 : 0);
            }

            return 0;
        }

        /// <summary>
        /// Uses the same ordering as CompareFitTypes, but the NaN fallback uses the caller's
        /// comparer instead of the F# generic one. This is the path structural comparison takes
        /// through the CompareTo overload that takes an IComparer.
        /// </summary>
        internal static int CompareFitTypesWithComparer(IComparer comp, FitType @this, FitType obj, Unit unitVar)
        {
            int thisTag = @this.Tag;
            int objTag = obj.Tag;
            if (thisTag != objTag)
            {
                return thisTag - objTag;
            }

            if (@this is FitType.Polynomial thisPolynomial)
            {
                FitType.Polynomial objPolynomial = (FitType.Polynomial)obj;
                int thisDegree = thisPolynomial.item;
                int objDegree = objPolynomial.item;
                return (thisDegree > objDegree ? 1 : 0) - (thisDegree < objDegree ? 1 : 0);
            }

            if (@this is FitType.Fourier thisFourier)
            {
                FitType.Fourier objFourier = (FitType.Fourier)obj;
                double thisFrequency = thisFourier.item1;
                double objFrequency = objFourier.item1;
                int frequencyResult;
                if (thisFrequency < objFrequency)
                {
                    frequencyResult = -1;
                }
                else if (thisFrequency > objFrequency)
                {
                    frequencyResult = 1;
                }
                else if (thisFrequency == objFrequency)
                {
                    frequencyResult = 0;
                }
                else
                {
                    frequencyResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisFrequency, objFrequency);
                }

                if (frequencyResult != 0)
                {
                    return frequencyResult;
                }

                int thisOrder = thisFourier.item2;
                int objOrder = objFourier.item2;
                return (thisOrder > objOrder ? 1 : 0) - (thisOrder < objOrder ? 1 : 0);
            }

            return 0;
        }

        /// <summary>
        /// Three-case union. Simple carries nothing and is shared as one instance, Polynomial
        /// carries an int, and Fourier carries a double and an int. Tag numbers the cases 0, 1 and
        /// 2, and every comparison, equality and hash method below dispatches on it before reading
        /// fields.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
        internal abstract class FitType : IEquatable<FitType>, IStructuralEquatable, IComparable<FitType>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Every read of the Simple property returns this single instance instead of allocating
            /// a new one.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly FitType _unique_Simple = new _Simple();

            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(SimpleFitTypeView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class _Simple : FitType
            {
                [DebuggerNonUserCode]
                internal _Simple()
                {
                }
            }

            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(PolynomialFitTypeView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class Polynomial : FitType
            {
                /// <summary>
                /// Integer payload of the Polynomial case. It is compared numerically, folded into
                /// the hash and tested with == in both Equals overloads.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item;

                [DebuggerNonUserCode]
                internal Polynomial(int item)
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                internal int Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return item;
                    }
                }
            }

            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(FourierFitTypeView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class Fourier : FitType
            {
                /// <summary>
                /// Double payload of the Fourier case. It is compared before item2, and because it
                /// can be NaN the comparison and equality methods handle that value separately.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly double item1;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item2;

                [DebuggerNonUserCode]
                internal Fourier(double item1, int item2)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                internal double Item1
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return item1;
                    }
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
                [DebuggerNonUserCode]
                internal int Item2
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return item2;
                    }
                }
            }

            /// <summary>
            /// Debugger proxy views wrap one case instance each and expose its fields as
            /// properties, so the debugger shows named payloads in place of the hidden raw fields.
            /// </summary>
            [SpecialName]
            internal class SimpleFitTypeView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal _Simple _obj;

                [DebuggerNonUserCode]
                public SimpleFitTypeView(_Simple obj)
                {
                    _obj = obj;
                }
            }

            [SpecialName]
            internal class PolynomialFitTypeView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal Polynomial _obj;

                [DebuggerNonUserCode]
                public PolynomialFitTypeView(Polynomial obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                public int Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj.item;
                    }
                }
            }

            [SpecialName]
            internal class FourierFitTypeView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal Fourier _obj;

                [DebuggerNonUserCode]
                public FourierFitTypeView(Fourier obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                public double Item1
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj.item1;
                    }
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
                [DebuggerNonUserCode]
                public int Item2
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj.item2;
                    }
                }
            }

            [DebuggerNonUserCode]
            internal FitType()
            {
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static FitType Simple
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
                get
                {
                    return _unique_Simple;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsSimple
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is _Simple;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            internal static FitType NewPolynomial(int item)
            {
                return new Polynomial(item);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsPolynomial
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is Polynomial;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            internal static FitType NewFourier(double item1, int item2)
            {
                return new Fourier(item1, item2);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsFourier
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is Fourier;
                }
            }

            /// <summary>
            /// The patterns don't overlap, so their order doesn't matter. Any instance that is
            /// neither Fourier nor Polynomial, including _Simple, reads as 0.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return this switch
                    {
                        Fourier => 2,
                        Polynomial => 1,
                        _ => 0,
                    };
                }
            }

            /// <summary>
            /// Formats through F# structured printing with the "%+0.8A" format for the debugger
            /// display string. ToString below uses "%+A".
            /// </summary>
            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return PrintFormatToString<FSharpFunc<FitType, string>>(new PrintfFormat<FSharpFunc<FitType, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                return PrintFormatToString<FSharpFunc<FitType, string>>(new PrintfFormat<FSharpFunc<FitType, string>, Unit, string, string, FitType>("%+A")).Invoke(this);
            }

            /// <summary>
            /// A null argument sorts before any value, so x.CompareTo(null) returns 1.
            /// </summary>
            public int CompareTo(FitType obj)
            {
                return this switch
                {
                    null => (obj != null) ? (-1) : 0,
                    _ => (obj == null) ? 1 : CompareFitTypes(this, obj, null),
                };
            }

            /// <summary>
            /// The cast comes first, so a non-FitType argument throws InvalidCastException. A null
            /// argument passes the cast and compares as 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((FitType)obj);
            }

            /// <summary>
            /// Same null handling as CompareTo(FitType), but the comparer is passed on for the NaN
            /// fallback on the Fourier frequency.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                FitType fitType = (FitType)obj;
                return this switch
                {
                    null => (fitType != null) ? (-1) : 0,
                    _ => (fitType == null) ? 1 : CompareFitTypesWithComparer(comp, this, fitType, null),
                };
            }

            /// <summary>
            /// Seeds the hash with the tag and folds in each field by adding it to shifted copies
            /// of the running hash plus a fixed constant. Simple hashes to its tag, 0. For
            /// Polynomial 3 the seed is 1, (1&lt;&lt;6)+(1&gt;&gt;2) = 64, 3 + 64 = 67, and adding
            /// the constant gives -1640531460.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int hash = 0;
                    if (this is Polynomial thisPolynomial)
                    {
                        hash = 1;
                        hash = -1640531527 + (thisPolynomial.item + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }

                    if (this is Fourier thisFourier)
                    {
                        hash = 2;
                        // The int field is folded in before the double, so swapping these two
                        // steps would change every Fourier hash. comp is applied only to the
                        // double.
                        hash = -1640531527 + (thisFourier.item2 + ((hash << 6) + (hash >> 2)));
                        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, thisFourier.item1) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }

                    return Tag;
                }

                return 0;
            }

            /// <summary>
            /// Routes through the comparer-taking overload with the F# generic equality comparer.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false for a non-FitType or a different tag. Fourier fields are compared with
            /// == on both parts, so through this overload a NaN frequency never equals another.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (!(obj is FitType objFitType))
                    {
                        return false;
                    }

                    if (Tag != objFitType.Tag)
                    {
                        return false;
                    }

                    if (this is Polynomial thisPolynomial)
                    {
                        return thisPolynomial.item == ((Polynomial)objFitType).item;
                    }

                    if (this is Fourier thisFourier)
                    {
                        Fourier objFourier = (Fourier)objFitType;
                        return thisFourier.item1 == objFourier.item1 && thisFourier.item2 == objFourier.item2;
                    }

                    return true;
                }

                return obj == null;
            }

            /// <summary>
            /// Cases must match by Tag before the cast. The Fourier branch counts two NaN
            /// frequencies as equal, so Fourier(NaN, 1) equals Fourier(NaN, 1) here and through
            /// Equals(object).
            /// </summary>
            public bool Equals(FitType obj)
            {
                if (this != null)
                {
                    if (obj == null)
                    {
                        return false;
                    }

                    if (Tag != obj.Tag)
                    {
                        return false;
                    }

                    if (this is Polynomial thisPolynomial)
                    {
                        return thisPolynomial.item == ((Polynomial)obj).item;
                    }

                    if (this is Fourier thisFourier)
                    {
                        Fourier objFourier = (Fourier)obj;
                        double thisFrequency = thisFourier.item1;
                        double objFrequency = objFourier.item1;
                        bool sameFrequency = thisFrequency == objFrequency || (double.IsNaN(thisFrequency) && double.IsNaN(objFrequency));
                        return sameFrequency && thisFourier.item2 == objFourier.item2;
                    }

                    return true;
                }

                return obj == null;
            }

            /// <summary>
            /// Returns false for anything that isn't a FitType, including null.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                if (obj is FitType fitType)
                {
                    return Equals(fitType);
                }

                return false;
            }
        }

        /// <summary>
        /// Curried three-argument closure used with MapIndexed. The index fills i and the list
        /// element fills pwr, leaving a function of x. Terms whose index exceeds MaxDegree become
        /// the constant 0, so the list keeps its length while the degree varies.
        /// </summary>
        [Serializable]
        internal sealed class PowerBasisFunction : OptimizedClosures.FSharpFunc<int, double, double, double>
        {
            public int MaxDegree;

            [DebuggerNonUserCode]
            internal PowerBasisFunction(int maxDegree)
            {
                this.MaxDegree = maxDegree;
            }

            public override double Invoke(int i, double pwr, double x)
            {
                if (i <= MaxDegree)
                {
                    // Math.Pow(0, 0) is 1, so the term at index 0 is the constant 1 even at x = 0.
                    return Math.Pow(x, pwr);
                }

                return 0.0;
            }
        }

        /// <summary>
        /// Turns list positions 0..dataN-1 into the exponents that PowerBasisFunction receives as
        /// pwr.
        /// </summary>
        [Serializable]
        internal sealed class IndexCaster : FSharpFunc<int, double>
        {
            [DebuggerNonUserCode]
            internal IndexCaster()
            {
            }

            public override double Invoke(int value)
            {
                return value;
            }

            internal static readonly IndexCaster Instance = new IndexCaster();
        }

        /// <summary>
        /// Passed to Collect so the list of two-element lists is flattened in order without
        /// changing any element.
        /// </summary>
        [Serializable]
        internal sealed class ListIdentityFunction : FSharpFunc<FSharpList<FSharpFunc<double, double>>, FSharpList<FSharpFunc<double, double>>>
        {
            [DebuggerNonUserCode]
            internal ListIdentityFunction()
            {
            }

            public override FSharpList<FSharpFunc<double, double>> Invoke(FSharpList<FSharpFunc<double, double>> x)
            {
                return x;
            }

            internal static readonly ListIdentityFunction Instance = new ListIdentityFunction();
        }

        /// <summary>
        /// Evaluates sin(2π·Harmonic·Frequency·x). With Harmonic 0 this is 0 for every x.
        /// </summary>
        [Serializable]
        internal sealed class SineHarmonic : FSharpFunc<double, double>
        {
            public double Frequency;

            public double Harmonic;

            [DebuggerNonUserCode]
            internal SineHarmonic(double frequency, double harmonic)
            {
                this.Frequency = frequency;
                this.Harmonic = harmonic;
            }

            public override double Invoke(double x)
            {
                return Math.Sin(2.0 * Math.PI * Harmonic * Frequency * x);
            }
        }

        /// <summary>
        /// Evaluates cos(2π·Harmonic·Frequency·x). With Harmonic 0 this is the constant 1, the same
        /// value as the x^0 power term.
        /// </summary>
        [Serializable]
        internal sealed class CosineHarmonic : FSharpFunc<double, double>
        {
            public double Frequency;

            public double Harmonic;

            [DebuggerNonUserCode]
            internal CosineHarmonic(double frequency, double harmonic)
            {
                this.Frequency = frequency;
                this.Harmonic = harmonic;
            }

            public override double Invoke(double x)
            {
                return Math.Cos(2.0 * Math.PI * Harmonic * Frequency * x);
            }
        }

        /// <summary>
        /// Fills the sine slot of a padding pair past the chosen index and returns 0 for every x.
        /// </summary>
        [Serializable]
        internal sealed class ZeroFunction : FSharpFunc<double, double>
        {
            [DebuggerNonUserCode]
            internal ZeroFunction()
            {
            }

            public override double Invoke(double x)
            {
                return 0.0;
            }

            internal static readonly ZeroFunction Instance = new ZeroFunction();
        }

        /// <summary>
        /// Fills the cosine slot of a padding pair and, like ZeroFunction, returns 0 for every x.
        /// </summary>
        [Serializable]
        internal sealed class NullFunction : FSharpFunc<double, double>
        {
            [DebuggerNonUserCode]
            internal NullFunction()
            {
            }

            public override double Invoke(double x)
            {
                return 0.0;
            }

            internal static readonly NullFunction Instance = new NullFunction();
        }

        /// <summary>
        /// For an index up to MaxIndex, emits [sine; cosine] at harmonic nf, which fitFourier sets
        /// equal to the index. Otherwise it emits [zero; zero]. Every index yields exactly two
        /// functions, so fitFourier returns 2·dataN of them.
        /// </summary>
        [Serializable]
        internal sealed class FourierTermBuilder : OptimizedClosures.FSharpFunc<int, double, FSharpList<FSharpFunc<double, double>>>
        {
            public double Frequency;

            public int MaxIndex;

            [DebuggerNonUserCode]
            internal FourierTermBuilder(double frequency, int maxIndex)
            {
                this.Frequency = frequency;
                this.MaxIndex = maxIndex;
            }

            public override FSharpList<FSharpFunc<double, double>> Invoke(int i, double nf)
            {
                if (i <= MaxIndex)
                {
                    return FSharpList<FSharpFunc<double, double>>.Cons(new SineHarmonic(Frequency, nf), FSharpList<FSharpFunc<double, double>>.Cons(new CosineHarmonic(Frequency, nf), FSharpList<FSharpFunc<double, double>>.Empty));
                }

                return FSharpList<FSharpFunc<double, double>>.Cons(ZeroFunction.Instance, FSharpList<FSharpFunc<double, double>>.Cons(NullFunction.Instance, FSharpList<FSharpFunc<double, double>>.Empty));
            }
        }

        /// <summary>
        /// Same int-to-double conversion as IndexCaster. Here it supplies the harmonic numbers that
        /// FourierTermBuilder receives as nf.
        /// </summary>
        [Serializable]
        internal sealed class IndexToDouble : FSharpFunc<int, double>
        {
            [DebuggerNonUserCode]
            internal IndexToDouble()
            {
            }

            public override double Invoke(int value)
            {
                return value;
            }

            internal static readonly IndexToDouble Instance = new IndexToDouble();
        }

        /// <summary>
        /// generate polynomial functions: x^i for each index i up to n, zero beyond it</summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static FSharpList<FSharpFunc<double, double>> fitPolynomial(int n, int dataN)
        {
            // With n = 2 and dataN = 4 the list is [1; x; x^2; 0]: exponents come from the
            // positions, and position 3 exceeds n. A negative n makes every entry 0, and a
            // negative dataN makes List.init throw.
            return ListModule.MapIndexed(new PowerBasisFunction(n), ListModule.Initialize(dataN, IndexCaster.Instance));
        }

        /// <summary>
        /// generate simple fourier functions as sine/cosine pairs: f(x)=sin(2 pi k nf x), cos(2 pi k nf x)
        /// for each index up to n, zero pairs beyond it
        /// <c> x </c> domain variable in float input</summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static FSharpList<FSharpFunc<double, double>> fitFourier(double k, int n, int dataN)
        {
            // With k = 0.5, n = 1 and dataN = 3 the flattened list is [sin 0; cos 0; sin(πx);
            // cos(πx); 0; 0]. That is six functions, and the first pair evaluates to 0 and 1.
            return ListModule.Collect(ListIdentityFunction.Instance, ListModule.MapIndexed(new FourierTermBuilder(k, n), ListModule.Initialize(dataN, IndexToDouble.Instance)));
        }

        /// <summary>
        /// generate polynomial functions (functions accepting type of float and float etc.) terms is equal to length of array
        /// from [|0.;1.;0.;0.|]-> c1*x^0+c2*x^1+c3*x^2+..etc</summary>
        internal static FSharpFunc<double, double>[] polynomial(double[] coefs)
        {
            // Builds only the per-term functions, one per coefficient, without summing them. For
            // example, [|2.;3.|] gives the functions 2·x^0 and 3·x^1.
            return ArrayModule.MapIndexed<double, FSharpFunc<double, double>>(PolynomialTerm.Instance, coefs);
        }

        [Serializable]
        internal sealed class PolynomialTerm : OptimizedClosures.FSharpFunc<int, double, double, double>
        {
            [DebuggerNonUserCode]
            internal PolynomialTerm()
            {
            }

            /// <summary>
            /// i is the array position and c the coefficient. MapIndexed applies both, leaving
            /// c·x^i as a function of x.
            /// </summary>
            public override double Invoke(int i, double c, double x)
            {
                return c * Math.Pow(x, i);
            }

            internal static readonly PolynomialTerm Instance = new PolynomialTerm();
        }

        /// <summary>
        ///  generate simple fourier functions: sine at even index <c>i</c>, cosine at odd index,
        /// each with frequency (i/2)*<c>k</c>
        /// x domain variable in float input</summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static FSharpFunc<double, double>[] fourier<a>(double k, a[] coefs)
        {
            // Only the number of coefficients matters, because FourierTermFactory ignores their
            // values. For k = 2 and three coefficients the result is sin(0·x), cos(2πx) and
            // sin(4πx).
            return ArrayModule.MapIndexed(new FourierTermFactory<a>(k), coefs);
        }

        [Serializable]
        internal sealed class SineHalfHarmonic : FSharpFunc<double, double>
        {
            public double Frequency;

            public int Index;

            [DebuggerNonUserCode]
            internal SineHalfHarmonic(double frequency, int index)
            {
                this.Frequency = frequency;
                this.Index = index;
            }

            public override double Invoke(double x)
            {
                // The factory builds this only for even indices, so Index / 2.0 is a whole number.
                // Index 0 makes this 0 for every x.
                return Math.Sin(2.0 * Math.PI * (Index / 2.0) * Frequency * x);
            }
        }

        [Serializable]
        internal sealed class CosineHalfHarmonic : FSharpFunc<double, double>
        {
            public double Frequency;

            public int Index;

            [DebuggerNonUserCode]
            internal CosineHalfHarmonic(double frequency, int index)
            {
                this.Frequency = frequency;
                this.Index = index;
            }

            public override double Invoke(double x)
            {
                // Index / 2.0 is real division, so odd indices give half-integer multiples. Index
                // 3 with frequency 1 gives cos(2π·1.5·x) = cos(3πx).
                return Math.Cos(2.0 * Math.PI * (Index / 2.0) * Frequency * x);
            }
        }

        [Serializable]
        internal sealed class FourierTermFactory<a> : OptimizedClosures.FSharpFunc<int, a, FSharpFunc<double, double>>
        {
            public double Frequency;

            [DebuggerNonUserCode]
            internal FourierTermFactory(double frequency)
            {
                this.Frequency = frequency;
            }

            public override FSharpFunc<double, double> Invoke(int i, a c)
            {
                // Parity is wrapped in a two-case choice and then matched. Choice1Of2 marks an
                // even index, including 0, and leads to the sine branch.
                FSharpChoice<Unit, Unit> parity = ((i % 2 != 0) ? FSharpChoice<Unit, Unit>.NewChoice2Of2(null) : FSharpChoice<Unit, Unit>.NewChoice1Of2(null));
                if (!(parity is FSharpChoice<Unit, Unit>.Choice2Of2))
                {
                    return new SineHalfHarmonic(Frequency, i);
                }

                return new CosineHalfHarmonic(Frequency, i);
            }
        }

        /// <summary>
        /// Evaluates to 1 for every x, the same value as x^0 from PowerBasisFunction.
        /// </summary>
        [Serializable]
        internal sealed class ConstantOneFunction : FSharpFunc<double, double>
        {
            [DebuggerNonUserCode]
            internal ConstantOneFunction()
            {
            }

            public override double Invoke(double x)
            {
                return 1.0;
            }

            internal static readonly ConstantOneFunction Instance = new ConstantOneFunction();
        }

        /// <summary>
        /// Evaluates to x itself, the same value as the x^1 power term.
        /// </summary>
        [Serializable]
        internal sealed class IdentityFunction : FSharpFunc<double, double>
        {
            [DebuggerNonUserCode]
            internal IdentityFunction()
            {
            }

            public override double Invoke(double x)
            {
                return x;
            }

            internal static readonly IdentityFunction Instance = new IdentityFunction();
        }

        /// <summary>
        /// Each read returns the registry's list directly. Nothing is cached in this class.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static FSharpList<FSharpFunc<double, double>> simple
        {
            get
            {
                return Adapters.FitFunctionRegistry.FitFunctions;
            }
        }

        /// <summary>
        /// Shifts a point by the stored means, so a point at (xMean, yMean) maps to (0, 0). For
        /// example, means (2, 5) turn (3, 9) into (1, 4).
        /// </summary>
        [Serializable]
        internal sealed class CenterPoint : FSharpFunc<KeyValuePair<double, double>, Tuple<double, double>>
        {
            public double xMean;

            public double yMean;

            [DebuggerNonUserCode]
            internal CenterPoint(double xMean, double yMean)
            {
                this.xMean = xMean;
                this.yMean = yMean;
            }

            public override Tuple<double, double> Invoke(KeyValuePair<double, double> xy)
            {
                return new Tuple<double, double>(xy.Key - xMean, xy.Value - yMean);
            }
        }

        /// <summary>
        /// Takes Value as the y of a point, consistent with CenterPoint using Key as x and Value as
        /// y.
        /// </summary>
        [Serializable]
        internal sealed class YValueSelector : FSharpFunc<KeyValuePair<double, double>, double>
        {
            [DebuggerNonUserCode]
            internal YValueSelector()
            {
            }

            public override double Invoke(KeyValuePair<double, double> xy)
            {
                return xy.Value;
            }

            internal static readonly YValueSelector Instance = new YValueSelector();
        }

        /// <summary>
        /// Builds one row of the design matrix by evaluating each basis function at the point's
        /// Key; the point's Value is not read. With basis [1; x; x^2] and x = 3 the row is [1; 3;
        /// 9].
        /// </summary>
        [Serializable]
        internal sealed class PolynomialBasisEvaluator : FSharpFunc<KeyValuePair<double, double>, double[]>
        {
            public FSharpFunc<double, double>[] polyFunArray;

            [DebuggerNonUserCode]
            internal PolynomialBasisEvaluator(FSharpFunc<double, double>[] polyFunArray)
            {
                this.polyFunArray = polyFunArray;
            }

            public override double[] Invoke(KeyValuePair<double, double> xy)
            {
                if (polyFunArray == null)
                {
                    throw new ArgumentNullException("array");
                }

                // The row length equals the number of basis functions, so every point yields a row
                // of the same width.
                double[] row = new double[polyFunArray.Length];
                int index = 0;
                while (true)
                {
                    if (index < row.Length)
                    {
                        row[index] = polyFunArray[index].Invoke(xy.Key);
                        index++;
                        continue;
                    }

                    break;
                }

                return row;
            }
        }

        /// <summary>
        /// MapIndexed-style callback that receives (index, singular value) pairs and writes each
        /// result onto the diagonal cell (i, i) of the captured matrix, changing that matrix in
        /// place.
        /// </summary>
        [Serializable]
        internal sealed class InverseDiagonalSetter : OptimizedClosures.FSharpFunc<int, double, Unit>
        {
            public RealMatrix mat;

            [DebuggerNonUserCode]
            internal InverseDiagonalSetter(RealMatrix mat)
            {
                this.mat = mat;
            }

            public override Unit Invoke(int i, double v)
            {
                // Magnitudes below 1e-15 are treated as zero and written as 0 instead of a huge or
                // infinite reciprocal. For example, 2 becomes 0.5, -4 becomes -0.25 and 1e-16
                // becomes 0.
                if (Math.Abs(v) < 1E-15)
                {
                    RealMatrixOps.setElement(i, i, 0.0, mat.matrix);
                }
                else
                {
                    RealMatrixOps.setElement(i, i, 1.0 / v, mat.matrix);
                }

                return null;
            }
        }

        /// <summary>
        /// reciprocates the singular values <c>(1./a)</c>:<para><c>singVals</c> note the reciprocal of zero was replaced by zero here</para>
        /// and returns the transpose of the result</summary>
        internal static RealMatrix PseudoInverse(RealMatrix singVals)
        {
            // Starts from a zero-filled dense matrix with the same shape as singVals, so every
            // off-diagonal entry stays 0.
            RealMatrix realMatrix = new RealMatrix(realmatrix.NewMathNetNumericsMatrix(MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(RealMatrixOps.rows(singVals.matrix), RealMatrixOps.columns(singVals.matrix))));
            IReadOnlyList<double> diagonal = RealMatrixOps.diagonalElements(singVals.matrix);
            // The setter writes into realMatrix through its captured reference, so the transpose
            // below sees the filled diagonal.
            SeqModule.IterateIndexed(new InverseDiagonalSetter(realMatrix), diagonal);
            // Transposing turns an r×c input into c×r. A 3×2 input with diagonal [4; 0] becomes a
            // 2×3 result with diagonal [0.25; 0].
            return new RealMatrix(RealMatrixOps.tranpose(realMatrix.matrix));
        }

        /// <summary>
        /// Evaluates a fitted model at an uncentered x. Terms are evaluated at x - xMean and yMean
        /// is added back, undoing the shift CenterPoint applies to the data.
        /// </summary>
        [Serializable]
        internal sealed class PolynomialPredictor : FSharpFunc<double, double>
        {
            public double xMean;

            public double yMean;

            public FSharpFunc<double, double>[] resultFunction;

            [DebuggerNonUserCode]
            internal PolynomialPredictor(double xMean, double yMean, FSharpFunc<double, double>[] resultFunction)
            {
                this.xMean = xMean;
                this.yMean = yMean;
                this.resultFunction = resultFunction;
            }

            public override double Invoke(double x)
            {
                if (resultFunction == null)
                {
                    throw new ArgumentNullException("array");
                }

                // With xMean = 2, yMean = 5 and terms [0; 3·x], x = 4 gives 0 + 3·2 = 6, and the
                // return adds 5 for 11.
                double result = 0.0;
                int index = 0;
                while (true)
                {
                    if (index < resultFunction.Length)
                    {
                        result += resultFunction[index].Invoke(x - xMean);
                        index++;
                        continue;
                    }

                    break;
                }

                // An empty term array returns yMean alone.
                return result + yMean;
            }
        }
    }
}
