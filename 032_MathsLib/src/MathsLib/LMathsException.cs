/*
 * Defines an exception that carries one text value, exposed as Data0 and fixed at construction.
 * Message is built by F# %A formatting of the whole exception. Equality and hashing look only at
 * Data0, so two instances with the same text are equal whatever their stack traces or inner
 * exceptions.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib
{
  [Serializable, CompilationMapping(SourceConstructFlags.Exception)]
  public class LMathsException : Exception, IStructuralEquatable
  {
    /// <summary>
    /// Null when the parameterless constructor was used; string.Equals then treats two null texts
    /// as equal.
    /// </summary>
    internal string dataText;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Data0 { get { return this.dataText; } }

    public LMathsException(string data0) { this.dataText = data0; }

    public LMathsException() { }

    protected LMathsException(System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

    public override string Message
    {
      get
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LMathsException, string>>(
          new PrintfFormat<FSharpFunc<LMathsException, string>, Unit, string, string, LMathsException>("%+A")).
          Invoke(this);
      }
    }

    public virtual int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int hash = 0;
        string data = this.Data0;
        int dataHash = data == null ? 0 : data.GetHashCode();
        // hash is always 0, so the shift terms vanish and the hash is -1640531527 plus the hash of
        // the text. A null text hashes as 0, which gives -1640531527. The sum wraps silently in
        // unchecked arithmetic.
        return -1640531527 + (dataHash + ((hash << 6) + (hash >> 2)));
      }
      return 0;
    }

    public override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

    /// <summary>
    /// The comparer is ignored. Any object that is not an LMathsException, including null, is
    /// unequal; otherwise the two texts are compared ordinally.
    /// </summary>
    public virtual bool Equals(object obj, IEqualityComparer comp)
    {
      if (this == null)
        return obj == null;
      Exception exception = obj as Exception;
      if (exception == null)
        return false;
      if (!(exception is LMathsException))
        return false;
      return string.Equals(this.Data0, ((LMathsException) exception).Data0);
    }

    /// <summary>
    /// Another exception type with the same message is still unequal, because only LMathsException
    /// instances pass the type test.
    /// </summary>
    public bool Equals(Exception obj)
    {
      if (this == null)
        return obj == null;
      if (obj == null)
        return false;
      if (!(obj is LMathsException))
        return false;
      return string.Equals(this.Data0, ((LMathsException) obj).Data0);
    }

    public override bool Equals(object obj)
    {
      Exception exception = obj as Exception;
      if (exception != null)
        return this.Equals(exception);
      return false;
    }
  }
}
