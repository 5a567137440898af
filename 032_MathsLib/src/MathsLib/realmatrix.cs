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
    /// The real matrix type to which ILNumerics and MathNet matrices both correspond.
    /// </summary>
    ///  <exclude />
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract class realmatrix : IEquatable<realmatrix>, IStructuralEquatable
    {
        /// <summary>
        /// Union case 0, which wraps an ILNumerics array. Its Tag is 0.
        /// </summary>
        [Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(ILNumericsMatrixDebugView))]
        public class ILNumericsMatrix : realmatrix
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly ILArray<double> Native;

            [DebuggerNonUserCode]
            internal ILNumericsMatrix(ILArray<double> item)
            {
                this.Native = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public ILArray<double> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Native;
                }
            }
        }

        /// <summary>
        /// Union case 1, which wraps a Math.NET matrix. Its Tag is 1.
        /// </summary>
        [Serializable]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(MathNetNumericsMatrixDebugView))]
        public class MathNetNumericsMatrix : realmatrix
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly MathNet.Numerics.LinearAlgebra.Matrix<double> Native;

            [DebuggerNonUserCode]
            internal MathNetNumericsMatrix(Matrix<double> item)
            {
                this.Native = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public Matrix<double> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Native;
                }
            }
        }

        /// <summary>
        /// Debugger proxies show the wrapped native matrix in place of the wrapper.
        /// </summary>
        internal class ILNumericsMatrixDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ILNumericsMatrix _obj;

            [DebuggerNonUserCode]
            public ILNumericsMatrixDebugView(ILNumericsMatrix obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public ILArray<double> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.Native;
                }
            }
        }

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
                    return this._obj.Native;
                }
            }
        }

        /// <summary>
        /// The constructor is internal, so the two nested cases are the only subclasses within this
        /// library.
        /// </summary>
        [DebuggerNonUserCode]
        internal realmatrix()
        {

        }

        /// <exclude />
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static realmatrix NewILNumericsMatrix(ILArray<double> item)
        {
            return (realmatrix)new ILNumericsMatrix(item);
        }

        /// <exclude />
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsILNumericsMatrix
        {
            [DebuggerNonUserCode]
            get
            {
                return (object)this is ILNumericsMatrix;
            }
        }

        /// <exclude />
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static realmatrix NewMathNetNumericsMatrix(Matrix<double> item)
        {
            return (realmatrix)new MathNetNumericsMatrix(item);
        }

        /// <exclude />
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsMathNetNumericsMatrix
        {
            [DebuggerNonUserCode]
            get
            {
                return (object)this is MathNetNumericsMatrix;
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
                // Any instance that is not the Math.NET case reports 0, which matches the
                // ILNumerics case.
                int num = (object)this is MathNetNumericsMatrix ? 1 : 0;
                return num;
            }
        }
        [DebuggerNonUserCode]
        [SpecialName]
        internal object __DebugDisplay()
        {
            // The union is printed through F# formatting at eight-digit precision for the debugger
            // display.
            return (object)ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<realmatrix, string>>(new PrintfFormat<FSharpFunc<realmatrix, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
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

            int num = 0;
            if (this is ILNumericsMatrix)
            {
                ILNumericsMatrix iLNumericsMatrix = (ILNumericsMatrix)this;


                // The case tag is mixed into the seed, so equal native contents under different
                // cases still tend to hash differently.
                num = 0;
                // The combine step has the form hash + golden-ratio constant + shifted seed. The
                // constant −1640531527 is 0x9E3779B9 read as a signed int.
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ILArray<double>>(comp, iLNumericsMatrix.Native) + ((num << 6) + (num >> 2)));
            }
            else
            {
                // With only two cases, anything that is not the ILNumerics case must be the
                // Math.NET case, so this cast cannot fail.
                MathNetNumericsMatrix mathNetNumericsMatrix = (MathNetNumericsMatrix)this;

                num = 1;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Matrix<double>>(comp, mathNetNumericsMatrix.Native) + ((num << 6) + (num >> 2)));
            }
         
            return num;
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

            int num;
            // The tags are compared first, so matrices from different libraries are never equal,
            // even when their values match.
            if ((num = ((object)this is MathNetNumericsMatrix ? 1 : 0)) == ((object)realmatrix is MathNetNumericsMatrix ? 1 : 0))
            {
                if (this is ILNumericsMatrix)
                {
                    ILNumericsMatrix iLNumericsMatrix3 = (ILNumericsMatrix)this;
                    ILNumericsMatrix iLNumericsMatrix4 = (ILNumericsMatrix)realmatrix;
                    return

                        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ILArray<double>>(comp, iLNumericsMatrix3.Native,
                         iLNumericsMatrix4.Native);
                }

                MathNetNumericsMatrix mathNetNumericsMatrix3 = (MathNetNumericsMatrix)this;
                MathNetNumericsMatrix mathNetNumericsMatrix4 = (MathNetNumericsMatrix)realmatrix;

                return

                    LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Matrix<double>>(comp, mathNetNumericsMatrix3.Native,
                     mathNetNumericsMatrix4.Native);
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
            int num;
            // This is the same tag check as the comparer overload, but here the comparison uses F#
            // ER semantics, where NaN equals NaN, instead of the supplied comparer.
            if ((num = ((object)this is MathNetNumericsMatrix ? 1 : 0)) == ((object)obj is MathNetNumericsMatrix ? 1 : 0))
            {


                if (this is ILNumericsMatrix)
                {
                    ILNumericsMatrix iLNumericsMatrix1 = (ILNumericsMatrix)this;
                    ILNumericsMatrix iLNumericsMatrix2 = (ILNumericsMatrix)(object)obj;
                    return

                        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ILArray<double>>(iLNumericsMatrix1.Native,
                         iLNumericsMatrix2.Native);
                }
                MathNetNumericsMatrix mathNetNumericsMatrix1 = (MathNetNumericsMatrix)this;
                MathNetNumericsMatrix mathNetNumericsMatrix2 = (MathNetNumericsMatrix)(object)obj;
                return


                    LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Matrix<double>>(mathNetNumericsMatrix1.Native,
                     mathNetNumericsMatrix2.Native);
            }

            return false;
        }
        /// <exclude />
        public sealed override bool Equals(object obj)
        {
            realmatrix realmatrix;
            // Anything that is not a realmatrix, null included, compares unequal.
            if ((realmatrix = obj as realmatrix) != null)
                return this.Equals(realmatrix);
            else
                return false;
        }
    }
}
