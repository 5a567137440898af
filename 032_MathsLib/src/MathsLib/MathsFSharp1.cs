/*
 * Defines result types for matrix factorizations: QR factors, a two-case set of eigenvalues (real
 * or complex), and an eigendecomposition that pairs those eigenvalues with a matrix of
 * eigenvectors. The record and union types use F#-style structural equality, hashing and %A
 * printing. Hashes fold field hashes into a shift-and-add mix that starts from a fixed constant.
 * The comparer-taking Equals and GetHashCode overloads pass their comparer down into nested
 * fields, so EigenDecomposition relies on the per-case logic of EigenValues. Two partial classes
 * give access to singular value pairs from a stored Svd and to the factors of a QR decomposition.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MathsLib
{
    /// <summary>
    /// Record holding the two matrices of a QR factorization. Equality and hashing work on the
    /// matrices' values, so two separate instances with equal matrices compare equal.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class QrFactors : IEquatable<QrFactors>, IStructuralEquatable
    {
        /// <summary>
        /// Backing fields are hidden from the debugger, and the public properties below show the
        /// same values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal realmatrix orthogonalMatrix;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal realmatrix upperTriangularMatrix;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public realmatrix OrthogonalMatrix
        {
            [DebuggerNonUserCode]
            get
            {
                return this.orthogonalMatrix;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public realmatrix UpperTriangularMatrix
        {
            [DebuggerNonUserCode]
            get
            {
                return this.upperTriangularMatrix;
            }
        }

        /// <summary>
        /// DynamicDependency asks the trimmer to keep this type's fields and properties, so
        /// reflection-based formatting such as %A can still find them. Both arguments are stored as
        /// given, with no null or dimension check.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(QrFactors))]
        public QrFactors(
            realmatrix orthogonalMatrix,
            realmatrix upperTriangularMatrix)
        {
            this.orthogonalMatrix = orthogonalMatrix;
            this.upperTriangularMatrix = upperTriangularMatrix;
        }

        public override string ToString()
        {
            // Formats the record with F#'s structured %+A printer, which lays out both matrices.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<QrFactors, string>>(new PrintfFormat<FSharpFunc<QrFactors, string>, Unit, string, string, QrFactors>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Mixes field hashes starting from 0. Each step adds the fixed constant, the field's hash
        /// and (hash &lt;&lt; 6) + (hash &gt;&gt; 2) of the previous value. In the first step the
        /// previous value is 0, so hash = constant + hash(upper). The second step mixes that result
        /// with hash(orthogonal), so swapping the two matrices usually changes the outcome. Sums
        /// wrap on overflow in the default unchecked context.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                hash = -1640531527 + (this.upperTriangularMatrix.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (this.orthogonalMatrix.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Delegates to the comparer overload, using F#'s default generic equality comparer.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Comparer-aware equality used by structural collections. The comparer is passed into each
        /// matrix's own Equals, the orthogonal matrix is compared first, and &amp;&amp; stops at
        /// the first mismatch. An obj that is null or not a QrFactors gives false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                QrFactors qr = obj as QrFactors;
                if (qr != null)
                {
                    return this.orthogonalMatrix.Equals(qr.orthogonalMatrix, comp) && this.upperTriangularMatrix.Equals(qr.upperTriangularMatrix, comp);
                }
                return false;
            }
            // Only reached when the receiver is null in the check above, and then the result is
            // true only for a null obj.
            return !(obj != null);
        }

        public bool Equals(QrFactors obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Unlike the comparer overload, this uses each matrix's one-argument Equals,
                    // so no comparer reaches the matrices.
                    return this.orthogonalMatrix.Equals(obj.orthogonalMatrix) && this.upperTriangularMatrix.Equals(obj.upperTriangularMatrix);
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Anything that is not a QrFactors, null included, is unequal. Otherwise the typed
        /// overload decides.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            QrFactors qr = obj as QrFactors;
            if (qr != null)
            {
                return this.Equals(qr);
            }
            return false;
        }
    }

    /// <summary>
    /// Two-case union of eigenvalue lists: RealEigenvalues holds doubles and ComplexEigenvalues
    /// holds System.Numerics.Complex values. The internal constructor keeps other assemblies from
    /// deriving new cases, so callers build values through NewRealEigenvalues or
    /// NewComplexEigenvalues.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract class EigenValues : IEquatable<EigenValues>, IStructuralEquatable
    {
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(EigenValues))]
        [DebuggerNonUserCode]
        internal EigenValues()
        {
        }

        /// <summary>
        /// Stores the list reference in the new case object without copying it. Changes made later
        /// through another view of a mutable list will show through Item.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static EigenValues NewRealEigenvalues(
          IReadOnlyList<double> item)
        {
            return new EigenValues.RealEigenvalues(item);
        }

        /// <summary>
        /// A type test on the case class. Because there are only two cases, it is the complement of
        /// IsComplexEigenvalues.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRealEigenvalues
        {
            [DebuggerNonUserCode]
            get
            {
                return this is EigenValues.RealEigenvalues;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static EigenValues NewComplexEigenvalues(
          IReadOnlyList<System.Numerics.Complex> item)
        {
            return new EigenValues.ComplexEigenvalues(item);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsComplexEigenvalues
        {
            [DebuggerNonUserCode]
            get
            {
                return this is EigenValues.ComplexEigenvalues;
            }
        }

        /// <summary>
        /// Gives 0 for RealEigenvalues and 1 for ComplexEigenvalues, matching the UnionCase indexes
        /// on the factories. Only the complex case is tested, so any other instance reports 0.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return !(this is EigenValues.ComplexEigenvalues) ? 0 : 1;
            }
        }

        /// <summary>
        /// Supplies the text for the DebuggerDisplay attributes on the union and its cases; "nq"
        /// drops the surrounding quotes. It uses a different format string from ToString.
        /// </summary>
        [DebuggerNonUserCode]
        [SpecialName]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<EigenValues, string>>(new PrintfFormat<FSharpFunc<EigenValues, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<EigenValues, string>>(new PrintfFormat<FSharpFunc<EigenValues, string>, Unit, string, string, EigenValues>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Seeds the mix with the case tag, so equal-looking lists in different cases tend to hash
        /// apart. Real case: previous value 0 gives hash = constant + h(item). Complex case:
        /// previous value 1 gives (1 &lt;&lt; 6) + (1 &gt;&gt; 2) = 64 + 0 = 64, so hash = constant
        /// + h(item) + 64. The list's hash comes from F#'s generic hashing under comp.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                if (this is EigenValues.RealEigenvalues)
                {
                    EigenValues.RealEigenvalues realEigenvalues = (EigenValues.RealEigenvalues)this;
                    int hash = 0;
                    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<IReadOnlyList<double>>(comp, realEigenvalues.item) + ((hash << 6) + (hash >> 2)));
                    return hash;
                }
                else
                {
                    EigenValues.ComplexEigenvalues complexEigenvalues = (EigenValues.ComplexEigenvalues)this;
                    int hash = 1;
                    hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<IReadOnlyList<System.Numerics.Complex>>(comp, complexEigenvalues.item) + ((hash << 6) + (hash >> 2)));
                    return hash;
                }
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Requires obj to be an EigenValues of the same case, decided by whether each side is
        /// ComplexEigenvalues. It then compares the two lists with F#'s generic equality under
        /// comp, which decides how the list objects themselves compare.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                EigenValues eigenValues = obj as EigenValues;
                if (eigenValues != null && (this is EigenValues.ComplexEigenvalues ? 1 : 0) == (eigenValues is EigenValues.ComplexEigenvalues ? 1 : 0))
                {
                    if (this is EigenValues.RealEigenvalues)
                    {
                        EigenValues.RealEigenvalues thisReal = (EigenValues.RealEigenvalues)this;
                        EigenValues.RealEigenvalues objReal = (EigenValues.RealEigenvalues)eigenValues;
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IReadOnlyList<double>>(comp, thisReal.item, objReal.item);
                    }
                    // The case check above guarantees that both sides are ComplexEigenvalues here,
                    // so these casts cannot fail.
                    EigenValues.ComplexEigenvalues thisComplex = (EigenValues.ComplexEigenvalues)this;
                    EigenValues.ComplexEigenvalues objComplex = (EigenValues.ComplexEigenvalues)eigenValues;
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IReadOnlyList<System.Numerics.Complex>>(comp, thisComplex.item, objComplex.item);
                }
                return false;
            }
            return !(obj != null);
        }

        /// <summary>
        /// Follows the same case check as the comparer overload, but compares lists with F#'s ER
        /// equality. That differs from comparer-based equality for floating-point content, where
        /// NaN is treated as equal to itself.
        /// </summary>
        public bool Equals(EigenValues obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if ((this is EigenValues.ComplexEigenvalues ? 1 : 0) == (obj is EigenValues.ComplexEigenvalues ? 1 : 0))
                    {
                        if (this is EigenValues.RealEigenvalues)
                        {
                            EigenValues.RealEigenvalues thisReal = (EigenValues.RealEigenvalues)this;
                            EigenValues.RealEigenvalues objReal = (EigenValues.RealEigenvalues)obj;
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<IReadOnlyList<double>>(thisReal.item, objReal.item);
                        }
                        EigenValues.ComplexEigenvalues thisComplex = (EigenValues.ComplexEigenvalues)this;
                        EigenValues.ComplexEigenvalues objComplex = (EigenValues.ComplexEigenvalues)obj;
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<IReadOnlyList<System.Numerics.Complex>>(thisComplex.item, objComplex.item);
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        public sealed override bool Equals(object obj)
        {
            EigenValues eigenValues = obj as EigenValues;
            if (eigenValues != null)
            {
                return this.Equals(eigenValues);
            }
            return false;
        }

        /// <summary>
        /// Real-valued case. Item returns the stored list as-is, and the debugger shows it through
        /// RealEigenvaluesDebugView.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(EigenValues.RealEigenvaluesDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class RealEigenvalues : EigenValues
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly IReadOnlyList<double> item;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(EigenValues))]
            [DebuggerNonUserCode]
            internal RealEigenvalues(IReadOnlyList<double> item)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public IReadOnlyList<double> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }

        /// <summary>
        /// Complex-valued case, with tag 1. It mirrors RealEigenvalues except for the element type.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(EigenValues.ComplexEigenvaluesDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class ComplexEigenvalues : EigenValues
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly IReadOnlyList<System.Numerics.Complex> item;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(EigenValues))]
            [DebuggerNonUserCode]
            internal ComplexEigenvalues(IReadOnlyList<System.Numerics.Complex> item)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public IReadOnlyList<System.Numerics.Complex> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }

        /// <summary>
        /// Type proxy the debugger shows in place of a RealEigenvalues value. It exposes only the
        /// wrapped list, as Item.
        /// </summary>
        [SpecialName]
        internal class RealEigenvaluesDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal EigenValues.RealEigenvalues _obj;

            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(EigenValues))]
            public RealEigenvaluesDebugView(EigenValues.RealEigenvalues obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public IReadOnlyList<double> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for ComplexEigenvalues. It likewise shows only the wrapped list.
        /// </summary>
        [SpecialName]
        internal class ComplexEigenvaluesDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal EigenValues.ComplexEigenvalues _obj;

            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(EigenValues))]
            public ComplexEigenvaluesDebugView(EigenValues.ComplexEigenvalues obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public IReadOnlyList<System.Numerics.Complex> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item;
                }
            }
        }
    }

    /// <summary>
    /// Record pairing an EigenValues union with the eigenvectors matrix. Its equality and hashing
    /// delegate to the union's per-case methods and to the matrix's own methods.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class EigenDecomposition : IEquatable<EigenDecomposition>, IStructuralEquatable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal EigenValues eigenvalues;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal realmatrix eigenvectors;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public EigenValues Eigenvalues
        {
            [DebuggerNonUserCode]
            get
            {
                return this.eigenvalues;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public realmatrix Eigenvectors
        {
            [DebuggerNonUserCode]
            get
            {
                return this.eigenvectors;
            }
        }

        /// <summary>
        /// Stores both values as given, with no check that the eigenvalue count matches the
        /// eigenvector matrix.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(EigenDecomposition))]
        public EigenDecomposition(EigenValues eigenvalues, realmatrix eigenvectors)
        {
            this.eigenvalues = eigenvalues;
            this.eigenvectors = eigenvectors;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<EigenDecomposition, string>>(new PrintfFormat<FSharpFunc<EigenDecomposition, string>, Unit, string, string, EigenDecomposition>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Uses the same mix as QrFactors. Eigenvectors are hashed first and eigenvalues second,
        /// and the eigenvalues hash already includes its case seed (0 or 1).
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                hash = -1640531527 + (this.eigenvectors.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (this.eigenvalues.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                EigenDecomposition evd = obj as EigenDecomposition;
                if (evd != null)
                {
                    // Calls the union's comparer overload, so eigenvalues of different cases are
                    // unequal before the eigenvectors are ever compared.
                    return this.eigenvalues.Equals(evd.eigenvalues, comp) && this.eigenvectors.Equals(evd.eigenvectors, comp);
                }
                return false;
            }
            return !(obj != null);
        }

        public bool Equals(EigenDecomposition obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // The union's typed Equals applies ER equality to the eigenvalue lists, while
                    // the eigenvectors use the matrix's one-argument Equals.
                    return this.eigenvalues.Equals(obj.eigenvalues) && this.eigenvectors.Equals(obj.eigenvectors);
                }
                return false;
            }
            return !(obj != null);
        }

        public sealed override bool Equals(object obj)
        {
            EigenDecomposition evd = obj as EigenDecomposition;
            if (evd != null)
            {
                return this.Equals(evd);
            }
            return false;
        }
    }



    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class RealSingularValueDecomposition
    {
        /// <summary>
        /// The decomposition that GetEigenSet reads singularValues from.
        /// </summary>
        internal Svd svd;

        /// <summary>
        /// Builds the result eagerly as an array rather than a lazy sequence. It wraps
        /// svd.singularValues in a RealMatrix only to read its column count, then asks
        /// Adapters.SingularTriplets.SingularTriplet for one (value, vector) pair per column index.
        /// For example, 3 columns give pairs for indexes 0, 1 and 2, and 0 columns give an empty
        /// sequence.
        /// </summary>
        public IEnumerable<Tuple<double, VectorNd>> GetEigenSet()
        {
            int columns = new RealMatrix(this.svd.singularValues).Columns;
            // The exception message joins F#'s standard non-negative-input text with a line such
            // as "count = -1", and names "count" as the parameter.
            if (columns < 0)
                throw new ArgumentException(string.Format("{0}\n{1} = {2}", LanguagePrimitives.ErrorStrings.InputMustBeNonNegativeString, "count", columns), "count");
            // The array length equals the column count, so the loop below fills every slot exactly
            // once, in index order.
            var pairs = new Tuple<double, VectorNd>[columns];
            for (int index = 0; index < pairs.Length; ++index)
                pairs[index] = Adapters.SingularTriplets.SingularTriplet(this, index);
            return pairs;
        }
    }
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class RealQRDecomposition
    {
        /// <summary>
        /// Factors read by the two properties below. The properties return these fields directly
        /// and compute nothing.
        /// </summary>
        internal RealMatrix upperFactor;
        internal RealMatrix orthogonalFactor;

        /// <summary>
        /// Returns the orthogonal factor field.
        /// </summary>
        public RealMatrix OrthogonalMatrix
        {
            get
            {
                return this.orthogonalFactor;
            }
        }

        /// <summary>
        /// Returns the upper-triangular factor field.
        /// </summary>
        public RealMatrix UpperTriangularMatrix
        {
            get
            {
                return this.upperFactor;
            }
        }
    }
}
