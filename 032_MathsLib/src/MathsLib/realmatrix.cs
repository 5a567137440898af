/*
 * Represents a real matrix as cases of an abstract base whose constructor is internal. The case
 * shown, MathNetNumericsMatrix, wraps a MathNet Matrix<double>. Callers build values through
 * NewMathNetNumericsMatrix and read the wrapped matrix back through Item, while Tag and
 * IsMathNetNumericsMatrix report the case by type test. Equality and hashing first check that the
 * cases agree, then defer to F# generic hashing and equality on the wrapped Matrix<double>. The
 * debugger display and ToString both format through the F# printf %A family.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using MathsLib;
using Microsoft.FSharp.Core;
using MathNet.Numerics.LinearAlgebra;
using System;

namespace MathsLib
{
    /// <summary>
    /// The real matrix type to which MathNet matrices correspond (the ILNumerics case is not built: that library is not served).
    /// </summary>
    ///  <exclude />
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract class realmatrix : IEquatable<realmatrix>, IStructuralEquatable
    {
        /// <summary>
        /// The MathNet case holds one Matrix&lt;double&gt; in a readonly field, and the debugger
        /// shows it through MathNetNumericsMatrixDebugView instead of its raw fields.
        /// </summary>
        [Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(MathNetNumericsMatrixDebugView))]
        public class MathNetNumericsMatrix : realmatrix
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly MathNet.Numerics.LinearAlgebra.Matrix<double> item;

            [DebuggerNonUserCode]
            internal MathNetNumericsMatrix(Matrix<double> item)
            {
                // Keeps the reference it is given, so later changes to that Matrix<double> object
                // show through Item and affect equality and hashing.
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public Matrix<double> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }


        /// <summary>
        /// Debugger proxy that exposes only the wrapped matrix as Item, reading the case's internal
        /// field directly.
        /// </summary>
        internal class MathNetNumericsMatrixDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal MathNetNumericsMatrix _obj;

            [DebuggerNonUserCode]
            public MathNetNumericsMatrixDebugView(MathNetNumericsMatrix obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public Matrix<double> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item;
                }
            }
        }

        /// <summary>
        /// Internal, so types outside this assembly cannot derive from realmatrix; values come from
        /// NewMathNetNumericsMatrix.
        /// </summary>
        [DebuggerNonUserCode]
        internal realmatrix()
        {

        }

        /// <exclude />
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static realmatrix NewMathNetNumericsMatrix(Matrix<double> item)
        {
            // Factory for the MathNet case. It passes the matrix through unchanged, null included,
            // since the constructor does no checks.
            return new MathNetNumericsMatrix(item);
        }

        /// <exclude />
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsMathNetNumericsMatrix
        {
            [DebuggerNonUserCode]
            get
            {
                return this is MathNetNumericsMatrix;
            }
        }

        /// <exclude />
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                // 1 marks the MathNet case and any other derived type reads 0. The equality
                // methods compare these values before casting.
                return this is MathNetNumericsMatrix ? 1 : 0;
            }
        }
        [DebuggerNonUserCode]
        [SpecialName]
        internal object __DebugDisplay()
        {
            // Debugger text uses a %+0.8A format, unlike the plain %+A that ToString uses.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<realmatrix, string>>(new PrintfFormat<FSharpFunc<realmatrix, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }
        /// <exclude />
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<realmatrix, string>>(new PrintfFormat<FSharpFunc<realmatrix, string>, Unit, string, string, realmatrix>("%+A")).Invoke(this);
        }

        
        /// <exclude />
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
                return 0;

            int hash = 0;
            {
                // The cast assumes this is the MathNet case and throws InvalidCastException for
                // any other derived type.
                MathNetNumericsMatrix mathNetNumericsMatrix = (MathNetNumericsMatrix)this;

                hash = 1;
                // Seeds hash with 1, then mixes in the matrix hash from the comparer: (1 << 6) +
                // (1 >> 2) = 64 + 0 = 64. The result is therefore -1640531527 + (matrixHash + 64),
                // wrapping on overflow in an unchecked context.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Matrix<double>>(comp, mathNetNumericsMatrix.item) + ((hash << 6) + (hash >> 2)));
            }
         
            return hash;
        }
public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <exclude />
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this == null)
                return obj == null;

            realmatrix realmatrix = obj as realmatrix;
            if (realmatrix == null)
                return false;

            int thisTag;
            // Cases must match before any cast. Equal tags are taken to mean both values are the
            // MathNet case, and their matrices are then compared with the supplied comparer.
            if ((thisTag = (this is MathNetNumericsMatrix ? 1 : 0)) == (realmatrix is MathNetNumericsMatrix ? 1 : 0))
            {
                MathNetNumericsMatrix thisMatrix = (MathNetNumericsMatrix)this;
                MathNetNumericsMatrix objMatrix = (MathNetNumericsMatrix)realmatrix;

                return

                    LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Matrix<double>>(comp, thisMatrix.item,
                     objMatrix.item);
            }

            return false;


        }
        /// <exclude />
        public bool Equals(realmatrix obj)
        {

            if (this == null)
                return obj == null;

            if (obj == null)
                return false;
            int thisTag;
            if ((thisTag = (this is MathNetNumericsMatrix ? 1 : 0)) == (obj is MathNetNumericsMatrix ? 1 : 0))
            {


                MathNetNumericsMatrix thisMatrix = (MathNetNumericsMatrix)this;
                MathNetNumericsMatrix objMatrix = (MathNetNumericsMatrix)obj;
                // Compares the wrapped matrices with F# generic equivalence-relation equality,
                // which takes no comparer. This overload can therefore differ from Equals(object,
                // IEqualityComparer) when a custom comparer is passed there.
                return


                    LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Matrix<double>>(thisMatrix.item,
                     objMatrix.item);
            }

            return false;
        }
        /// <exclude />
        public sealed override bool Equals(object obj)
        {
            realmatrix realmatrix;
            // Null and non-realmatrix arguments give false; everything else goes through the typed
            // Equals.
            if ((realmatrix = obj as realmatrix) != null)
                return this.Equals(realmatrix);
            else
                return false;
        }
    }
}
