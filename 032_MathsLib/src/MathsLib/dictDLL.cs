/*
 * Builds read-only dictionary views and grouping helpers for F# callers. asReadOnly and
 * asSeqReadOnly wrap an existing dictionary without copying it, so later changes show through the
 * view. Their enumerators and Values are lazy SeqModule.Map projections that re-read the wrapped
 * dictionary on each enumeration. MapValues and enbin first turn their input into key/value tuples
 * through small FSharpFunc closures, then pass that sequence to dictRO or enbinPairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    [RequireQualifiedAccess]
    public static partial class Dict
    {
        /// <summary>
        /// containsKey is curried dictionary-first, so the call passes dictionary before a even
        /// though the parameters list the key first. InvokeFast applies both arguments in one step
        /// when the closure is an optimized two-argument one.
        /// </summary>
        public static bool ContainsKeyFast<key, dic>(FSharpFunc<dic, FSharpFunc<key, bool>> containsKey, key a, dic dictionary)
        {
            return FSharpFunc<dic, key>.InvokeFast<bool>(containsKey, dictionary, a);
        }

        /// <summary>
        /// Each pair becomes a (key, func key value) tuple, so with func = fun k v -&gt; k + v and
        /// {1: 10} the tuple is (1, 11). The map is lazy, so func runs only when the mapped
        /// sequence is enumerated.
        /// </summary>
        public static IReadOnlyDictionary<key, b> MapValues<key, a, b>(FSharpFunc<key, FSharpFunc<a, b>> func, IEnumerable<KeyValuePair<key, a>> dictionary)
        {
            return dictRO<key, b>(SeqModule.Map<KeyValuePair<key, a>, Tuple<key, b>>(new MapValuesFunc<key, a, b>(func), dictionary));
        }

        /// <summary>
        /// The view shares the Dictionary and its List objects, so adding to a list later changes
        /// what the view returns.
        /// </summary>
        internal static IReadOnlyDictionary<key, IEnumerable<value>> asSeqReadOnly<key, value>(Dictionary<key, List<value>> dictionary)
        {
            return new GroupedReadOnlyDictionary<key, value>(dictionary);
        }

        /// <summary>
        /// Tags each item with its category. For categorisor x % 2 and things [1; 2; 3] the pairs
        /// are (1, 1), (0, 2), (1, 3), in input order.
        /// </summary>
        public static IReadOnlyDictionary<key, IEnumerable<value>> enbin<value, key, collection>(FSharpFunc<value, key> categorisor, collection things) where collection : IEnumerable<value>
        {
            return enbinPairs<key, value>(SeqModule.Map<value, Tuple<key, value>>(new Categoriser<value, key>(categorisor), things));
        }

        /// <summary>
        /// The generic a keeps the wrapped dictionary's own type, and no entries are copied.
        /// </summary>
        public static IReadOnlyDictionary<key, value> asReadOnly<a, key, value>(a dictionary) where a : IDictionary<key, value>
        {
            return new DictionaryReadOnlyView<a, key, value>(dictionary);
        }

        /// <summary>
        /// Upcasts each List without copying, so Values hands out the live lists.
        /// </summary>
        internal sealed class ListAsEnumerable<value> : FSharpFunc<List<value>, IEnumerable<value>>
        {
            internal static readonly ListAsEnumerable<value> Instance = new ListAsEnumerable<value>();

            internal ListAsEnumerable()
            {
            }

            public override IEnumerable<value> Invoke(List<value> resize)
            {
                return resize;
            }
        }

        /// <summary>
        /// Rebuilds the pair with its List typed as IEnumerable, because KeyValuePair is not
        /// covariant and cannot be cast directly.
        /// </summary>
        internal sealed class GroupPairToEnumerablePair<key, value> : FSharpFunc<KeyValuePair<key, List<value>>, KeyValuePair<key, IEnumerable<value>>>
        {
            internal static readonly GroupPairToEnumerablePair<key, value> Instance = new GroupPairToEnumerablePair<key, value>();

            internal GroupPairToEnumerablePair()
            {
            }

            public override KeyValuePair<key, IEnumerable<value>> Invoke(KeyValuePair<key, List<value>> pair)
            {
                return new KeyValuePair<key, IEnumerable<value>>(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// The same projection, used by the non-generic enumerator.
        /// </summary>
        internal sealed class GroupPairToEnumerableSeq<key, value> : FSharpFunc<KeyValuePair<key, List<value>>, KeyValuePair<key, IEnumerable<value>>>
        {
            internal static readonly GroupPairToEnumerableSeq<key, value> Instance = new GroupPairToEnumerableSeq<key, value>();

            internal GroupPairToEnumerableSeq()
            {
            }

            public override KeyValuePair<key, IEnumerable<value>> Invoke(KeyValuePair<key, List<value>> pair)
            {
                return new KeyValuePair<key, IEnumerable<value>>(pair.Key, pair.Value);
            }
        }

        internal sealed class GroupedReadOnlyDictionary<key, value> : IReadOnlyDictionary<key, IEnumerable<value>>
        {
            public Dictionary<key, List<value>> dictionary;

            internal GroupedReadOnlyDictionary(Dictionary<key, List<value>> dictionary)
            {
                this.dictionary = dictionary;
            }

            IEnumerable<value> IReadOnlyDictionary<key, IEnumerable<value>>.this[key a]
            {
                // A missing key throws KeyNotFoundException from the Dictionary indexer.
                get { return dictionary[a]; }
            }

            bool IReadOnlyDictionary<key, IEnumerable<value>>.ContainsKey(key a)
            {
                return dictionary.ContainsKey(a);
            }

            bool IReadOnlyDictionary<key, IEnumerable<value>>.TryGetValue(key a, out IEnumerable<value> valuebyref)
            {
                List<value> found;
                // For an absent key, found is null, so valuebyref is null and the result is false.
                bool success = dictionary.TryGetValue(a, out found);
                valuebyref = found;
                return success;
            }

            IEnumerable<key> IReadOnlyDictionary<key, IEnumerable<value>>.Keys
            {
                // Returns the Dictionary's own key collection, which reflects later changes.
                get { return dictionary.Keys; }
            }

            IEnumerable<IEnumerable<value>> IReadOnlyDictionary<key, IEnumerable<value>>.Values
            {
                get { return SeqModule.Map<List<value>, IEnumerable<value>>(ListAsEnumerable<value>.Instance, dictionary.Values); }
            }

            int IReadOnlyCollection<KeyValuePair<key, IEnumerable<value>>>.Count
            {
                get { return dictionary.Count; }
            }

            IEnumerator<KeyValuePair<key, IEnumerable<value>>> IEnumerable<KeyValuePair<key, IEnumerable<value>>>.GetEnumerator()
            {
                // Enumerates in the Dictionary's order. Changing the Dictionary during enumeration
                // makes its enumerator throw InvalidOperationException.
                return SeqModule.Map<KeyValuePair<key, List<value>>, KeyValuePair<key, IEnumerable<value>>>(GroupPairToEnumerablePair<key, value>.Instance, dictionary).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable)SeqModule.Map<KeyValuePair<key, List<value>>, KeyValuePair<key, IEnumerable<value>>>(GroupPairToEnumerableSeq<key, value>.Instance, dictionary)).GetEnumerator();
            }
        }

        /// <summary>
        /// The closure behind enbin. categorisor runs once per item, at the point where the mapped
        /// sequence reaches that item.
        /// </summary>
        internal sealed class Categoriser<value, key> : FSharpFunc<value, Tuple<key, value>>
        {
            public FSharpFunc<value, key> categorisor;

            internal Categoriser(FSharpFunc<value, key> categorisor)
            {
                this.categorisor = categorisor;
            }

            public override Tuple<key, value> Invoke(value item)
            {
                // The category comes first and the item second, giving the (key, value) shape that
                // is passed to enbinPairs.
                return new Tuple<key, value>(categorisor.Invoke(item), item);
            }
        }

        /// <summary>
        /// Used by Values so that the wrapped collection is exposed only as a lazy sequence, not as
        /// its own ICollection.
        /// </summary>
        internal sealed class Identity2<value> : FSharpFunc<value, value>
        {
            internal static readonly Identity2<value> Instance = new Identity2<value>();

            internal Identity2()
            {
            }

            public override value Invoke(value resize)
            {
                return resize;
            }
        }

        internal sealed class PairCopy<key, value> : FSharpFunc<KeyValuePair<key, value>, KeyValuePair<key, value>>
        {
            internal static readonly PairCopy<key, value> Instance = new PairCopy<key, value>();

            internal PairCopy()
            {
            }

            /// <summary>
            /// KeyValuePair is a struct, so this yields an identical pair. It lets enumeration go
            /// through SeqModule.Map like the other views.
            /// </summary>
            public override KeyValuePair<key, value> Invoke(KeyValuePair<key, value> pair)
            {
                return new KeyValuePair<key, value>(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// The same copy, used by the non-generic enumerator.
        /// </summary>
        internal sealed class PairCopySeq<key, value> : FSharpFunc<KeyValuePair<key, value>, KeyValuePair<key, value>>
        {
            internal static readonly PairCopySeq<key, value> Instance = new PairCopySeq<key, value>();

            internal PairCopySeq()
            {
            }

            public override KeyValuePair<key, value> Invoke(KeyValuePair<key, value> pair)
            {
                return new KeyValuePair<key, value>(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Every member forwards to the wrapped dictionary, so writes made through the original
        /// dictionary still appear.
        /// </summary>
        internal sealed class DictionaryReadOnlyView<a, key, value> : IReadOnlyDictionary<key, value> where a : IDictionary<key, value>
        {
            public a dictionary;

            internal DictionaryReadOnlyView(a dictionary)
            {
                this.dictionary = dictionary;
            }

            value IReadOnlyDictionary<key, value>.this[key lookupKey]
            {
                get { return dictionary[lookupKey]; }
            }

            bool IReadOnlyDictionary<key, value>.ContainsKey(key lookupKey)
            {
                return dictionary.ContainsKey(lookupKey);
            }

            bool IReadOnlyDictionary<key, value>.TryGetValue(key lookupKey, out value valuebyref)
            {
                value found;
                // For a missing key, found is default(value) and the result is false.
                bool success = dictionary.TryGetValue(lookupKey, out found);
                valuebyref = found;
                return success;
            }

            IEnumerable<key> IReadOnlyDictionary<key, value>.Keys
            {
                get { return dictionary.Keys; }
            }

            IEnumerable<value> IReadOnlyDictionary<key, value>.Values
            {
                // Each enumeration re-reads dictionary.Values through the identity map.
                get { return SeqModule.Map<value, value>(Identity2<value>.Instance, dictionary.Values); }
            }

            int IReadOnlyCollection<KeyValuePair<key, value>>.Count
            {
                get { return dictionary.Count; }
            }

            IEnumerator<KeyValuePair<key, value>> IEnumerable<KeyValuePair<key, value>>.GetEnumerator()
            {
                return SeqModule.Map<KeyValuePair<key, value>, KeyValuePair<key, value>>(PairCopy<key, value>.Instance, dictionary).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable)SeqModule.Map<KeyValuePair<key, value>, KeyValuePair<key, value>>(PairCopySeq<key, value>.Instance, dictionary)).GetEnumerator();
            }
        }

        /// <summary>
        /// Maps the item at position index to (item, index * numberofbins / length) using integer
        /// division. With numberofbins 3 and length 10, indexes 0–3 go to bin 0, 4–6 to bin 1 and
        /// 7–9 to bin 2. For 0 ≤ index &lt; length the bin stays in 0..numberofbins-1.
        /// </summary>
        internal sealed class BinSplitter<a> : OptimizedClosures.FSharpFunc<int, a, Tuple<a, int>>
        {
            public int numberofbins;
            public int length;

            internal BinSplitter(int numberofbins, int length)
            {
                this.numberofbins = numberofbins;
                this.length = length;
            }

            public override Tuple<a, int> Invoke(int index, a item)
            {
                // Multiplying before dividing keeps small indexes from truncating to zero first,
                // but index * numberofbins must fit in an int.
                return new Tuple<a, int>(item, index * numberofbins / length);
            }
        }

        internal sealed class MapValuesFunc<key, a, b> : FSharpFunc<KeyValuePair<key, a>, Tuple<key, b>>
        {
            public FSharpFunc<key, FSharpFunc<a, b>> func;

            internal MapValuesFunc(FSharpFunc<key, FSharpFunc<a, b>> func)
            {
                this.func = func;
            }

            public override Tuple<key, b> Invoke(KeyValuePair<key, a> pair)
            {
                key pairKey = pair.Key;
                a pairValue = pair.Value;
                // InvokeFast passes the key and then the value in one call. The key is also kept
                // unchanged as the tuple's first item.
                return new Tuple<key, b>(pairKey, FSharpFunc<key, a>.InvokeFast<b>(func, pairKey, pairValue));
            }
        }
    }
}
