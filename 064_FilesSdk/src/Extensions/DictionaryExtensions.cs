/*
 * Adds a key only when the dictionary lacks it, and reports the outcome through the return value
 * instead of throwing on a duplicate key.
 */
using System;
using System.Collections.Generic;

namespace Files.Sdk.Extensions
{
    public static class DictionaryExtensions
    {
        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }

            // An existing key keeps its current value.
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, value);

                return true;
            }

            return false;

        }
    }
}
