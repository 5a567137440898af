/*
 * Defines the messages sent to a mailbox agent that holds a priority queue. There are four cases,
 * and each is a subclass of SharedPQImpMsg<a> marked by an integer tag. TryTake and AskLength each
 * carry a reply channel typed to send an optional item or an int back to the sender. Put carries
 * an item with a double priority, and End carries nothing and is one shared instance. All
 * constructors are internal, so messages are built only through the static New* methods and the
 * End property. Equality and hashing switch on the tag first and then compare or mix that case's
 * fields.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;


namespace PointsLib.DataStructures
{
    /// <summary>
    /// Base type of the four message cases. Code that receives a message tells the cases apart with
    /// Tag or the Is* properties, then reads fields from the matching subclass.
    /// </summary>
    [System.Serializable, System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}"), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), CompilationMapping(SourceConstructFlags.SumType)]
    public class SharedPQImpMsg<a> : IEquatable<SharedPQImpMsg<a>>, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// The single End instance, created once for each closed type a, with tag 3. Every End
        /// message for a given a is this same object.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly SharedPQImpMsg<a> _unique_End = new SharedPQImpMsg<a>(3);
        /// <summary>
        /// Stores the case tag. TryTake passes 0, Put passes 1 and AskLength passes 2 through
        /// base(...), and End uses 3. The casts in GetHashCode and Equals depend on the tag always
        /// matching the subclass.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SharedPQImpMsg<>))]
        [System.Diagnostics.DebuggerNonUserCode]
        internal SharedPQImpMsg(int _tag) 
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Case discriminator read by the Is* properties, Tag and every switch below. It is
        /// readonly, so a message cannot change case after it is created.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Wraps a channel on which the receiver can send back Some item or None. The result is
        /// typed as the base class, so callers test IsTryTake or Tag rather than the subclass.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static SharedPQImpMsg<a> NewTryTake(FSharpAsyncReplyChannel<FSharpOption<a>> item)
        {
            return new SharedPQImpMsg<a>.TryTake(item);
        }
        [System.Diagnostics.DebuggerNonUserCode, System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsTryTake
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _tag == 0;
            }
        }
        /// <summary>
        /// Stores the value and its priority as given. No range check is made here, so negative,
        /// infinite or NaN priorities are accepted.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static SharedPQImpMsg<a> NewPut(a item1, double item2)
        {
            return new SharedPQImpMsg<a>.Put(item1, item2);
        }
        [System.Diagnostics.DebuggerNonUserCode, System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsPut
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _tag == 1;
            }
        }
        /// <summary>
        /// Wraps a channel on which the receiver sends back an int count.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static SharedPQImpMsg<a> NewAskLength(FSharpAsyncReplyChannel<int> item)
        {
            return new SharedPQImpMsg<a>.AskLength(item);
        }
        [System.Diagnostics.DebuggerNonUserCode, System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsAskLength
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _tag == 2;
            }
        }
        /// <summary>
        /// Returns the shared singleton instead of allocating, so any two End values of the same a
        /// are the same reference and also Equal.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode, System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public static SharedPQImpMsg<a> End
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            get { return _unique_End; }
        }
        [System.Diagnostics.DebuggerNonUserCode, System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsEnd
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _tag == 3;
            }
        }
        /// <summary>
        /// Raw discriminator: 0 is TryTake, 1 is Put, 2 is AskLength and 3 is End.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode, System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Tag
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }
        /// <summary>
        /// Called by the DebuggerDisplay attributes on this class and its subclasses. F# structured
        /// printing with %+A and width/precision flags shows the case name and its fields.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName, System.Diagnostics.DebuggerNonUserCode]
            internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SharedPQImpMsg<a>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Same F# %+A structured formatting as the debugger text, without the width and precision
        /// flags.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SharedPQImpMsg<a>, string>, Unit, string, string, SharedPQImpMsg<a>>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Starts from a seed equal to the case tag and mixes in each field with the step h' = C +
        /// fieldHash + (h &lt;&lt; 6) + (h &gt;&gt; 2), where C is the constant written below.
        /// Fields are hashed through comp, so a different comparer can change the result.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            var _this = this;
            if (_this == null)
                return 0;
            else
            {
                switch (_this.Tag)
                {
                    case 0:
                        {
                            var thisTake = ((TryTake)_this);
                            // With seed 0, (0 << 6) + (0 >> 2) = 0, so a TryTake hash is just the
                            // constant plus the channel's hash.
                            int hash = 0;
                            return (-1640531527 + (GenericHashWithComparerIntrinsic(comp, thisTake.item) + ((hash << 6) + (hash >> 2)))) | 0;
                        }
                    case 1:
                        {
                            var thisPut = ((Put)_this);
                            // With seed 1, the shift term is 64 + 0 = 64. The priority is mixed
                            // first as C + hash(item2) + 64, and that intermediate then seeds the
                            // mix of the value. Swapping these two steps would change every Put
                            // hash.
                            int hash = 1;
                            int priorityHash = (-1640531527 + (GenericHashWithComparerIntrinsic(comp, thisPut.item2) + ((hash << 6) + (hash >> 2)))) | 0;
                            return (-1640531527 + (GenericHashWithComparerIntrinsic(comp, thisPut.item1) + ((priorityHash << 6) + (priorityHash >> 2)))) | 0;
                        }
                    case 2:
                        {
                            var thisAsk = ((AskLength)_this);
                            // With seed 2, the shift term is (2 << 6) + (2 >> 2) = 128 + 0 = 128,
                            // which is added to the constant and the channel's hash.
                            int hash = 2;
                            return (-1640531527 + (GenericHashWithComparerIntrinsic(comp, thisAsk.item) + ((hash << 6) + (hash >> 2)))) | 0;
                        }
                    // End is the remaining case and has no fields, so its hash is its tag, 3.
                    default:
                        return _tag;
                }
            }
        }
        /// <summary>
        /// Delegates to the comparer overload with F#'s generic equality comparer, so fields are
        /// hashed by F# structural rules.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Structural equality reached through IStructuralEquatable, with fields compared through
        /// comp.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            var _this = this;
            if (_this == null)
                return obj == null;
            else
            {
                // A null obj, or one that is not a SharedPQImpMsg<a>, fails the as-cast and is
                // reported unequal.
                var objTyped = obj as SharedPQImpMsg<a>;
                if (objTyped == null)
                    return false;
                else
                {
                    var other = objTyped;
                    // Tags are compared first, so the casts below always target the same subclass
                    // for both sides.
                    if (!Operators.Equals(_this._tag, other._tag))
                        return false;
                    else
                    {
                        switch (_this.Tag)
                        {
                            case 0:
                                {
                                    var thisTake = ((TryTake)_this);
                                    var otherTake = ((TryTake)other);
                                    return GenericEqualityWithComparerIntrinsic(comp, thisTake.item, otherTake.item);
                                }
                            // The value is compared through comp first. The priority is then
                            // compared with plain ==, so two Put messages whose priorities are
                            // both NaN are unequal on this path but equal under
                            // Equals(SharedPQImpMsg<a>).
                            case 1:
                                {
                                    var thisPut = ((Put)_this);
                                    var otherPut = ((Put)other);
                                    if (!GenericEqualityWithComparerIntrinsic(comp, thisPut.item1, otherPut.item1))
                                        return false;
                                    else
                                        return thisPut.item2 == otherPut.item2;
                                }
                            case 2:
                                {
                                    var thisAsk = ((AskLength)_this);
                                    var otherAsk = ((AskLength)other);
                                    return GenericEqualityWithComparerIntrinsic(comp, thisAsk.item, otherAsk.item);
                                }
                            // End carries no data, so matching tags are enough for equality.
                            default:
                                return true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same case-by-case comparison as the comparer overload, except fields use F#
        /// equality-relation semantics. A null argument is unequal.
        /// </summary>
        public bool Equals(SharedPQImpMsg<a> obj)
        {
            var _this = this;
            if (_this == null)
                return obj == null;
            else
            {
                if (obj == null)
                    return false;
                else
                {
                    var other = obj;
                    // Checking the tag first keeps the casts below valid, since equal tags mean
                    // the same subclass.
                    if (!Operators.Equals(_this._tag, other._tag))
                        return false;
                    else
                    {
                        switch (_this.Tag)
                        {
                            case 0:
                                {
                                    var thisTake = ((TryTake)_this);
                                    var otherTake = ((TryTake)other);
                                    return GenericEqualityERIntrinsic(thisTake.item, otherTake.item);
                                }
                            // Equal priorities match, and so do two NaN priorities, so Put(x, NaN)
                            // equals another Put(x, NaN). Since == treats 0.0 and -0.0 as equal,
                            // those two priorities also match.
                            case 1:
                                {
                                    var thisPut = ((Put)_this);
                                    var otherPut = ((Put)other);
                                    if (!GenericEqualityERIntrinsic(thisPut.item1, otherPut.item1))
                                        return false;
                                    else
                                        return (thisPut.item2 == otherPut.item2) || (double.IsNaN(thisPut.item2) && double.IsNaN(otherPut.item2));
                                }
                            case 2:
                                {
                                    var thisAsk = ((AskLength)_this);
                                    var otherAsk = ((AskLength)other);
                                    return GenericEqualityERIntrinsic(thisAsk.item, otherAsk.item);
                                }
                            default:
                                return true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// An object that is not a SharedPQImpMsg&lt;a&gt;, including null, is unequal. Otherwise
        /// the typed overload decides, so NaN priorities compare equal on this path.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var objTyped = obj as SharedPQImpMsg<a>;
            if (objTyped != null)
                return Equals(objTyped);
            else
                return false;
        }
        /// <summary>
        /// Case 0: holds the reply channel for a request to take one item.
        /// </summary>
        [Serializable, System.Runtime.CompilerServices.SpecialName, System.Diagnostics.DebuggerTypeProxy(typeof(
            SharedPQImpMsg<>.TryTakeDebugView)), System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class TryTake : SharedPQImpMsg<a>
        {
            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SharedPQImpMsg<>))]
            [System.Diagnostics.DebuggerNonUserCode]
            internal TryTake(FSharpAsyncReplyChannel<FSharpOption<a>> item) : base(0)
            {
                this.item = item;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpAsyncReplyChannel<FSharpOption<a>> item;
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            public FSharpAsyncReplyChannel<FSharpOption<a>> Item
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }
        /// <summary>
        /// Case 1: Item1 is the value and Item2 is its priority, both fixed at construction.
        /// </summary>
        [Serializable, System.Runtime.CompilerServices.SpecialName, System.Diagnostics.DebuggerTypeProxy(typeof(
            SharedPQImpMsg<>.PutDebugView)), System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Put : SharedPQImpMsg<a>
        {
            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SharedPQImpMsg<>))]
            [System.Diagnostics.DebuggerNonUserCode]
            internal Put(a item1, double item2) : base(1)
            {
                this.item1 = item1;
                this.item2 = item2;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly a item1;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly double item2;
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            public a Item1
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [System.Diagnostics.DebuggerNonUserCode]
            public double Item2
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return item2;
                }
            }
        }
        /// <summary>
        /// Case 2: holds the reply channel on which a count is returned.
        /// </summary>
        [Serializable, System.Runtime.CompilerServices.SpecialName, System.Diagnostics.DebuggerTypeProxy(typeof(
            SharedPQImpMsg<>.AskLengthDebugView)), System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AskLength : SharedPQImpMsg<a>
        {
            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SharedPQImpMsg<>))]
            [System.Diagnostics.DebuggerNonUserCode]
            internal AskLength(FSharpAsyncReplyChannel<int> item) : base(2)
            {
                this.item = item;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly FSharpAsyncReplyChannel<int> item;
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            public FSharpAsyncReplyChannel<int> Item
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }
        /// <summary>
        /// Debugger proxy named in TryTake's DebuggerTypeProxy attribute. It shows the channel as a
        /// property while the raw field stays hidden from the debugger.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class TryTakeDebugView
        {
            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SharedPQImpMsg<>))]
            [System.Diagnostics.DebuggerNonUserCode]
            public TryTakeDebugView(TryTake obj)
            { _obj = obj; }
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal SharedPQImpMsg<a>.TryTake _obj;
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            public FSharpAsyncReplyChannel<FSharpOption<a>> Item
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }
        /// <summary>
        /// Debugger proxy for Put that shows the value and priority as two properties.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class PutDebugView
        {
            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SharedPQImpMsg<>))]
            [System.Diagnostics.DebuggerNonUserCode]
            public PutDebugView(Put obj)
            { _obj = obj; }
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal SharedPQImpMsg<a>.Put _obj;
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            public a Item1
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _obj.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [System.Diagnostics.DebuggerNonUserCode]
            public double Item2
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _obj.item2;
                }
            }
        }
        /// <summary>
        /// Debugger proxy for AskLength that shows its reply channel.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class AskLengthDebugView
        {
            [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SharedPQImpMsg<>))]
            [System.Diagnostics.DebuggerNonUserCode]
            public AskLengthDebugView(AskLength obj)
            { _obj = obj; }
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal SharedPQImpMsg<a>.AskLength _obj;
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            public FSharpAsyncReplyChannel<int> Item
            {
                [System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }
    }
}
