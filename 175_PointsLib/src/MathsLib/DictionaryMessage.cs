/*
 * Defines the messages posted to DictionaryMailBox's processor as a closed union of three cases:
 * Die with no fields, AskValue carrying a key and a reply channel, and SetValue carrying a key and
 * a value. Constructors are internal, so outside code builds cases through the static Die property
 * and the NewAskValue and NewSetValue factories. Tag and the Is properties let a receiver tell the
 * cases apart by runtime type, with no stored tag field. Equality and hashing are structural: two
 * messages match only when they are the same case and their fields compare equal, key first.
 * Debugger proxy classes re-expose each case's fields for display.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;


namespace MathsLib;

[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract class DictionaryMessage<a, b> : IEquatable<DictionaryMessage<a, b>>, IStructuralEquatable
{
    /// <summary>
    /// Die is case index 0 and carries no fields; the Die property always hands out the one
    /// instance held in _unique_Die.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(DictionaryMessage<,>.DieDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    internal class _Die : DictionaryMessage<a, b>
    {
        internal _Die() : base()
        {
        }
    }

    /// <summary>
    /// AskValue is case index 1: a key plus the channel the processor uses to answer with Some
    /// value or None.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(DictionaryMessage<,>.AskValueDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public class AskValue : DictionaryMessage<a, b>
    {
        /// <summary>
        /// The key being looked up; it is read-only, so a message cannot change after it has been
        /// queued.
        /// </summary>
        [CompilerGenerated]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly a item1;

        [CompilerGenerated]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpAsyncReplyChannel<FSharpOption<b>> item2;

        /// <summary>
        /// Internal, so code outside the assembly goes through NewAskValue and the set of cases
        /// stays closed.
        /// </summary>
        internal AskValue(a item1, FSharpAsyncReplyChannel<FSharpOption<b>> item2)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public a Item1
        {
            [DebuggerNonUserCode]
            get
            {
                return item1;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        public FSharpAsyncReplyChannel<FSharpOption<b>> Item2
        {
            [DebuggerNonUserCode]
            get
            {
                return item2;
            }
        }
    }

    /// <summary>
    /// SetValue is case index 2: a key and the value to store under it. DictionaryMailBox.SetValue
    /// posts it without waiting for any reply.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof(DictionaryMessage<,>.SetValueDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public class SetValue : DictionaryMessage<a, b>
    {
        [CompilerGenerated]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly a item1;

        [CompilerGenerated]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly b item2;
        internal SetValue(a item1, b item2)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        public a Item1
        {
            [DebuggerNonUserCode]
            get
            {
                return item1;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
        public b Item2
        {
            [DebuggerNonUserCode]
            get
            {
                return item2;
            }
        }
    }

    /// <summary>
    /// The debugger proxies hold the case object and show its fields as Item1 and Item2 in place of
    /// the hidden backing fields; Die has no fields to show.
    /// </summary>
    internal class DieDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal _Die _obj;

        [DebuggerNonUserCode]
        public DieDebugView(_Die obj)
        {
            _obj = obj;
        }
    }

    internal class AskValueDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal AskValue _obj;

        [DebuggerNonUserCode]
        public AskValueDebugView(AskValue obj)
        {
            _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public a Item1
        {
            [DebuggerNonUserCode]
            get
            {
                return _obj.item1;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        public FSharpAsyncReplyChannel<FSharpOption<b>> Item2
        {
            [DebuggerNonUserCode]
            get
            {
                return _obj.item2;
            }
        }
    }

    internal class SetValueDebugView
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SetValue _obj;

        [DebuggerNonUserCode]
        public SetValueDebugView(SetValue obj)
        {
            _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        public a Item1
        {
            [DebuggerNonUserCode]
            get
            {
                return _obj.item1;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
        public b Item2
        {
            [DebuggerNonUserCode]
            get
            {
                return _obj.item2;
            }
        }
    }

    /// <summary>
    /// Created once per closed generic type, so every Die for the same a and b is the same object.
    /// </summary>
    [CompilerGenerated]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly DictionaryMessage<a, b> _unique_Die = new _Die();
    /// <summary>
    /// The DynamicDependency keeps fields, nested types and properties from being trimmed away,
    /// because the reflection-based printing and the debugger views read them.
    /// </summary>
    [DebuggerNonUserCode]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DictionaryMessage<, >))]
    internal DictionaryMessage()
    {
    }

    /// <summary>
    /// Returns the shared instance rather than allocating, so DictionaryMailBox.Die can post it any
    /// number of times at no cost.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static DictionaryMessage<a, b> Die => _unique_Die;

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsDie
    {
        [DebuggerNonUserCode]
        get
        {
            return this is _Die;
        }
    }

    /// <summary>
    /// Public way to build an AskValue around a caller-supplied reply channel.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static DictionaryMessage<a, b> NewAskValue(a item1, FSharpAsyncReplyChannel<FSharpOption<b>> item2)
    {
        return new AskValue(item1, item2);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsAskValue
    {
        [DebuggerNonUserCode]
        get
        {
            return this is AskValue;
        }
    }

    /// <summary>
    /// Builds the SetValue message that DictionaryMailBox.SetValue posts.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static DictionaryMessage<a, b> NewSetValue(a item1, b item2)
    {
        return new SetValue(item1, item2);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsSetValue
    {
        [DebuggerNonUserCode]
        get
        {
            return this is SetValue;
        }
    }

    /// <summary>
    /// Tag is derived from the runtime type: SetValue gives 2, AskValue gives 1 and everything else
    /// (Die) gives 0. These match the case indices in the mapping attributes.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public int Tag
    {
        [DebuggerNonUserCode]
        get
        {
            if (this is SetValue)
            {
                return 2;
            }
            if (this is AskValue)
            {
                return 1;
            }
            return 0;
        }
    }

    [DebuggerNonUserCode]
    [SpecialName]
    internal object __DebugDisplay()
    {
        // Backs the DebuggerDisplay attributes and renders the message through F# structured %A
        // printing with this format string's flags.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<DictionaryMessage<a, b>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
        // Uses the same structured %A printing, so the text names the case and includes its
        // fields.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<DictionaryMessage<a, b>, string>, Unit, string, string, DictionaryMessage<a, b>>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Hash mixes the case number first and then the fields, each step as 0x9E3779B9 plus field
    /// hash plus (hash &lt;&lt; 6) plus (hash &gt;&gt; 2), in int arithmetic that wraps on overflow.
    /// Die hashes to 0.
    /// </summary>
    public int GetHashCode([SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "Pass through")] IEqualityComparer comp)
    {
        if (this != null)
        {
            int hash = 0;
            if (this is AskValue)
            {
                AskValue thisAsk = (AskValue)this;
                hash = 1;
                // Worked example for AskValue: hash starts at 1 and the shift terms give 64 + 0,
                // so this step is -1640531527 + hash(reply channel) + 64. The key is mixed in
                // next, which means the second field enters before the key.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, thisAsk.item2) + ((hash << 6) + (hash >> 2)));
                a key = thisAsk.item1;
                return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, key) + ((hash << 6) + (hash >> 2)));
            }
            if (this is SetValue)
            {
                SetValue thisSet = (SetValue)this;
                hash = 2;
                b value = thisSet.item2;
                // SetValue follows the same pattern starting from 2, giving -1640531527 +
                // hash(value) + 128 (2<<6 = 128, 2>>2 = 0); the key is then mixed over that
                // result.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, value) + ((hash << 6) + (hash >> 2)));
                a key = thisSet.item1;
                return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, key) + ((hash << 6) + (hash >> 2)));
            }
            if (this is SetValue)
            {
                return 2;
            }
            if (this is AskValue)
            {
                return 1;
            }
            return 0;
        }
        return 0;
    }

    [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "Pass through")]
    public sealed override int GetHashCode()
    {
        // Hashes with F#'s generic equality comparer, so messages that the comparer-based Equals
        // calls equal also get equal hashes.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Comparer-based equality for IStructuralEquatable: the cases must match, then the keys and
    /// then the second fields are compared with comp. A key mismatch returns false before the
    /// second comparison runs.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "Pass through")]
    public bool Equals(object obj, [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "Pass through")] IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj is DictionaryMessage<a, b> objMessage)
            {
                // The tags are recomputed with type checks here rather than through Tag, using the
                // same numbers: 1 for AskValue, 2 for SetValue and 0 for Die.
                int thisTag;
                if (this is not AskValue)
                {
                    thisTag = ((this is SetValue) ? 2 : 0);
                }
                else
                {
                    thisTag = 1;
                }
                int objTag;
                if (objMessage is not AskValue)
                {
                    objTag = ((objMessage is SetValue) ? 2 : 0);
                }
                else
                {
                    objTag = 1;
                }
                // Different cases are never equal, even when their fields match; for example, an
                // AskValue and a SetValue with the same key compare false.
                if (thisTag == objTag)
                {
                    if (this is AskValue)
                    {
                        AskValue thisAsk = (AskValue)this;
                        // These casts cannot fail, because equal tags mean both sides are the same
                        // case.
                        AskValue objAsk = (AskValue)objMessage;
                        a thisKey = thisAsk.item1;
                        a objKey = objAsk.item1;
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisKey, objKey))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisAsk.item2, objAsk.item2);
                        }
                        return false;
                    }
                    if (this is SetValue)
                    {
                        SetValue thisSet = (SetValue)this;
                        SetValue objSet = (SetValue)objMessage;
                        a thisKey = thisSet.item1;
                        a objKey = objSet.item1;
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisKey, objKey))
                        {
                            b thisValue = thisSet.item2;
                            b objValue = objSet.item2;
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisValue, objValue);
                        }
                        return false;
                    }
                    // Both sides are Die, which has no fields to compare.
                    return true;
                }
                return false;
            }
            // Any object that is not a DictionaryMessage of the same a and b, including null,
            // compares unequal.
            return false;
        }
        return obj == null;
    }

    /// <summary>
    /// Typed equality behind IEquatable. It has the same shape as the comparer overload but uses
    /// the ER form of F# generic equality, which treats NaN as equal to itself.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "Pass through")]
    public bool Equals(DictionaryMessage<a, b> obj)
    {
        if (this != null)
        {
            // A null argument is unequal to any message.
            if (obj != null)
            {
                int thisTag;
                if (this is not AskValue)
                {
                    thisTag = (this is SetValue) ? 2 : 0;
                }
                else
                {
                    thisTag = 1;
                }
                int objTag;
                if (obj is not AskValue)
                {
                    objTag = (obj is SetValue) ? 2 : 0;
                }
                else
                {
                    objTag = 1;
                }
                if (thisTag == objTag)
                {
                    if (this is AskValue)
                    {
                        AskValue thisAsk = (AskValue)this;
                        AskValue objAsk = (AskValue)obj;
                        a thisKey = thisAsk.item1;
                        a objKey = objAsk.item1;
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisKey, objKey))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisAsk.item2, objAsk.item2);
                        }
                        return false;
                    }
                    if (this is SetValue)
                    {
                        SetValue thisSet = (SetValue)this;
                        SetValue objSet = (SetValue)obj;
                        a thisKey = thisSet.item1;
                        a objKey = objSet.item1;
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisKey, objKey))
                        {
                            b thisValue = thisSet.item2;
                            b objValue = objSet.item2;
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisValue, objValue);
                        }
                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }
        return obj == null;
    }

    /// <summary>
    /// Sealed, so no case class can override it and drift apart from GetHashCode. It delegates to
    /// the typed overload after a type check.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "Pass through")]
    public sealed override bool Equals(object obj)
    {
        if (obj is DictionaryMessage<a, b> dictionaryMessage)
        {
            return Equals(dictionaryMessage);
        }
        return false;
    }
}
