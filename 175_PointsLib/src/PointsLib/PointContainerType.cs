/*
 * Represents a point container as one of three cases: a point array, a hash set of points, or a
 * dictionary from IMonitorable keys to points. Each case is a nested subclass wrapping a single
 * readonly item. Tag numbers the cases, and the equality and hashing methods compare tags first
 * and then pass the wrapped items to FSharp.Core generic equality and hashing. Text output goes
 * through the F# %A printer, and each case has a debugger proxy that shows only its item.
 */
using System.Collections;
using Microsoft.FSharp.Core;

namespace PointsLib
{
    /// <summary>
    /// Instances come from the three New* factories; the switches below treat any instance that is
    /// neither PointHashSet nor DisplacedPointDictionary as a PointArray and cast it.
    /// </summary>
    [System.Serializable]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    internal abstract class PointContainerType<a> : System.IEquatable<PointContainerType<a>>, IStructuralEquatable
        where a : I3DCoordinate
    {
        internal PointContainerType()
        {
        }

        internal static PointContainerType<a> NewPointArray(a[] item)
        {
            return new global::PointsLib.PointContainerType<a>.PointArray(item);
        }

        /// <summary>
        /// The Is* checks are type tests, so they agree with Tag without any stored field.
        /// </summary>
        internal bool IsPointArray => this is PointArray;

        internal static PointContainerType<a> NewPointHashSet(System.Collections.Generic.HashSet<a> item)
        {
            return new global::PointsLib.PointContainerType<a>.PointHashSet(item);
        }

        internal bool IsPointHashSet => this is PointHashSet;

        internal static PointContainerType<a> NewDisplacedPointDictionary(System.Collections.Generic.IDictionary<global::PointsLib.Monitoring.IMonitorable, a> item)
        {
            return new global::PointsLib.PointContainerType<a>.DisplacedPointDictionary(item);
        }

        internal bool IsDisplacedPointDictionary => this is DisplacedPointDictionary;

        /// <summary>
        /// Computed from the runtime type on every call: PointArray is 0, PointHashSet 1,
        /// DisplacedPointDictionary 2, and any other subclass also falls to 0.
        /// </summary>
        internal int Tag
        {
            get
            {
                if (this is DisplacedPointDictionary)
                {
                    return 2;
                }
                if (this is PointHashSet)
                {
                    return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Called by the DebuggerDisplay attributes, whose nq specifier drops the quotes around the
        /// returned text; it formats this value through FSharp.Core's %A structured printer using
        /// the flags in the format string.
        /// </summary>
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PointContainerType<a>, string>>(
                new PrintfFormat<FSharpFunc<PointContainerType<a>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Uses the same F# printer as the debugger display, but with the %+A format.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PointContainerType<a>, string>>(
                new PrintfFormat<FSharpFunc<PointContainerType<a>, string>, Unit, string, string, PointContainerType<a>>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Hashes the wrapped item with the supplied comparer, then mixes in the case tag so that
        /// equal items in different cases are offset by different amounts.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int tag = Tag;
            int itemHash;
            switch (this)
            {
                case PointHashSet hashSet:
                    itemHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Generic.HashSet<a>>(comp, hashSet.item);
                    break;
                case DisplacedPointDictionary dictionary:
                    itemHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<System.Collections.Generic.IDictionary<global::PointsLib.Monitoring.IMonitorable, a>>(comp, dictionary.item);
                    break;
                default:
                    itemHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a[]>(comp, ((PointArray)this).item);
                    break;
            }
            // Worked example: tag 1 adds (1 << 6) + (1 >> 2) = 64 + 0 = 64, tag 2 adds 128 and tag
            // 0 adds nothing, on top of the fixed constant and the item hash; the sum wraps on
            // overflow in C#'s default unchecked context.
            return -1640531527 + (itemHash + ((tag << 6) + (tag >> 2)));
        }

        /// <summary>
        /// Sealed, so no case can override it; it delegates to the comparer overload using
        /// FSharp.Core's generic equality comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Returns false for null, for an object that is not a PointContainerType and for a
        /// different tag; a matching tag means other is the same case, so the casts of other below
        /// cannot fail.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            PointContainerType<a> other = obj as PointContainerType<a>;
            if (other == null || Tag != other.Tag)
            {
                return false;
            }
            switch (this)
            {
                case PointHashSet hashSet:
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Generic.HashSet<a>>(comp, hashSet.item, ((PointHashSet)other).item);
                case DisplacedPointDictionary dictionary:
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<System.Collections.Generic.IDictionary<global::PointsLib.Monitoring.IMonitorable, a>>(comp, dictionary.item, ((DisplacedPointDictionary)other).item);
                default:
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a[]>(comp, ((PointArray)this).item, ((PointArray)other).item);
            }
        }

        /// <summary>
        /// Typed equality without a caller comparer: it applies FSharp.Core generic equality to the
        /// two items, which for arrays compares element by element.
        /// </summary>
        public bool Equals(PointContainerType<a> obj)
        {
            if (obj == null || Tag != obj.Tag)
            {
                return false;
            }
            switch (this)
            {
                case PointHashSet hashSet:
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Generic.HashSet<a>>(hashSet.item, ((PointHashSet)obj).item);
                case DisplacedPointDictionary dictionary:
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<System.Collections.Generic.IDictionary<global::PointsLib.Monitoring.IMonitorable, a>>(dictionary.item, ((DisplacedPointDictionary)obj).item);
                default:
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<a[]>(((PointArray)this).item, ((PointArray)obj).item);
            }
        }

        /// <summary>
        /// Sealed; any other PointContainerType goes to the typed Equals, and anything else,
        /// including null, gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            PointContainerType<a> other = obj as PointContainerType<a>;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        /// <summary>
        /// Each case keeps the reference passed to its constructor in a readonly field; the array,
        /// set or dictionary is not copied, so changes made to it elsewhere show through Item and
        /// alter later equality and hash results.
        /// </summary>
        [System.Serializable]
        [System.Diagnostics.DebuggerTypeProxy(typeof(PointContainerType<>.PointArrayDebugView))]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class PointArray : PointContainerType<a>
        {
            internal readonly a[] item;

            internal PointArray(a[] item)
            {
                this.item = item;
            }

            internal a[] Item => item;
        }

        [System.Serializable]
        [System.Diagnostics.DebuggerTypeProxy(typeof(PointContainerType<>.PointHashSetDebugView))]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class PointHashSet : PointContainerType<a>
        {
            internal readonly System.Collections.Generic.HashSet<a> item;

            internal PointHashSet(System.Collections.Generic.HashSet<a> item)
            {
                this.item = item;
            }

            internal System.Collections.Generic.HashSet<a> Item => item;
        }

        [System.Serializable]
        [System.Diagnostics.DebuggerTypeProxy(typeof(PointContainerType<>.DisplacedPointDictionaryDebugView))]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class DisplacedPointDictionary : PointContainerType<a>
        {
            internal readonly System.Collections.Generic.IDictionary<global::PointsLib.Monitoring.IMonitorable, a> item;

            internal DisplacedPointDictionary(System.Collections.Generic.IDictionary<global::PointsLib.Monitoring.IMonitorable, a> item)
            {
                this.item = item;
            }

            internal System.Collections.Generic.IDictionary<global::PointsLib.Monitoring.IMonitorable, a> Item => item;
        }

        /// <summary>
        /// Debugger proxies named by the DebuggerTypeProxy attributes above; they replace the
        /// default debugger view of a case with its single Item property.
        /// </summary>
        internal class PointArrayDebugView
        {
            internal PointContainerType<a>.PointArray _obj;

            public PointArrayDebugView(PointContainerType<a>.PointArray obj)
            {
                _obj = obj;
            }

            public a[] Item => _obj.item;
        }

        internal class PointHashSetDebugView
        {
            internal PointContainerType<a>.PointHashSet _obj;

            public PointHashSetDebugView(PointContainerType<a>.PointHashSet obj)
            {
                _obj = obj;
            }

            public System.Collections.Generic.HashSet<a> Item => _obj.item;
        }

        internal class DisplacedPointDictionaryDebugView
        {
            internal PointContainerType<a>.DisplacedPointDictionary _obj;

            public DisplacedPointDictionaryDebugView(PointContainerType<a>.DisplacedPointDictionary obj)
            {
                _obj = obj;
            }

            public System.Collections.Generic.IDictionary<global::PointsLib.Monitoring.IMonitorable, a> Item => _obj.item;
        }
    }
}
