using System;
using System.Collections;
using System.Collections.Generic;

namespace PointsLib.Triangulations
{
    /// <summary>
    /// Value type over three vertex indices: equality, hashing and ordering all use the index
    /// order, so (1, 2, 3) and (2, 3, 1) are different triangles.
    /// </summary>
    [Serializable]
    public sealed class IndexTriangle: IEquatable<PointsLib.Triangulations.IndexTriangle>, IStructuralEquatable,
                                    IComparable<IndexTriangle>, IComparable, IStructuralComparable
    {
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
          return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<PointsLib.Triangulations.IndexTriangle, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<PointsLib.Triangulations.IndexTriangle, string>, global::Microsoft.FSharp.Core.Unit, string, string, PointsLib.Triangulations.IndexTriangle>("%+A")).Invoke(this);
        }
        
        /// <summary>
        /// Lexicographic order on first, then second, then third index; the comparer argument is
        /// not used. A non-IndexTriangle argument throws on the cast.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
          PointsLib.Triangulations.IndexTriangle obj2 = (PointsLib.Triangulations.IndexTriangle) obj;
          if (this != null)
          {
            if (obj2 != null)
            {
              int num = this.firstIndex;
              int num2 = obj2.firstIndex;
              // Gives -1, 0 or 1 without subtraction, so extreme int values cannot overflow.
              int num3 = (num > num2) ? 1 : (-(num < num2 ? 1 : 0));
              if (num3 < 0)
              {
                return num3;
              }
              if (num3 > 0)
              {
                return num3;
              }
              int num4 = this.secondIndex;
              int num5 = obj2.secondIndex;
              int num6 = (num4 > num5) ? 1 : (-(num4 < num5 ? 1 : 0));
              if (num6 < 0)
              {
                return num6;
              }
              if (num6 > 0)
              {
                return num6;
              }
              int num7 = this.thirdIndex;
              int num8 = obj2.thirdIndex;
              return (num7 > num8) ? 1 : (-(num7 < num8 ? 1 : 0));
            }
            else
            {
              return 1;
            }
          }
          else
          {
            if (obj2 != null)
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
        /// Any instance sorts after null, and two nulls compare as equal.
        /// </summary>
        public int CompareTo(PointsLib.Triangulations.IndexTriangle obj)
        {
          if (this != null)
          {
            if (obj != null)
            {
              int num = this.firstIndex;
              int num2 = obj.firstIndex;
              int num3 = (num > num2) ? 1 : (-(num < num2 ? 1 : 0));
              if (num3 < 0)
              {
                return num3;
              }
              if (num3 > 0)
              {
                return num3;
              }
              int num4 = this.secondIndex;
              int num5 = obj.secondIndex;
              int num6 = (num4 > num5) ? 1 : (-(num4 < num5 ? 1 : 0));
              if (num6 < 0)
              {
                return num6;
              }
              if (num6 > 0)
              {
                return num6;
              }
              int num7 = this.thirdIndex;
              int num8 = obj.thirdIndex;
              return (num7 > num8) ? 1 : (-(num7 < num8 ? 1 : 0));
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
          return this.CompareTo((PointsLib.Triangulations.IndexTriangle) obj);
        }
        
        /// <summary>
        /// Folds third, then second, then first into the hash with the golden-ratio constant, so
        /// the same indices in a different order usually hash differently.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
          if (this != null)
          {
            int i2 = 0;
            // The shifts of i2 are 0 on the first step, so this seed is only the constant plus
            // thirdIndex.
            i2 = -1640531527 + (this.thirdIndex + (((i2) << 6) + ((i2) >> 2)));
            i2 = -1640531527 + (this.secondIndex + (((i2) << 6) + ((i2) >> 2)));
            i2 = -1640531527 + (this.firstIndex + (((i2) << 6) + ((i2) >> 2)));
            return i2;
          }
          else
          {
            return 0;
          }
        }
        
        public sealed override int GetHashCode()
        {
          return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
        
        /// <summary>
        /// Equal only to another IndexTriangle with all three indices matching; the comparer is not
        /// used.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
          if (this != null)
          {
            PointsLib.Triangulations.IndexTriangle a = obj as PointsLib.Triangulations.IndexTriangle;
            if (a != null)
            {
              if (this.firstIndex == a.firstIndex)
              {
                if (this.secondIndex != a.secondIndex)
                {
                  return false;
                }
                else
                {
                  return this.thirdIndex == a.thirdIndex;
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
            return (object) obj == null;
          }
        }
        
        /// <summary>
        /// Any argument of another type, or null, gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
          PointsLib.Triangulations.IndexTriangle a = obj as PointsLib.Triangulations.IndexTriangle;
          if (a != null)
          {
            return this.Equals(a);
          }
          else
          {
            return false;
          }
        }
      }
}
