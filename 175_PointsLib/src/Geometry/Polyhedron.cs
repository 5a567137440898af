/*
 * Defines Polyhedron as an F# union with two cases: the shared Everything value, or Constrained,
 * which pairs a Plane with an inner Polyhedron. A value is therefore a chain of Constrained links,
 * and following Item2 from link to link ends at Everything. Tag reports the case (0 for
 * Everything, 1 for Constrained), and IsEverything and IsConstrained check the concrete subclass.
 * Hashing walks the chain recursively, and text output goes through F# structured printf
 * formatting.
 */
using Microsoft.FSharp.Core;
using PointsLib.Maths;

namespace Geometry
{
    [System.Serializable, Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract partial class Polyhedron : System.IEquatable<Polyhedron>, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// The one Everything instance, which the Everything property hands out, so all Everything
        /// values are the same reference.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Polyhedron _unique_Everything = new _Everything();

        // Summary:
        //     Get the only value of the 'Everything' case.
        public static Polyhedron Everything => _unique_Everything;

        // Summary:
        //     Check if the value was created by the 'Everything' case.
        public bool IsEverything => this is _Everything;

        // Summary:
        //     Create a new instance of the 'Constrained' case.
        public static Polyhedron NewConstrained(PointsLib.Maths.Plane item1, Polyhedron item2) => new Constrained(item1, item2);

        // Summary:
        //     Check if the value was created by the 'Constrained' case.
        public bool IsConstrained => this is Constrained;

        // Summary:
        //     Get the tag for that indicates the case used to create this value.
        public int Tag => this is Constrained ? 1 : 0;

        /// <summary>
        /// Holds no data; every Everything value is the shared static instance.
        /// </summary>
        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [System.Diagnostics.DebuggerTypeProxy(typeof(EverythingDebugView))]
        internal class _Everything : Polyhedron
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal _Everything()
            {
            }
        }

        /// <summary>
        /// One link of the chain, an immutable pairing of a plane with the polyhedron it wraps.
        /// </summary>
        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        [System.Diagnostics.DebuggerTypeProxy(typeof(ConstrainedDebugView))]
        public class Constrained : Polyhedron
        {
            /// <summary>
            /// The plane held by this link, exposed as Item1.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly PointsLib.Maths.Plane item1;

            /// <summary>
            /// The wrapped polyhedron, exposed as Item2; GetHashCode recurses into it.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Polyhedron item2;

            /// <summary>
            /// Internal, so outside code builds links only through NewConstrained.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            internal Constrained(PointsLib.Maths.Plane item1, Polyhedron item2)
            {
                this.item1 = item1;
                this.item2 = item2;
            }

            /// <summary>
            /// The mapping attribute marks this as field 0 of case 1 (Constrained) for F#
            /// reflection and printing.
            /// </summary>
            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            public PointsLib.Maths.Plane Item1 => item1;

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
            [System.Diagnostics.DebuggerNonUserCode]
            public Polyhedron Item2 => item2;

        }

        /// <summary>
        /// Debugger proxy for Everything; it shows no members because the case carries no data.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class EverythingDebugView
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal _Everything _obj;

            [System.Diagnostics.DebuggerNonUserCode]
            public EverythingDebugView(_Everything obj)
            {
                _obj = obj;
            }
        }

        /// <summary>
        /// Debugger proxy that exposes the plane and the inner polyhedron of a Constrained link as
        /// browsable members.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class ConstrainedDebugView
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Constrained _obj;

            [System.Diagnostics.DebuggerNonUserCode]
            public ConstrainedDebugView(Constrained obj)
            {
                _obj = obj;
            }

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
            [System.Diagnostics.DebuggerNonUserCode]
            public PointsLib.Maths.Plane Item1 => _obj.item1;

            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
            [System.Diagnostics.DebuggerNonUserCode]
            public Polyhedron Item2 => _obj.item2;
        }

        /// <summary>
        /// Debugger display text, produced by the same F# structured formatter as ToString but with
        /// a different format string.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCode]
        internal string __DebugDisplay() => PrintfModule.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<Polyhedron, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);

        /// <summary>
        /// Internal constructor, so only the nested case classes in this assembly can derive from
        /// Polyhedron.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal Polyhedron()
        {
        }

        /// <summary>
        /// Formats the whole chain with F# %+A structured printing, so a long chain gives long
        /// text.
        /// </summary>
        public override string ToString() => PrintfModule.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<Polyhedron, string>, Microsoft.FSharp.Core.Unit, string, string, Polyhedron>("%+A")).Invoke(this);

        /// <summary>
        /// Hashes a Constrained link by folding the inner polyhedron's hash, then the plane's hash,
        /// into a running value that starts at 1; Everything hashes to 0.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }

            if (this is Constrained constrained)
            {
                int hash = 1;
                // Recurses down the chain first. For an inner Everything (hash 0): -1640531527 +
                // (0 + (64 + 0)) = -1640531463.
                hash = -1640531527 + (constrained.item2.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                // Mixes in the plane's hash with the same shift-and-add step, using the comparer
                // passed in.
                hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<PointsLib.Maths.Plane>(comp, constrained.item1) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            // Only non-Constrained values reach this line, so it yields 0.
            return this is Constrained ? 1 : 0;
        }

        /// <summary>
        /// Uses the F# generic equality comparer, so the plane is hashed with F# structural rules.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Any non-Polyhedron argument, including null, returns false without calling the typed
        /// Equals overload.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            Polyhedron objPolyhedron = obj as Polyhedron;
            return (objPolyhedron != null) && Equals(objPolyhedron);
        }
    }
}
