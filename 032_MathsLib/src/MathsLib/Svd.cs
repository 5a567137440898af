/*
 * Holds three realmatrix values, named for the left singular vectors, singular values and right
 * singular vectors of a decomposition, which are set in the constructor and read through get-only
 * properties. Equality and hashing are structural. Each one works through the three matrices field
 * by field with realmatrix's own Equals and GetHashCode, so two Svd objects match only when all
 * three wrapped matrices match. Text output goes through the F# core printf machinery with the %+A
 * format.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using MathsLib;
using Microsoft.FSharp.Core;
using System;

namespace MathsLib
{
    /// <summary>
    /// The singular value decomposition type.
    /// </summary>
    ///  <exclude />
    [Serializable]
    public sealed class Svd : IEquatable<Svd>, IStructuralEquatable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal realmatrix leftSingularVectors;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal realmatrix singularValues;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal realmatrix rightSingularVectors;

        /// <summary>
        /// Stores the three references as passed, with no null, shape or consistency checks. A null
        /// matrix here makes the hashing and equality methods below throw when they call into that
        /// field.
        /// </summary>
        public Svd(realmatrix leftSingularVectors, realmatrix singularValues, realmatrix rightSingularVectors)
        {
            this.leftSingularVectors = leftSingularVectors;
            this.singularValues = singularValues;
            this.rightSingularVectors = rightSingularVectors;
        }

        /// <exclude />
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public realmatrix LeftSingularVectors
        {
            [DebuggerNonUserCode]
            get
            {
                return this.leftSingularVectors;
            }
        }

        /// <exclude />
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public realmatrix SingularValues
        {
            [DebuggerNonUserCode]
            get
            {
                return this.singularValues;
            }
        }

        /// <exclude />
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public realmatrix RightSingularVectors
        {
            [DebuggerNonUserCode]
            get
            {
                return this.rightSingularVectors;
            }
        }
        /// <exclude />
        public override string ToString()
        {
            // Builds a printf-style formatter for Svd from the %+A format and applies it to this
            // instance, giving F# structured-text output of the object and its contents.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Svd, string>>(new PrintfFormat<FSharpFunc<Svd, string>, Unit, string, string, Svd>("%+A")).Invoke(this);
        }

        
        /// <exclude />
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
                return 0;

            int hash = 0;
            // Folds the field hashes in reverse field order: right, then singular, then left. Each
            // step adds the field hash to (hash << 6) + (hash >> 2) and a fixed constant, so the
            // order matters. For example, if hash is 4 before a step, the mix term is 256 + 1 =
            // 257. Sums wrap on overflow in an unchecked context.
            hash = -1640531527 + (this.rightSingularVectors.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (this.singularValues.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (this.leftSingularVectors.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }
        /// <exclude />
        public sealed override int GetHashCode()
        {
            // Delegates to the comparer overload, with the F# generic equality comparer as the
            // default.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <exclude />
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this == null)
                return obj == null;
            Svd svd = obj as Svd;



            if (svd == null)
                return false;


            // Compares left vectors, then singular values, then right vectors with the supplied
            // comparer, and stops at the first mismatch. A non-Svd argument has already returned
            // false.
            if (this.leftSingularVectors.Equals(svd.leftSingularVectors, comp))
            {
                if (this.singularValues.Equals(svd.singularValues, comp))
                    return this.rightSingularVectors.Equals(svd.rightSingularVectors, comp);
                else
                    return false;
            }
            else
                return false;


        }
        /// <exclude />
        public bool Equals(Svd obj)
        {
            if (this == null)
                return obj == null;
            if (obj == null)
                return false;

            // Uses the same field order as the comparer overload, but each field goes through
            // realmatrix.Equals(realmatrix), which takes no external comparer.
            if (this.leftSingularVectors.Equals(obj.leftSingularVectors))
            {
                if (this.singularValues.Equals(obj.singularValues))
                    return this.rightSingularVectors.Equals(obj.rightSingularVectors);
                else
                    return false;
            }
            else
                return false;


        }
        /// <exclude />
        public sealed override bool Equals(object obj)
        {
            Svd svd;
            // Routes any Svd argument to the typed overload. Null or any other type gives false.
            if ((svd = obj as Svd) != null)
                return this.Equals(svd);
            else
                return false;
        }
    } // end of Svd
} // end of namespace
