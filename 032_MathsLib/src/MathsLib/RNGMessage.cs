/*
 * Defines a closed set of five request messages, each built by a static New factory that creates a
 * nested case class and passes its fixed tag (0 to 4) to the shared base constructor. Four cases
 * carry an FSharpAsyncReplyChannel through which whoever handles the message sends back an int or
 * a double; NextBytes carries a byte array instead. Callers test the case with Tag or an Is
 * property, then cast to the case class to read its Item fields. Equality and hashing go through
 * RngAgentSupport, and nested proxy classes give the debugger a view of the hidden fields.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using M = Microsoft.FSharp.Core.ExtraTopLevelOperators;
using MathNet.Numerics.LinearAlgebra.Double;
using LocalisationLib;
using MathsLib;
using Adapters;


namespace MathsLib
{
  /// <summary>
  /// Base of the five cases. Its constructor is internal, so only types in this assembly, such as
  /// the nested case classes, can derive from it.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public abstract class RNGMessage : IEquatable<RNGMessage>, IStructuralEquatable
  {
    /// <summary>
    /// Case number fixed at construction: 0 Next, 1 NextLessThan, 2 NextBetween, 3 NextDouble, 4
    /// NextBytes. Every Is property and the equality check read it, so each case's value must match
    /// the UnionCase index on its factory.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// DynamicDependency keeps the listed fields, properties and nested types of RNGMessage from
    /// being trimmed away, so reflection-based %A formatting can still find them.
    /// </summary>
    [DebuggerNonUserCode]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (RNGMessage))]
    internal RNGMessage(int _tag) => this._tag = _tag;

    /// <summary>
    /// The reply channel is stored as given. The handler answers by calling Reply on it, and a
    /// sender waiting on that channel then receives the int.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static RNGMessage NewNext(FSharpAsyncReplyChannel<int> item) => new RNGMessage.Next(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsNext => this.Tag == 0;

    /// <summary>
    /// Item1 is the integer argument. For example, NewNextLessThan(10, ch) yields a NextLessThan
    /// with Tag 1, Item1 10 and Item2 ch. No range check is made here.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static RNGMessage NewNextLessThan(int item1, FSharpAsyncReplyChannel<int> item2) => new RNGMessage.NextLessThan(item1, item2);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsNextLessThan => this.Tag == 1;

    /// <summary>
    /// Both integers are stored unchecked and in the given order. NewNextBetween(1, 6, ch) gives
    /// Tag 2 with Item1 1 and Item2 6, so swapping the arguments changes the request without
    /// raising any error here.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static RNGMessage NewNextBetween(
      int item1,
      int item2,
      FSharpAsyncReplyChannel<int> item3)
    {
      return new RNGMessage.NextBetween(item1, item2, item3);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsNextBetween => this.Tag == 2;

    /// <summary>
    /// Unlike the other replying cases, this channel carries a double, so the sender's wait
    /// resolves to a double.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
    public static RNGMessage NewNextDouble(FSharpAsyncReplyChannel<double> item) => new RNGMessage.NextDouble(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsNextDouble => this.Tag == 3;

    /// <summary>
    /// There is no reply channel. The array is kept by reference, not copied, so anything the
    /// handler writes into it is seen by a caller that still holds the same array. A null array is
    /// accepted.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
    public static RNGMessage NewNextBytes(byte[] item) => new RNGMessage.NextBytes(item);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsNextBytes => this.Tag == 4;

    /// <summary>
    /// Callers should switch on Tag before casting to a case class, because casting a message to
    /// the wrong case class throws.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public int Tag => this._tag;

    /// <summary>
    /// Backs the DebuggerDisplay attribute. It formats the message with F# structured printing,
    /// which names the case and its fields.
    /// </summary>
    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() => M.PrintFormatToString<FSharpFunc<RNGMessage, string>>(new PrintfFormat<FSharpFunc<RNGMessage, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

    /// <summary>
    /// Uses the same structured %+A printing, so the text shows the case name followed by its field
    /// values.
    /// </summary>
    public override string ToString() => M.PrintFormatToString<FSharpFunc<RNGMessage, string>>(new PrintfFormat<FSharpFunc<RNGMessage, string>, Unit, string, string, RNGMessage>("%+A")).Invoke(this);

    /// <summary>
    /// Hashing with a caller-supplied comparer is computed by RngAgentSupport from this message.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
        return 0;
      return RngAgentSupport.HashRngMessage(comp, this, null);
    }

    /// <summary>
    /// Sealed, so the case classes can't override it. It uses F#'s generic equality comparer as the
    /// default.
    /// </summary>
    public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (this == null)
        return obj == null;
      // Messages of different cases are unequal straight away, so RngAgentSupport only ever
      // compares two messages with the same tag.
      if (!(obj is RNGMessage rngMessage) || this._tag != rngMessage._tag)
        return false;
      return RngAgentSupport.EqualRngMessages(this, rngMessage, comp, null);
    }

    /// <summary>
    /// Typed equality: a null argument is unequal to any instance, and otherwise RngAgentSupport
    /// decides.
    /// </summary>
    public bool Equals(RNGMessage obj)
    {
      if (this == null)
        return obj == null;
      if (obj == null)
        return false;
      return RngAgentSupport.EqualRngMessage(this, obj, null);
    }

    /// <summary>
    /// Any object that is not an RNGMessage, including null, gives false; otherwise the typed
    /// Equals decides.
    /// </summary>
    public sealed override bool Equals(object obj) => obj is RNGMessage && this.Equals((RNGMessage) obj);

    /// <summary>
    /// Tag 0 case; it holds only the int reply channel.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(RNGMessage.NextProxy))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Next : RNGMessage
    {
      /// <summary>
      /// Hidden from the debugger; NextProxy exposes it as Item instead.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpAsyncReplyChannel<int> item;

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (RNGMessage))]
      internal Next(FSharpAsyncReplyChannel<int> item)
        : base(0)
      {
        this.item = item;
      }

      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      public FSharpAsyncReplyChannel<int> Item => this.item;
    }

    /// <summary>
    /// Tag 1 case: one integer argument plus an int reply channel.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(RNGMessage.NextLessThanProxy))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class NextLessThan : RNGMessage
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int item1;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpAsyncReplyChannel<int> item2;

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (RNGMessage))]
      internal NextLessThan(int item1, FSharpAsyncReplyChannel<int> item2)
        : base(1)
      {
        this.item1 = item1;
        this.item2 = item2;
      }

      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      public int Item1 => this.item1;

      [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
      [DebuggerNonUserCode]
      public FSharpAsyncReplyChannel<int> Item2 => this.item2;
    }

    /// <summary>
    /// Tag 2 case: two integer arguments plus an int reply channel. The fields are readonly, so a
    /// message can't be changed after it is built.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(RNGMessage.NextBetweenProxy))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class NextBetween : RNGMessage
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int item1;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int item2;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpAsyncReplyChannel<int> item3;

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (RNGMessage))]
      internal NextBetween(int item1, int item2, FSharpAsyncReplyChannel<int> item3)
        : base(2)
      {
        this.item1 = item1;
        this.item2 = item2;
        this.item3 = item3;
      }

      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      [DebuggerNonUserCode]
      public int Item1 => this.item1;

      [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
      [DebuggerNonUserCode]
      public int Item2 => this.item2;

      [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
      [DebuggerNonUserCode]
      public FSharpAsyncReplyChannel<int> Item3 => this.item3;
    }

    /// <summary>
    /// Tag 3 case: only a double reply channel.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(RNGMessage.NextDoubleProxy))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class NextDouble : RNGMessage
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpAsyncReplyChannel<double> item;

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (RNGMessage))]
      internal NextDouble(FSharpAsyncReplyChannel<double> item)
        : base(3)
      {
        this.item = item;
      }

      [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
      [DebuggerNonUserCode]
      public FSharpAsyncReplyChannel<double> Item => this.item;
    }

    /// <summary>
    /// Tag 4 case: only a byte array, with no way to reply. The readonly field fixes which array is
    /// referenced, not the array's contents.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(RNGMessage.NextBytesProxy))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class NextBytes : RNGMessage
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly byte[] item;

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (RNGMessage))]
      internal NextBytes(byte[] item)
        : base(4)
      {
        this.item = item;
      }

      [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
      [DebuggerNonUserCode]
      public byte[] Item => this.item;
    }

    /// <summary>
    /// Debugger proxies: the debugger shows each proxy's public Item properties in place of the
    /// hidden fields of the case named in DebuggerTypeProxy.
    /// </summary>
    [SpecialName]
    internal class NextProxy
    {
      /// <summary>
      /// The case instance being shown. The proxy reads its internal fields directly, so what it
      /// shows always matches the message.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal RNGMessage.Next _obj;

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (RNGMessage))]
      public NextProxy(RNGMessage.Next obj) => this._obj = obj;

      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      public FSharpAsyncReplyChannel<int> Item => this._obj.item;
    }

    /// <summary>
    /// Shows Item1 and Item2 of a NextLessThan, in the same field order as the case class.
    /// </summary>
    [SpecialName]
    internal class NextLessThanProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal RNGMessage.NextLessThan _obj;

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (RNGMessage))]
      public NextLessThanProxy(RNGMessage.NextLessThan obj) => this._obj = obj;

      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      public int Item1 => this._obj.item1;

      [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
      [DebuggerNonUserCode]
      public FSharpAsyncReplyChannel<int> Item2 => this._obj.item2;
    }

    /// <summary>
    /// Shows the two integers and the reply channel of a NextBetween.
    /// </summary>
    [SpecialName]
    internal class NextBetweenProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal RNGMessage.NextBetween _obj;

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (RNGMessage))]
      public NextBetweenProxy(RNGMessage.NextBetween obj) => this._obj = obj;

      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      [DebuggerNonUserCode]
      public int Item1 => this._obj.item1;

      [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
      [DebuggerNonUserCode]
      public int Item2 => this._obj.item2;

      [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
      [DebuggerNonUserCode]
      public FSharpAsyncReplyChannel<int> Item3 => this._obj.item3;
    }

    /// <summary>
    /// Shows the double reply channel of a NextDouble.
    /// </summary>
    [SpecialName]
    internal class NextDoubleProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal RNGMessage.NextDouble _obj;

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (RNGMessage))]
      public NextDoubleProxy(RNGMessage.NextDouble obj) => this._obj = obj;

      [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
      [DebuggerNonUserCode]
      public FSharpAsyncReplyChannel<double> Item => this._obj.item;
    }

    /// <summary>
    /// Shows the array of a NextBytes. The debugger sees the same array the message holds, not a
    /// copy.
    /// </summary>
    [SpecialName]
    internal class NextBytesProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal RNGMessage.NextBytes _obj;

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (RNGMessage))]
      public NextBytesProxy(RNGMessage.NextBytes obj) => this._obj = obj;

      [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
      [DebuggerNonUserCode]
      public byte[] Item => this._obj.item;
    }
  }
}
