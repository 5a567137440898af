/*
 * Defines two generic result types for iterative calculations, together with their equality,
 * hashing and ordering. ConvergenceStatus has four cases: HasConverged, NotYetConverged,
 * NotStarted and FailedConverge. IterationResult has three: NotDone, Converged and TimedOut.
 * ConvergenceStatus stores its case as an integer tag passed up through the base constructor.
 * IterationResult stores no tag and finds its case by testing the runtime subclass, then repeats
 * that 0/1/2 numbering in every comparison, hash and equality method. Both types order, hash and
 * compare by case first and then by payload, and hand payload work to FSharp.Core's generic
 * helpers, while Converged and DidConverge give a boolean shortcut for the success case of each
 * type.
 */
using Microsoft.FSharp.Core;

namespace MathsLib
{
    /// <summary>
    /// The Module mapping makes F# callers see this static class as a module, so the two nested
    /// types are reached as Iteration.ConvergenceStatus and Iteration.IterationResult.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static class Iteration
    {
        public partial class ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>
        {
            /// <summary>
            /// True only for the HasConverged case (tag 0). NotYetConverged, NotStarted and
            /// FailedConverge all give false, so this property cannot tell those three apart; use
            /// the Is* properties or Tag for that.
            /// </summary>
            public bool Converged
            {
                get
                {
                    // Goes through IsHasConverged, so this property and the tag-based methods
                    // below always agree on which case counts as converged.
                    if (this.IsHasConverged)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        public partial class IterationResult<a, ConvergedFeedback, TimedOutFeedback>
        {
            /// <summary>
            /// Declares its own type parameters, so it accepts an IterationResult of any
            /// instantiation regardless of the enclosing class's arguments. It returns true only
            /// for a Converged value; NotDone, TimedOut and a null argument all give false.
            /// </summary>
            public static bool DidConverge<T0, b, c>(Iteration.IterationResult<T0, b, c> result)
            {
                // A type test, not a tag read. A TimedOut result still counts as not converged
                // even though it carries a value of type a, and null fails the test without
                // throwing.
                if (result is Iteration.IterationResult<T0, b, c>.Converged)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }

        public partial class ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>
        {
            // CONSTRUCTORS
            //  NewHasConverged : ConvergedFeedback -> ConvergenceStatus<'ConvergedFeedback, 'UnconvergedFeedback, 'InitialisationData>
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
            public static Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData> NewHasConverged(ConvergedFeedback item)
            {
                // Each call allocates a new HasConverged. Two calls with equal feedback therefore
                // give distinct objects, which still compare equal through Equals and hash alike.
                return new Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged(item);
            }
            /// <summary>
            /// Reads the stored tag rather than testing the subclass, which keeps it consistent
            /// with CompareTo, Equals and GetHashCode, all of which switch on the same numbers.
            /// </summary>
            public bool IsHasConverged => Tag == 0;

            /// <summary>
            /// Case 0. It holds only the converged feedback, in a readonly field set once by the
            /// internal constructor.
            /// </summary>
            [System.Serializable]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class HasConverged : Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>
            {
                /// <summary>
                /// Read directly by the base class's comparison, hashing and equality code; Item is
                /// the public way to reach it.
                /// </summary>
                internal readonly ConvergedFeedback item;
                /// <summary>
                /// Passing 0 to the base constructor is what makes IsHasConverged and Converged
                /// true. The tag must match this subclass, because the tag-0 branches in CompareTo
                /// and Equals cast straight to HasConverged.
                /// </summary>
                internal HasConverged(ConvergedFeedback item) : base(0)
                {
                    this.item = item;
                }
                /// <summary>
                /// The Field mapping (case 0, field 0) lets F# pattern matching read this property
                /// as the case's single field.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
                public ConvergedFeedback Item => item;
            }

            //  NewNotYetConverged : 'UnconvergedFeedback -> ConvergenceStatus<'ConvergedFeedback, 'UnconvergedFeedback, 'InitialisationData>
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            public static Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData> NewNotYetConverged(UnconvergedFeedback item)
            {
                // Builds case 1, which holds feedback of type UnconvergedFeedback.
                return new Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged(item);
            }
            /// <summary>
            /// Tag 1 is set only by the NotYetConverged constructor, so this test matches exactly
            /// that subclass.
            /// </summary>
            public bool IsNotYetConverged => Tag == 1;
            /// <summary>
            /// Case 1. Its single readonly field holds the UnconvergedFeedback value given to
            /// NewNotYetConverged.
            /// </summary>
            [System.Serializable]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class NotYetConverged : Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>
            {
                /// <summary>
                /// Read directly by the base class's tag-1 branches for comparison, hashing and
                /// equality.
                /// </summary>
                internal readonly UnconvergedFeedback item;
                /// <summary>
                /// Tag 1 here is what the base class's tag-1 branches rely on when they cast to
                /// NotYetConverged.
                /// </summary>
                internal NotYetConverged(UnconvergedFeedback item) : base(1)
                {
                    this.item = item;
                }
                /// <summary>
                /// Mapped as field 0 of case 1 for F# pattern matching.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
                public UnconvergedFeedback Item => item;
            }

            //  NewNotStarted : 'InitialisationData -> ConvergenceStatus<'ConvergedFeedback, 'UnconvergedFeedback, 'InitialisationData>
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
            public static Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData> NewNotStarted(InitialisationData item)
            {
                // Builds case 2, which holds data of type InitialisationData.
                return new Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted(item);
            }
            /// <summary>
            /// Tag 2 is set only by the NotStarted constructor.
            /// </summary>
            public bool IsNotStarted => Tag == 2;

            /// <summary>
            /// Case 2. Its single readonly field holds the InitialisationData passed to
            /// NewNotStarted.
            /// </summary>
            [System.Serializable]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class NotStarted : Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>
            {
                /// <summary>
                /// Compared, hashed and equated by the base class's tag-2 branches using the
                /// generic FSharp.Core helpers.
                /// </summary>
                internal readonly InitialisationData item;
                /// <summary>
                /// Tag 2 must stay in step with the tag-2 casts in CompareTo, Equals and
                /// GetHashCode.
                /// </summary>
                internal NotStarted(InitialisationData item) : base(2)
                {
                    this.item = item;
                }
                /// <summary>
                /// Mapped as field 0 of case 2 for F# pattern matching.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
                public InitialisationData Item => item;
            }

            /// <summary>
            /// Returns one shared instance instead of allocating, because this case has no payload.
            /// The value is a plain ConvergenceStatus with tag 3, not one of the three nested
            /// subclasses, so type tests against those subclasses never match it.
            /// </summary>
            public static Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData> FailedConverge
            {
                // Mapped as union case 3, so F# code sees this getter as the FailedConverge case
                // itself.
                [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
                get => Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>._unique_FailedConverge;
            }
            /// <summary>
            /// Tag 3 comes only from the shared _unique_FailedConverge object, since no nested
            /// subclass passes 3.
            /// </summary>
            public bool IsFailedConverge => Tag == 3;

        }



        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        public partial class ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData> : System.IEquatable<Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>>, System.Collections.IStructuralEquatable, System.IComparable<Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>>, System.IComparable, System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Case number 0 to 3, fixed at construction. Every tag-switching method in this class
            /// casts on the assumption that it matches the runtime subclass.
            /// </summary>
            internal readonly int _tag;
            /// <summary>
            /// Internal, so code outside this assembly cannot build a ConvergenceStatus with an
            /// arbitrary tag and must use the New* factories or FailedConverge.
            /// </summary>
            internal ConvergenceStatus(int _tag)
            {
                this._tag = _tag;
            }

            /// <summary>
            /// A static readonly field of a generic class exists once per set of type arguments.
            /// ConvergenceStatus&lt;int,string,double&gt; and ConvergenceStatus&lt;int,int,int&gt;
            /// each have their own FailedConverge object.
            /// </summary>
            internal static readonly Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData> _unique_FailedConverge = new Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>(3);
            /// <summary>Returns the tag for the union case.</summary>
            public int Tag => _tag;

            /// <summary>
            /// Formats this value with FSharp.Core's structured %A printer using the format string
            /// shown. The DebuggerDisplay attributes call it, and their nq specifier drops the
            /// surrounding quotes.
            /// </summary>
            internal object __DebugDisplay()
            {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>Converts the value of this instance to a <see cref="T:System.String"/>.</summary>
            public override string ToString()
            {
                // Prints with %+A structured formatting, so the output shows the case name and,
                // where there is one, its payload.
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>, string>, Microsoft.FSharp.Core.Unit, string, string, ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>>("%+A")).Invoke(this);
            }
            /// <summary>
            /// Orders first by case number and then, within a case, by its single payload using
            /// FSharp.Core's GenericComparer. A null argument ranks below any value, so
            /// x.CompareTo(null) returns 1.
            /// </summary>
            public int CompareTo(Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData> obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // Both tags are read before branching, because a tag mismatch settles the
                        // order without looking at either payload.
                        var thisTag = _tag;
                        var objTag = obj._tag;
                        if (thisTag == objTag)
                        {
                            // Equal tags make the casts of both this and obj to the same subclass
                            // valid.
                            if (this._tag == 0)
                            {
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged thisConverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged)this;
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged objConverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged)obj;
                                var thisPayload = thisConverged.item;
                                var objPayload = objConverged.item;
                                // The payload type decides the result through FSharp.Core's
                                // generic comparison, so nested tuples, records or unions are
                                // compared structurally.
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ConvergedFeedback>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, thisPayload, objPayload);
                            }
                            else if (this._tag == 1)
                            {
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged thisUnconverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged)this;
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged objUnconverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged)obj;
                                var thisPayload = thisUnconverged.item;
                                var objPayload = objUnconverged.item;
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<UnconvergedFeedback>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, thisPayload, objPayload);
                            }
                            else if (this._tag == 2)
                            {
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted thisNotStarted = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted)this;
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted objNotStarted = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted)obj;
                                var thisPayload = thisNotStarted.item;
                                var objPayload = objNotStarted.item;
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<InitialisationData>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, thisPayload, objPayload);
                            }
                            else
                            {
                                // Only FailedConverge (tag 3) reaches here. It has no payload, so
                                // any two FailedConverge values compare as equal.
                                return 0;
                            }
                        }
                        else
                        {
                            // For example, HasConverged (0) against NotStarted (2) gives 0 - 2 =
                            // -2. Tags range from 0 to 3, so the difference cannot overflow and
                            // its sign is the order of the cases.
                            return thisTag - objTag;
                        }
                    }
                    else
                    {
                        // A null argument sorts before every value.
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
            /// <summary>
            /// The non-generic IComparable entry point casts and forwards. An argument of another
            /// type throws InvalidCastException, while null casts to null and yields 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>)obj);
            }
            /// <summary>
            /// The IStructuralComparable entry point. It uses the same ordering as the typed
            /// CompareTo, except that the caller's comparer decides how payloads are ordered.
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp)
            {
                // An explicit cast, so a foreign type throws InvalidCastException before any
                // comparison takes place.
                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData> objTemp = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>)obj;
                if (this != null)
                {
                    if (objTemp != null)
                    {
                        var thisTag = _tag;
                        var objTag = objTemp._tag;
                        if (thisTag == objTag)
                        {
                            if (this._tag == 0)
                            {
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged thisConverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged)this;
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged objConverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged)objTemp;
                                var thisPayload = thisConverged.item;
                                var objPayload = objConverged.item;
                                // comp is passed into the payload comparison so that nested
                                // structural values are ordered by the same comparer.
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ConvergedFeedback>(comp, thisPayload, objPayload);
                            }
                            else if (this._tag == 1)
                            {
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged thisUnconverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged)this;
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged objUnconverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged)objTemp;
                                var thisPayload = thisUnconverged.item;
                                var objPayload = objUnconverged.item;
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<UnconvergedFeedback>(comp, thisPayload, objPayload);
                            }
                            else if (this._tag == 2)
                            {
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted thisNotStarted = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted)this;
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted objNotStarted = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted)objTemp;
                                var thisPayload = thisNotStarted.item;
                                var objPayload = objNotStarted.item;
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<InitialisationData>(comp, thisPayload, objPayload);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                        else
                        {
                            // Same case ordering as the typed overload, for example
                            // NotYetConverged (1) against FailedConverge (3) gives -2.
                            return thisTag - objTag;
                        }
                    }
                    else
                    {
                        // Null again sorts first, matching the typed overload.
                        return 1;
                    }
                }
                else
                {
                    if (objTemp != null)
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
            /// Mixes the case number into the payload hash, so equal payloads in different cases
            /// almost always hash differently.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (this._tag == 0)
                    {
                        Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged converged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged)this;
                        // With a seed of 0 the shift terms (0 << 6) + (0 >> 2) add nothing. The
                        // result is -1640531527 plus the payload hash, and it wraps on overflow in
                        // C#'s default unchecked context.
                        var hash = 0;
                        var payload = converged.item;
                        hash = (((-1640531527 + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ConvergedFeedback>(comp, payload))
                          + ((((hash << 6))
                              + ((hash >> 2))))) >> 0);
                        return hash - 0;
                    }
                    else if (this._tag == 1)
                    {
                        Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged unconverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged)this;
                        // Seed 1 adds (1 << 6) + (1 >> 2) = 64 + 0 = 64. A NotYetConverged and a
                        // HasConverged whose payloads hash alike therefore differ by 64.
                        var hash = 1;
                        var payload = unconverged.item;
                        hash = (((-1640531527 + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<UnconvergedFeedback>(comp, payload))
                          + ((((hash << 6))
                              + ((hash >> 2))))) >> 0);
                        return hash;
                    }
                    else if (this._tag == 2)
                    {
                        Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted notStarted = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted)this;
                        // Seed 2 adds (2 << 6) + (2 >> 2) = 128 + 0 = 128 to the payload term.
                        var hash = 2;
                        var payload = notStarted.item;
                        hash = (((-1640531527 + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<InitialisationData>(comp, payload))
                          + ((((hash << 6))
                              + ((hash >> 2))))) >> 0);
                        return hash;
                    }
                    else
                    {
                        // Only FailedConverge gets here, and its hash is its tag, 3, the same for
                        // every FailedConverge value, consistent with them all being equal.
                        return this._tag;
                    }
                }
                else
                {
                    return 0;
                }
            }
            /// <summary>
            /// Hashes payloads with FSharp.Core's GenericEqualityComparer. Two statuses of the same
            /// case with structurally equal payloads hash the same, which Dictionary and HashSet
            /// rely on.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// IStructuralEquatable equality. A null argument or one of another type gives false;
            /// otherwise the tags must match and the payloads must be equal under comp.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    // Uses as rather than a cast, so a foreign type yields false here instead of
                    // throwing as CompareTo does.
                    var objTemp = obj as Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>;
                    if (objTemp != null)
                    {
                        var objTag = objTemp._tag;
                        var thisTag = _tag;
                        // Different tags are never equal, whatever the payloads, so the payload
                        // check runs only within one case.
                        if (thisTag == objTag)
                        {
                            if (this._tag == 0)
                            {
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged thisConverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged)this;
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged objConverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged)objTemp;
                                var thisPayload = thisConverged.item;
                                var objPayload = objConverged.item;
                                // comp decides payload equality, so a caller can make nested
                                // values compare with its own rules.
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ConvergedFeedback>(comp, thisPayload, objPayload);
                            }
                            else if (this._tag == 1)
                            {
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged thisUnconverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged)this;
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged objUnconverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged)objTemp;
                                var thisPayload = thisUnconverged.item;
                                var objPayload = objUnconverged.item;
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<UnconvergedFeedback>(comp, thisPayload, objPayload);
                            }
                            else if (this._tag == 2)
                            {
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted thisNotStarted = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted)this;
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted objNotStarted = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted)objTemp;
                                var thisPayload = thisNotStarted.item;
                                var objPayload = objNotStarted.item;
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<InitialisationData>(comp, thisPayload, objPayload);
                            }
                            else
                            {
                                // FailedConverge values carry nothing to compare, so any two are
                                // equal.
                                return true;
                            }
                        }
                        else
                        {
                            // Differing cases, for example HasConverged against FailedConverge,
                            // are unequal.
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
                    if (obj != null)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            /// <summary>
            /// Uses FSharp.Core's equivalence-relation equality on payloads, under which a
            /// floating-point NaN payload equals itself. A status holding NaN therefore still finds
            /// itself when used as a dictionary key.
            /// </summary>
            public bool Equals(Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData> obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        var objTag = obj._tag;
                        var thisTag = _tag;
                        // As in the comparer overload, a tag mismatch decides inequality before
                        // any payload is read.
                        if (thisTag == objTag)
                        {
                            if (this._tag == 0)
                            {
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged thisConverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged)this;
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged objConverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.HasConverged)obj;
                                var thisPayload = thisConverged.item;
                                var objPayload = objConverged.item;
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ConvergedFeedback>(thisPayload, objPayload);
                            }
                            else if (this._tag == 1)
                            {
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged thisUnconverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged)this;
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged objUnconverged = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotYetConverged)obj;
                                var thisPayload = thisUnconverged.item;
                                var objPayload = objUnconverged.item;
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UnconvergedFeedback>(thisPayload, objPayload);
                            }
                            else if (this._tag == 2)
                            {
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted thisNotStarted = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted)this;
                                Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted objNotStarted = (Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>.NotStarted)obj;
                                var thisPayload = thisNotStarted.item;
                                var objPayload = objNotStarted.item;
                                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<InitialisationData>(thisPayload, objPayload);
                            }
                            else
                            {
                                // Two FailedConverge values are equal, matching their shared hash
                                // of 3.
                                return true;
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
                    if (obj != null)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            /// <summary>
            /// Forwards to the typed Equals when obj is a ConvergenceStatus with the same type
            /// arguments. A status with different type arguments is a different closed type, so it
            /// and null both give false.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                var status = obj as Iteration.ConvergenceStatus<ConvergedFeedback, UnconvergedFeedback, InitialisationData>;
                if (status != null)
                {
                    return Equals(status);
                }
                else
                {
                    return false;
                }
            }

        }



        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        public abstract partial class IterationResult<a, ConvergedFeedback, TimedOutFeedback> : System.IEquatable<Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>>, System.Collections.IStructuralEquatable, System.IComparable<Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>>, System.IComparable, System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Abstract with an internal constructor, so outside this assembly the only subclasses
            /// are the nested case classes. Values come from NotDone, NewConverged and NewTimedOut.
            /// </summary>
            internal IterationResult()
            {
            }

            /// <summary>
            /// One shared NotDone object per closed generic type, since the case has no fields.
            /// </summary>
            internal static readonly Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback> _unique_NotDone = new Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>._NotDone();
            /// <summary>
            /// Returns the shared instance every time, so reference equality between two NotDone
            /// values of the same type arguments holds, as does Equals.
            /// </summary>
            public static Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback> NotDone
            {
                // Mapped as union case 0, so F# code sees this getter as the NotDone case.
                [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
                get => Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>._unique_NotDone;
            }
            /// <summary>
            /// A type test on the internal _NotDone class. This type stores no tag field.
            /// </summary>
            public bool IsNotDone => this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>._NotDone;

            /// <summary>
            /// Case 0. It is internal and has no fields, so outside code meets it only through
            /// NotDone and IsNotDone.
            /// </summary>
            [System.Serializable]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class _NotDone : Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>
            {
                internal _NotDone()
                {
                }
            }

            /// <summary>
            /// Mapped as union case 1 for F# callers.
            /// </summary>
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            public static Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback> NewConverged(a item1, ConvergedFeedback item2)
            {
                // Builds case 1, pairing a value of type a (item1) with ConvergedFeedback (item2).
                // Each call allocates a new object.
                return new Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged(item1, item2);
            }
            /// <summary>
            /// A subclass test, equivalent to Tag == 1.
            /// </summary>
            public bool IsConverged => this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged;

            /// <summary>
            /// Mapped as union case 2 for F# callers.
            /// </summary>
            [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
            public static Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback> NewTimedOut(a item1, TimedOutFeedback item2)
            {
                // Builds case 2. It carries the same type a as Converged alongside
                // TimedOutFeedback, so a timed-out run still hands back a value of type a.
                return new Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut(item1, item2);
            }
            /// <summary>
            /// A subclass test, equivalent to Tag == 2.
            /// </summary>
            public bool IsTimedOut => this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut;

        }



        public partial class IterationResult<a, ConvergedFeedback, TimedOutFeedback>
        {
            /// <summary>
            /// No tag is stored. The case number is recovered by type tests, checking TimedOut
            /// before Converged and defaulting to 0 for NotDone. Adding a case class means updating
            /// this and every inlined copy of the same ladder below.
            /// </summary>
            public int Tag =>
              this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut ? 2 :
              this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged ? 1 :
              0;
            /// <summary>
            /// Structured %A rendering used by the DebuggerDisplay attributes on the base and case
            /// classes.
            /// </summary>
            internal object __DebugDisplay()
            {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                // %+A prints the case name and, for Converged and TimedOut, both fields.
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>, string>, Microsoft.FSharp.Core.Unit, string, string, IterationResult<a, ConvergedFeedback, TimedOutFeedback>>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by case, NotDone &lt; Converged &lt; TimedOut, then lexicographically within
            /// a case: the value item1 first, with the feedback item2 only breaking ties. A null
            /// argument ranks lowest.
            /// </summary>
            public int CompareTo(Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback> obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // The same type-test ladder as Tag, inlined for both operands.
                        var thisTag = this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut ? 2 : this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged ? 1 : 0;
                        var objTag = obj is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut ? 2 :
                                    obj is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged ? 1 : 0;
                        if (thisTag == objTag)
                        {
                            // Equal tags guarantee obj is the same subclass, so the cast of obj
                            // below cannot fail.
                            if (this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)
                            {
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged thisConverged = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)this;
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged objConverged = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)obj;
                                var thisValue = thisConverged.item1;
                                var objValue = objConverged.item1;
                                int valueResult;
                                // For example, Converged(1.0, f1) against Converged(2.0, f2)
                                // returns the negative result of comparing 1.0 with 2.0 and never
                                // looks at the feedback.
                                valueResult = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, thisValue, objValue);
                                if (valueResult < 0)
                                {
                                    return valueResult;
                                }
                                else if (valueResult > 0)
                                {
                                    return valueResult;
                                }
                                else
                                {
                                    // Reached only when the two values compare equal, so the
                                    // feedback decides the order.
                                    var thisFeedback = thisConverged.item2;
                                    var objFeedback = objConverged.item2;
                                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ConvergedFeedback>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, thisFeedback, objFeedback);
                                }
                            }
                            else if (this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)
                            {
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut thisTimedOut = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)this;
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut objTimedOut = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)obj;
                                var thisValue = thisTimedOut.item1;
                                var objValue = objTimedOut.item1;
                                int valueResult;
                                // TimedOut follows the same value-then-feedback order as
                                // Converged.
                                valueResult = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, thisValue, objValue);
                                if (valueResult < 0)
                                {
                                    return valueResult;
                                }
                                else if (valueResult > 0)
                                {
                                    return valueResult;
                                }
                                else
                                {
                                    var thisFeedback = thisTimedOut.item2;
                                    var objFeedback = objTimedOut.item2;
                                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<TimedOutFeedback>(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, thisFeedback, objFeedback);
                                }
                            }
                            else
                            {
                                // Both operands are NotDone, which has no fields, so they compare
                                // as equal.
                                return 0;
                            }
                        }
                        else
                        {
                            // For example, TimedOut (2) against NotDone (0) gives 2, and Converged
                            // against TimedOut gives -1.
                            return thisTag - objTag;
                        }
                    }
                    else
                    {
                        // A null argument sorts before every value.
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
                // Casts and forwards. A foreign type throws InvalidCastException, and null yields
                // 1.
                return CompareTo((Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>)obj);
            }
            /// <summary>
            /// The IStructuralComparable entry point. It has the same ordering as the typed
            /// overload, but the caller's comparer orders both fields.
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp)
            {
                // An explicit cast, so a wrong type throws before any case test runs.
                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback> objTemp = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>)obj;
                if (this != null)
                {
                    if (objTemp != null)
                    {
                        var thisTag = this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut ? 2 : this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged ? 1 : 0;
                        var objTag = objTemp is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut ? 2 :
                                    objTemp is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged ? 1 : 0;
                        if (thisTag == objTag)
                        {
                            if (this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)
                            {
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged thisConverged = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)this;
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged objConverged = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)objTemp;
                                var thisValue = thisConverged.item1;
                                var objValue = objConverged.item1;
                                int valueResult;
                                // comp orders the value first, and the feedback is consulted only
                                // on a tie, exactly as in the typed overload.
                                valueResult = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comp, thisValue, objValue);
                                if (valueResult < 0)
                                {
                                    return valueResult;
                                }
                                else if (valueResult > 0)
                                {
                                    return valueResult;
                                }
                                else
                                {
                                    var thisFeedback = thisConverged.item2;
                                    var objFeedback = objConverged.item2;
                                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ConvergedFeedback>(comp, thisFeedback, objFeedback);
                                }
                            }
                            else if (this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)
                            {
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut thisTimedOut = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)this;
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut objTimedOut = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)objTemp;
                                var thisValue = thisTimedOut.item1;
                                var objValue = objTimedOut.item1;
                                int valueResult;
                                // The value comparison for TimedOut also uses the caller's
                                // comparer.
                                valueResult = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comp, thisValue, objValue);
                                if (valueResult < 0)
                                {
                                    return valueResult;
                                }
                                else if (valueResult > 0)
                                {
                                    return valueResult;
                                }
                                else
                                {
                                    var thisFeedback = thisTimedOut.item2;
                                    var objFeedback = objTimedOut.item2;
                                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<TimedOutFeedback>(comp, thisFeedback, objFeedback);
                                }
                            }
                            else
                            {
                                // Two NotDone values are equal in order.
                                return 0;
                            }
                        }
                        else
                        {
                            // The case difference is in the range -2 to 2 and gives the case
                            // order.
                            return thisTag - objTag;
                        }
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    if (objTemp != null)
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
            /// Mixes the case number, then the feedback item2, then the value item1. The mixing
            /// order differs from the field order used by Equals and CompareTo, which does not
            /// affect their consistency.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)
                    {
                        Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged converged = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)this;
                        // Seed 1 gives a first step of -1640531527 + hash(feedback) + 64. That
                        // result then becomes the seed for mixing in the value.
                        var hash = 1;
                        var feedback = converged.item2;
                        hash = (((-1640531527 + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ConvergedFeedback>(comp, feedback))
                          + ((((hash << 6))
                              + ((hash >> 2))))) >> 0);
                        var value = converged.item1;
                        // Here hash is the previous step's result, so (hash << 6) + (hash >> 2)
                        // spreads it before the value hash is added. >> on a negative int is an
                        // arithmetic shift and keeps the sign.
                        hash = (((-1640531527 + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, value))
                          + ((((hash << 6))
                              + ((hash >> 2))))) >> 0);
                        return hash;
                    }
                    else if (this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)
                    {
                        Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut timedOut = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)this;
                        // Seed 2 adds (2 << 6) + (2 >> 2) = 128 in the first step, separating
                        // TimedOut from a Converged that has the same fields.
                        var hash = 2;
                        var feedback = timedOut.item2;
                        hash = (((-1640531527 + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TimedOutFeedback>(comp, feedback))
                          + ((((hash << 6))
                              + ((hash >> 2))))) >> 0);
                        var value = timedOut.item1;
                        hash = (((-1640531527 + Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, value))
                          + ((((hash << 6))
                              + ((hash >> 2))))) >> 0);
                        // The result depends on both fields and on the case, so two TimedOut
                        // values that differ only in feedback usually hash differently.
                        return hash;
                    }
                    else
                        return this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut ? 2 : (this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged ? 1 : 0);
                }
                else
                {
                    return 0;
                }
            }
            /// <summary>
            /// Uses FSharp.Core's GenericEqualityComparer for both fields. Every NotDone value
            /// hashes to 0.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// IStructuralEquatable equality. Null or a foreign type gives false; otherwise the
            /// cases must match and both fields must be equal under comp.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    // Uses as, so a different type returns false rather than throwing.
                    var objTemp = obj as Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>;
                    if (objTemp != null)
                    {
                        var thisTag = this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut ? 2 : this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged ? 1 : 0;
                        var objTag = objTemp is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut ? 2 :
                                      objTemp is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged ? 1 : 0;
                        if (thisTag == objTag)
                        {
                            if (this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)
                            {
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged thisConverged = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)this;
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged objConverged = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)objTemp;
                                var thisValue = thisConverged.item1;
                                var objValue = objConverged.item1;
                                // The value is checked first, and the feedback comparison is
                                // skipped whenever the values differ.
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, thisValue, objValue))
                                {
                                    var thisFeedback = thisConverged.item2;
                                    var objFeedback = objConverged.item2;
                                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ConvergedFeedback>(comp, thisFeedback, objFeedback);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else if (this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)
                            {
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut thisTimedOut = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)this;
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut objTimedOut = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)objTemp;
                                var thisValue = thisTimedOut.item1;
                                var objValue = objTimedOut.item1;
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, thisValue, objValue))
                                {
                                    var thisFeedback = thisTimedOut.item2;
                                    var objFeedback = objTimedOut.item2;
                                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TimedOutFeedback>(comp, thisFeedback, objFeedback);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // Both are NotDone, so they are equal.
                                return true;
                            }
                        }
                        else
                        {
                            // Different cases are never equal, even when the fields match.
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
                    if (obj != null)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            /// <summary>
            /// Uses FSharp.Core's equivalence-relation equality on both fields, so a NaN value of
            /// type a equals itself and a result holding NaN still matches itself as a dictionary
            /// key.
            /// </summary>
            public bool Equals(Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback> obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        var thisTag = this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut ? 2 : this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged ? 1 : 0;
                        var objTag = obj is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut ? 2 :
                                      obj is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged ? 1 : 0;
                        if (thisTag == objTag)
                        {
                            if (this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)
                            {
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged thisConverged = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)this;
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged objConverged = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.Converged)obj;
                                var thisValue = thisConverged.item1;
                                var objValue = objConverged.item1;
                                // The value must match before the feedback is examined.
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<a>(thisValue, objValue))
                                {
                                    var thisFeedback = thisConverged.item2;
                                    var objFeedback = objConverged.item2;
                                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ConvergedFeedback>(thisFeedback, objFeedback);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else if (this is Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)
                            {
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut thisTimedOut = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)this;
                                Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut objTimedOut = (Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>.TimedOut)obj;
                                var thisValue = thisTimedOut.item1;
                                var objValue = objTimedOut.item1;
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<a>(thisValue, objValue))
                                {
                                    var thisFeedback = thisTimedOut.item2;
                                    var objFeedback = objTimedOut.item2;
                                    return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TimedOutFeedback>(thisFeedback, objFeedback);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // Two NotDone values are equal.
                                return true;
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
                    if (obj != null)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            /// <summary>
            /// Forwards to the typed Equals for an IterationResult with the same type arguments.
            /// Null or any other type gives false.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                var result = obj as Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>;
                if (result != null)
                {
                    return Equals(result);
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Case 1. It holds a value of type a and its ConvergedFeedback in readonly fields.
            /// </summary>
            [System.Serializable]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class Converged : Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>
            {
                /// <summary>
                /// The value, compared and equated before item2 in every method above.
                /// </summary>
                internal readonly a item1;
                /// <summary>
                /// The feedback, consulted in comparison and equality only when item1 ties.
                /// </summary>
                internal readonly ConvergedFeedback item2;
                /// <summary>
                /// Internal. Outside this assembly, Converged values come only from NewConverged.
                /// </summary>
                internal Converged(a item1, ConvergedFeedback item2)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }
                /// <summary>
                /// Mapped as field 0 of case 1 for F# pattern matching.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
                public a Item1 => item1;
                /// <summary>
                /// Mapped as field 1 of case 1 for F# pattern matching.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
                public ConvergedFeedback Item2 => item2;
            }

            /// <summary>
            /// Case 2. It holds a value of type a and its TimedOutFeedback in readonly fields.
            /// </summary>
            [System.Serializable]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class TimedOut : Iteration.IterationResult<a, ConvergedFeedback, TimedOutFeedback>
            {
                /// <summary>
                /// The value, compared before the feedback, as in Converged.
                /// </summary>
                internal readonly a item1;
                /// <summary>
                /// The timeout feedback, compared only when the values tie.
                /// </summary>
                internal readonly TimedOutFeedback item2;
                /// <summary>
                /// Internal. Outside this assembly, TimedOut values come only from NewTimedOut.
                /// </summary>
                internal TimedOut(a item1, TimedOutFeedback item2)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }
                /// <summary>
                /// Mapped as field 0 of case 2 for F# pattern matching.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
                public a Item1 => item1;
                /// <summary>
                /// Mapped as field 1 of case 2 for F# pattern matching.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 1)]
                public TimedOutFeedback Item2 => item2;
            }

        }
    }
}
