/*
 * Provides a dictionary-backed cache that can drop one entry after an insert, and the two-case
 * SizeValidity union that decides whether it does. AddItem stores the new pair, then reads
 * checkSize: Valid leaves the cache as it is, while ExcessElement removes the first entry that
 * KeyExclusionFilter accepts for the new key. GetItem returns the stored value as an F# option.
 * AddItem never changes checkSize, so whatever value it holds decides the outcome of every insert.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Collections.Generic;

namespace PointsLib.Utility
{

    [System.Serializable, Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public class MemoryCache<TKey, TValue>
    {
        /// <summary>
        /// Backing store; keys are unique because entries go in through Dictionary.Add.
        /// </summary>
        internal Dictionary<TKey, TValue> cacheDictionary;

        /// <summary>
        /// Read by AddItem after each insert to decide whether one entry is removed.
        /// </summary>
        internal SizeValidity checkSize;

        public void AddItem(TKey key,TValue value)
        {
            // Dictionary.Add throws on a duplicate key, so a repeated key leaves the cache
            // unchanged and skips the removal step.
            this.cacheDictionary.Add(key, value);

            if (this.checkSize.IsValid)
            {
                return;
            }

            // Picks the first entry in dictionary enumeration order that the filter built from the
            // new key accepts; SeqModule.Find throws if no entry is accepted.
            TKey keyToRemove = SeqModule.Find<System.Collections.Generic.KeyValuePair<TKey, TValue>>
            (
                new Builders.KeyFilters.KeyExclusionFilter<TKey, TValue>(key), 
                this.cacheDictionary
            ).Key;

            // Removes exactly one entry, so each insert with checkSize set to ExcessElement leaves
            // the count where it was before the insert.
            bool removed = this.cacheDictionary.Remove(keyToRemove);

        }

        /// <summary>
        /// Looks the key up twice, once to test for it and once to read it, and returns Some(value)
        /// or null (None).
        /// </summary>
        public Microsoft.FSharp.Core.FSharpOption<TValue> GetItem(TKey key)
        {

            if (this.cacheDictionary.ContainsKey(key))
            {
                return Microsoft.FSharp.Core.FSharpOption<TValue>.Some(
                                value: this.cacheDictionary[key]);
            }
            
            return null;
        }
    }

    /// <summary>
    /// A two-case F# union: Valid has tag 0 and ExcessElement has tag 1, and each case has one
    /// shared instance.
    /// </summary>
    [System.Serializable, Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public sealed class SizeValidity : System.IEquatable<SizeValidity>, System.Collections.IStructuralEquatable, System.IComparable<SizeValidity>, System.IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The case number; equality, ordering and hashing all use only this value.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly SizeValidity _unique_Valid = new SizeValidity(0);
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly SizeValidity _unique_ExcessElement = new SizeValidity(1);

        // Summary:
        //     Get the only value of the 'Valid' case.
        public static SizeValidity Valid => _unique_Valid;

        // Summary:
        //     Check if the value was created by the 'Valid' case.
        public bool IsValid => this.Tag == 0;

        // Summary:
        //     Get the only value of the 'ExcessElement' case.
        public static SizeValidity ExcessElement => _unique_ExcessElement;

        // Summary:
        //     Check if the value was created by the 'ExcessElement' case.
        public bool IsExcessElement => this.Tag == 1;

        // Summary:
        //     Get the tag for that indicates the case used to create this value.
        public int Tag => this._tag;

        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCode]
        internal string __DebugDisplay() => PrintfModule.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<SizeValidity, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);

        [System.Diagnostics.DebuggerNonUserCode]
        internal SizeValidity(int _tag) => this._tag = _tag;

        public override string ToString() => PrintfModule.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<SizeValidity, string>, Microsoft.FSharp.Core.Unit, string, string, SizeValidity>("%+A")).Invoke(this);

        /// <summary>
        /// Orders values by tag, so Valid sorts before ExcessElement and a null argument sorts
        /// first.
        /// </summary>
        public int CompareTo(SizeValidity obj) => this == null ? obj == null ? 0 : -1 : obj == null ? 1 : this._tag.CompareTo(obj._tag);

        /// <summary>
        /// A non-SizeValidity argument fails the cast with InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((SizeValidity)obj);

        public int CompareTo(object obj, System.Collections.IComparer comp) => this == null ? (SizeValidity)obj == null ? 0 : -1 : (SizeValidity)obj == null ? 1 : this._tag.CompareTo(((SizeValidity)obj)._tag);

        /// <summary>
        /// The hash is the tag itself: 0 for Valid and 1 for ExcessElement.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) => this == null ? 0 : this._tag;

        public sealed override int GetHashCode() => GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => this == null ? obj == null : obj is SizeValidity other && this._tag == other._tag;

        public bool Equals(SizeValidity obj) => this == null ? obj == null : obj != null && this._tag == obj._tag;

        /// <summary>
        /// Returns false for null or any other type; otherwise equality is decided by comparing
        /// tags.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            SizeValidity a = obj as SizeValidity;
            return a != null && Equals(a);
        }
    }

}
