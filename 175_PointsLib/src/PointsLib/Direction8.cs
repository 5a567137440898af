/*
 * Defines six fixed direction values as an F# union whose cases carry no data. Each case is a
 * single cached instance identified by an integer tag from 0 to 5. The Is properties, equality,
 * hashing and ordering all read only that tag, so two values are equal exactly when their tags
 * match. Values sort in declaration order: Up, Down, Left, Right, Forward, Backward. All returns
 * the six cases in that same order, and the debugger and ToString text come from F# structured
 * formatting.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace PointsLib
{
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class Direction8 : IEquatable<Direction8>, IStructuralEquatable, IComparable<Direction8>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Case number: 0 Up, 1 Down, 2 Left, 3 Right, 4 Forward, 5 Backward. VoxelSet.Move
        /// switches on these values, so renumbering the cases changes which way each one moves.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        [DebuggerNonUserCode]
        internal Direction8(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Cached instance for tag 0; Up returns this same object on every call.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Direction8 _unique_Up = new Direction8(0);

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static Direction8 Up
        {
            [DebuggerNonUserCode]
            get
            {
                return Direction8._unique_Up;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUp
        {
            [DebuggerNonUserCode]
            get
            {
                // Tests the tag rather than the reference, so it holds for any instance that
                // carries tag 0.
                return this._tag == 0;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Direction8 _unique_Down = new Direction8(1);

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static Direction8 Down
        {
            [DebuggerNonUserCode]
            get
            {
                return Direction8._unique_Down;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsDown
        {
            [DebuggerNonUserCode]
            get
            {
                return this._tag == 1;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Direction8 _unique_Left = new Direction8(2);

        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static Direction8 Left
        {
            [DebuggerNonUserCode]
            get
            {
                return Direction8._unique_Left;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsLeft
        {
            [DebuggerNonUserCode]
            get
            {
                return this._tag == 2;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Direction8 _unique_Right = new Direction8(3);

        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        public static Direction8 Right
        {
            [DebuggerNonUserCode]
            get
            {
                return Direction8._unique_Right;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRight
        {
            [DebuggerNonUserCode]
            get
            {
                return this._tag == 3;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Direction8 _unique_Forward = new Direction8(4);

        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        public static Direction8 Forward
        {
            [DebuggerNonUserCode]
            get
            {
                return Direction8._unique_Forward;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsForward
        {
            [DebuggerNonUserCode]
            get
            {
                return this._tag == 4;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Direction8 _unique_Backward = new Direction8(5);

        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        public static Direction8 Backward
        {
            [DebuggerNonUserCode]
            get
            {
                return Direction8._unique_Backward;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsBackward
        {
            [DebuggerNonUserCode]
            get
            {
                return this._tag == 5;
            }
        }

        /// <summary>
        /// Exposes the raw case number, which callers such as VoxelSet.Move switch on.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return this._tag;
            }
        }

        /// <summary>
        /// Builds a new F# list on each access by consing from the back, which yields the six cases
        /// in tag order from Up to Backward.
        /// </summary>
        public static Microsoft.FSharp.Collections.FSharpList<Direction8> All { get { return Microsoft.FSharp.Collections.FSharpList<Direction8>.Cons(Direction8.Up,
          Microsoft.FSharp.Collections.FSharpList<Direction8>.Cons(Direction8.Down,
          Microsoft.FSharp.Collections.FSharpList<Direction8>.Cons(Direction8.Left,
          Microsoft.FSharp.Collections.FSharpList<Direction8>.Cons(Direction8.Right,
          Microsoft.FSharp.Collections.FSharpList<Direction8>.Cons(Direction8.Forward,
          Microsoft.FSharp.Collections.FSharpList<Direction8>.Cons(Direction8.Backward,
          Microsoft.FSharp.Collections.FSharpList<Direction8>.Empty))))));
        } }

        [System.Runtime.CompilerServices.SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Supplies the text shown by the DebuggerDisplay attribute on the class, through F#
            // structured formatting.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Direction8, string>>(new PrintfFormat<FSharpFunc<Direction8, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        [DebuggerNonUserCode]
        public override string ToString()
        {
            // Produces the case's printed form through F# %+A structured formatting.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Direction8, string>>(new PrintfFormat<FSharpFunc<Direction8, string>, Unit, string, string, Direction8>("%+A")).Invoke(this);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int CompareTo(object obj)
        {
            // Uses a direct cast, so an argument that is not a Direction8 throws
            // InvalidCastException, while null passes through to the typed overload.
            return this.CompareTo((Direction8)obj);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int CompareTo(object obj, IComparer comp)
        {
            // Null sorts before any instance, and two nulls compare equal.
            if (this == null)
            {
                if ((Direction8)obj == null)
                {
                    return 0;
                }
                return -1;
            }
            var other = (Direction8)obj;
            if (other == null)
            {
                return 1;
            }
            int thisTag = this._tag;
            // Ordering uses only the tags, and the result is their difference: Right (3) compared
            // with Up (0) gives 3.
            return thisTag - other._tag;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            // The hash is the tag itself, from 0 to 5, which matches equality by tag.
            return this._tag;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                var other = obj as Direction8;
                if (other != null)
                {
                    // Equal tags mean equal values; an obj of another type gives false.
                    return this._tag == other._tag;
                }
                return false;
            }
            return obj == null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int CompareTo(Direction8 obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int thisTag = this._tag;
                    int objTag = obj._tag;
                    // Equal tags give 0. Otherwise the sign of the difference follows declaration
                    // order: Up (0) compared with Forward (4) gives -4.
                    if (thisTag == objTag)
                    {
                        return 0;
                    }
                    return thisTag - objTag;
                }
                // A non-null value sorts after null.
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool Equals(Direction8 obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int thisTag = this._tag;
                    int objTag = obj._tag;
                    return thisTag == objTag;
                }
                return false;
            }
            return obj == null;
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override bool Equals(object obj)
        {
            // Objects that are not a Direction8 become null through the as cast and so compare
            // unequal.
            return this.Equals(obj as Direction8);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        public sealed override int GetHashCode()
        {
            // Routes through the comparer overload, whose result is just the tag.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

    }
}
