/*
 * Immutable triple of integer vertex indices with structural equality, ordering and hashing.
 * Ordering is lexicographic: the first index decides, then the second, then the third. Equality
 * needs all three indices equal in the same positions, so (1,2,3) and (2,3,1) are different
 * triangles even though they name the same vertices. The hash mixes the three indices so that
 * equal triangles hash alike, and ToString uses the F# "%+A" structured format.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PointsLib.Triangulations
{
    [Serializable]
    public sealed class IndexTriangle: IEquatable<PointsLib.Triangulations.IndexTriangle>, IStructuralEquatable,
                                    IComparable<IndexTriangle>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The three index fields are set only in the constructor; no member changes them
        /// afterwards.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int firstIndex;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int secondIndex;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int thirdIndex;
        
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        [System.Diagnostics.DebuggerNonUserCode]
        public int FirstIndex
        {
          get
          {
            return this.firstIndex;
          }
        }
        
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        [System.Diagnostics.DebuggerNonUserCode]
        public int SecondIndex
        {
          get
          {
            return this.secondIndex;
          }
        }
        
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        [System.Diagnostics.DebuggerNonUserCode]
        public int ThirdIndex
        {
          get
          {
            return this.thirdIndex;
          }
        }
        
        public IndexTriangle(int firstIndex, int secondIndex, int thirdIndex)
        {
          this.firstIndex = firstIndex;
          this.secondIndex = secondIndex;
          this.thirdIndex = thirdIndex;
        }
        
        public override string ToString()
        {
          // Formats through the F# printf "%+A" specifier, which prints the record with its field
          // names.
          return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<PointsLib.Triangulations.IndexTriangle, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<PointsLib.Triangulations.IndexTriangle, string>, global::Microsoft.FSharp.Core.Unit, string, string, PointsLib.Triangulations.IndexTriangle>("%+A")).Invoke(this);
        }
        
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
          // A non-null argument of another type makes this cast throw InvalidCastException; comp
          // is not consulted, and the indices are compared as plain ints.
          PointsLib.Triangulations.IndexTriangle objTriangle = (PointsLib.Triangulations.IndexTriangle) obj;
          if (this != null)
          {
            // A null argument ranks below any triangle, so this returns 1.
            if (objTriangle != null)
            {
              int thisFirst = this.firstIndex;
              int objFirst = objTriangle.firstIndex;
              // Yields the sign without subtracting, so extreme values cannot overflow; e.g. 5 vs
              // 3 gives 1, 3 vs 5 gives -1, equal gives 0.
              int firstResult = (thisFirst > objFirst) ? 1 : (-(thisFirst < objFirst ? 1 : 0));
              if (firstResult < 0)
              {
                return firstResult;
              }
              if (firstResult > 0)
              {
                return firstResult;
              }
              // Reached only when the first indices are equal.
              int thisSecond = this.secondIndex;
              int objSecond = objTriangle.secondIndex;
              int secondResult = (thisSecond > objSecond) ? 1 : (-(thisSecond < objSecond ? 1 : 0));
              if (secondResult < 0)
              {
                return secondResult;
              }
              if (secondResult > 0)
              {
                return secondResult;
              }
              int thisThird = this.thirdIndex;
              int objThird = objTriangle.thirdIndex;
              // Example: (1,2,3) against (1,2,5) reaches this line and returns -1.
              return (thisThird > objThird) ? 1 : (-(thisThird < objThird ? 1 : 0));
            }
            else
            {
              return 1;
            }
          }
          else
          {
            if (objTriangle != null)
            {
              return -1;
            }
            else
            {
              return 0;
            }
          }
        }
        
        /// <summary>
        /// Gives the same ordering as the comparer overload above.
        /// </summary>
        public int CompareTo(PointsLib.Triangulations.IndexTriangle obj)
        {
          if (this != null)
          {
            if (obj != null)
            {
              int thisFirst = this.firstIndex;
              int objFirst = obj.firstIndex;
              int firstResult = (thisFirst > objFirst) ? 1 : (-(thisFirst < objFirst ? 1 : 0));
              if (firstResult < 0)
              {
                return firstResult;
              }
              if (firstResult > 0)
              {
                return firstResult;
              }
              int thisSecond = this.secondIndex;
              int objSecond = obj.secondIndex;
              int secondResult = (thisSecond > objSecond) ? 1 : (-(thisSecond < objSecond ? 1 : 0));
              if (secondResult < 0)
              {
                return secondResult;
              }
              if (secondResult > 0)
              {
                return secondResult;
              }
              int thisThird = this.thirdIndex;
              int objThird = obj.thirdIndex;
              return (thisThird > objThird) ? 1 : (-(thisThird < objThird ? 1 : 0));
            }
            else
            {
              return 1;
            }
          }
          else
          {
            if (obj != null)
            {
              return -1;
            }
            else
            {
              return 0;
            }
          }
        }
        
        public int CompareTo(object obj)
        {
          // A null argument gives 1; a non-triangle argument throws InvalidCastException from the
          // cast.
          return this.CompareTo((PointsLib.Triangulations.IndexTriangle) obj);
        }
        
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
          if (this != null)
          {
            int hash = 0;
            // The shifts of hash are 0 on the first step, so this seed is only the constant plus
            // thirdIndex.
            hash = -1640531527 + (this.thirdIndex + (((hash) << 6) + ((hash) >> 2)));
            // Each step shifts the running hash left by 6 and right by 2 before adding the next
            // index, so position matters and (1,2,3) and (3,2,1) usually hash differently; int
            // overflow wraps in C#'s default unchecked context.
            hash = -1640531527 + (this.secondIndex + (((hash) << 6) + ((hash) >> 2)));
            hash = -1640531527 + (this.firstIndex + (((hash) << 6) + ((hash) >> 2)));
            return hash;
          }
          else
          {
            return 0;
          }
        }
        
        public sealed override int GetHashCode()
        {
          // Routes through the comparer overload; that overload ignores the comparer, so the
          // result depends only on the indices.
          return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
        
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
          if (this != null)
          {
            // Unlike CompareTo, an argument of another type gives false here instead of throwing.
            PointsLib.Triangulations.IndexTriangle objTriangle = obj as PointsLib.Triangulations.IndexTriangle;
            if (objTriangle != null)
            {
              if (this.firstIndex == objTriangle.firstIndex)
              {
                // Only checked when the first indices match; any differing position ends the test
                // with false.
                if (this.secondIndex != objTriangle.secondIndex)
                {
                  return false;
                }
                else
                {
                  return this.thirdIndex == objTriangle.thirdIndex;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return obj == null;
          }
        }
        
        /// <summary>
        /// Same rules as the comparer overload: a null argument is never equal to a triangle.
        /// </summary>
        public bool Equals(PointsLib.Triangulations.IndexTriangle obj)
        {
          if (this != null)
          {
            if (obj != null)
            {
              if (this.firstIndex == obj.firstIndex)
              {
                if (this.secondIndex != obj.secondIndex)
                {
                  return false;
                }
                else
                {
                  return this.thirdIndex == obj.thirdIndex;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return obj == null;
          }
        }
        
        public sealed override bool Equals(object obj)
        {
          // Non-triangles and null give false; triangles go to the typed Equals.
          PointsLib.Triangulations.IndexTriangle objTriangle = obj as PointsLib.Triangulations.IndexTriangle;
          if (objTriangle != null)
          {
            return this.Equals(objTriangle);
          }
          else
          {
            return false;
          }
        }
      }
}
