/*
 * Represents a pixel position as a two-case tagged union: the out-of-bounds case has no data and
 * is served from one shared instance, and the Valid case wraps a ValidPixelCoordinate. Tag is 0
 * for out-of-bounds and 1 for Valid. Ordering, equality and hashing all compare tags first and
 * only consult the wrapped item when both sides are Valid. ToString and the debugger display both
 * format through F# printf "%A" formatting, and nested debug-view classes stand in for the case
 * objects in the debugger.
 */
namespace PointsLib.Calibration
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.FSharp.Core;

    using Unit = Microsoft.FSharp.Core.Unit;

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class PixelCoordinate : IEquatable<PixelCoordinate>, IStructuralEquatable, IComparable<PixelCoordinate>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Shared instance handed out by OutOfBounds; IsOutOfBounds and the comparisons test the
        /// runtime type rather than reference identity, so they do not depend on this being the
        /// only instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly PixelCoordinate _unique_OutOfBounds = new PixelCoordinate._OutOfBounds();
        /// <summary>
        /// The internal constructor keeps derived cases inside this assembly, and DynamicDependency
        /// keeps the listed members from being trimmed away.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (PixelCoordinate))]
        [DebuggerNonUserCode]
        internal PixelCoordinate()
        {
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static PixelCoordinate OutOfBounds
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            get
            {
                return PixelCoordinate._unique_OutOfBounds;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOutOfBounds
        {
            [DebuggerNonUserCode] get
            {
                return this is PixelCoordinate._OutOfBounds;
            }
        }

        /// <summary>
        /// Each call allocates a new Valid object; unlike the out-of-bounds case, nothing is
        /// shared, so equal coordinates are equal by Equals but not by reference.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static PixelCoordinate NewValid(ValidPixelCoordinate item)
        {
            return new PixelCoordinate.Valid(item);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsValid
        {
            [DebuggerNonUserCode] get
            {
                return this is PixelCoordinate.Valid;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode] get
            {
                // These values match the UnionCase indices on OutOfBounds (0) and NewValid (1),
                // and CompareTo relies on this numbering for ordering.
                if (this is PixelCoordinate.Valid)
                    return 1;
                return 0;
            }
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PixelCoordinate, string>>(new PrintfFormat<FSharpFunc<PixelCoordinate, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PixelCoordinate, string>>(new PrintfFormat<FSharpFunc<PixelCoordinate, string>, Unit, string, string, PixelCoordinate>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Null sorts before any non-null value, and two nulls compare equal.
        /// </summary>
        public int CompareTo(PixelCoordinate obj)
        {
            if (this == null)
                return obj != null ? -1 : 0;
            if (obj == null)
                return 1;
            int thisTag = this is PixelCoordinate.Valid ? 1 : 0;
            int objTag = obj is PixelCoordinate.Valid ? 1 : 0;
            // Out-of-bounds sorts before Valid, for example OutOfBounds.CompareTo(a Valid) gives 0
            // - 1 = -1 and the reverse gives 1.
            if (thisTag != objTag)
                return thisTag - objTag;
            // Reached only when both tags match, so two out-of-bounds values compare equal here.
            if (!(this is PixelCoordinate.Valid))
                return 0;
            // Both are Valid, so the order is that of the wrapped items under F#'s generic
            // comparer.
            return ((PixelCoordinate.Valid)this).item.CompareTo(((PixelCoordinate.Valid)obj).item, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an object of any other type, while null
            // casts to null and then compares as 1.
            return this.CompareTo((PixelCoordinate)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // Same rules as the typed overload, but the supplied comparer is passed down to the
            // wrapped items instead of the generic one.
            PixelCoordinate pixelCoordinate = (PixelCoordinate)obj;
            if (this == null)
                return pixelCoordinate != null ? -1 : 0;
            if (pixelCoordinate == null)
                return 1;
            int thisTag = this is PixelCoordinate.Valid ? 1 : 0;
            int objTag = pixelCoordinate is PixelCoordinate.Valid ? 1 : 0;
            if (thisTag != objTag)
                return thisTag - objTag;
            if (!(this is PixelCoordinate.Valid))
                return 0;
            return ((PixelCoordinate.Valid)this).item.CompareTo(((PixelCoordinate.Valid)pixelCoordinate).item, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
          if (this != null)
          {
                int hash = 0;
                PixelCoordinate.Valid thisValid;

            if (this is PixelCoordinate.Valid)
            {
                thisValid = (PixelCoordinate.Valid)this;

                // Trace with seed 1: (1 << 6) + (1 >> 2) is 64 + 0 = 64, so the result is
                // -1640531527 + itemHash + 64, wrapping on overflow in the default unchecked
                // context.
                hash = 1;
                hash = -1640531527 + (thisValid.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));

                return hash;
            }

            // Reached only for the out-of-bounds case, where the test is false, so every
            // out-of-bounds value hashes to 0.
            return (this is PixelCoordinate.Valid ? 1 : 0);
          }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Hashes the wrapped item with F#'s generic equality comparer by routing through the
            // comparer overload.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
          if (this != null)
          {
            PixelCoordinate pixelCoordinate = obj as PixelCoordinate;

            if (pixelCoordinate != null)
            {
              // Values with different tags are never equal, so an out-of-bounds value never equals
              // a Valid one.
              if ((this is PixelCoordinate.Valid ? 1 : 0) != (pixelCoordinate is PixelCoordinate.Valid ? 1 : 0))
                return false;

                // Two out-of-bounds values are equal; two Valid values are equal when their items
                // are equal under the supplied comparer.
                return !(this is PixelCoordinate.Valid) ? true : ((PixelCoordinate.Valid)this).item.Equals(((PixelCoordinate.Valid)pixelCoordinate).item, comp);
            }
              
            return false;
          }
            
            // Only reached when this is null, so null equals only null.
            return !(obj != null);
        }

        public bool Equals(PixelCoordinate obj)
        {
            if (this == null)
                return obj == null;
            if (obj == null)
                return false;
            if ((this is PixelCoordinate.Valid ? 1 : 0) != (obj is PixelCoordinate.Valid ? 1 : 0))
                return false;
            // Unlike the comparer overload, this uses the item's own single-argument Equals.
            return !(this is PixelCoordinate.Valid) ? true : ((PixelCoordinate.Valid)this).item.Equals(((PixelCoordinate.Valid)obj).item);
        }

        public sealed override bool Equals(object obj)
        {
            // A null argument or one of another type yields false; the method is sealed so the
            // cases cannot redefine equality.
            PixelCoordinate pixelCoordinate = obj as PixelCoordinate;
            if (pixelCoordinate != null)
                return this.Equals(pixelCoordinate);
            return false;
        }

        /// <summary>
        /// Data-free case with no public constructor; instances are obtained through the shared
        /// OutOfBounds property.
        /// </summary>
        [Serializable]
        [DebuggerTypeProxy(typeof (OutOfBoundsDebugView))]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class _OutOfBounds : PixelCoordinate
        {
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (PixelCoordinate))]
            [DebuggerNonUserCode]
            internal _OutOfBounds()
            {
            }
        }

        [Serializable]
        [DebuggerTypeProxy(typeof (ValidDebugView))]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Valid : PixelCoordinate
        {
            /// <summary>
            /// The comparison, equality, hashing and debug-view code read this field directly
            /// rather than through Item.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly ValidPixelCoordinate item;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (PixelCoordinate))]
            [DebuggerNonUserCode]
            internal Valid(ValidPixelCoordinate item)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public ValidPixelCoordinate Item
            {
                [DebuggerNonUserCode] get
                {
                    return this.item;
                }
            }
        }

        /// <summary>
        /// Shown by the debugger in place of an out-of-bounds object through DebuggerTypeProxy.
        /// </summary>
        [SpecialName]
        internal class OutOfBoundsDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal PixelCoordinate._OutOfBounds _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (PixelCoordinate))]
            [DebuggerNonUserCode]
            public OutOfBoundsDebugView(PixelCoordinate._OutOfBounds obj)
            {
                this._obj = obj;
            }
        }

        /// <summary>
        /// Shown by the debugger in place of a Valid object, exposing only the wrapped item.
        /// </summary>
        [SpecialName]
        internal class ValidDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal PixelCoordinate.Valid _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (PixelCoordinate))]
            [DebuggerNonUserCode]
            public ValidDebugView(PixelCoordinate.Valid obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public ValidPixelCoordinate Item
            {
                [DebuggerNonUserCode] get
                {
                    return this._obj.item;
                }
            }
        }
    }
}
