/*
 * Adds a key and value only when the key is absent, so a duplicate key keeps the existing value
 * instead of throwing.
 */
using System.Collections.Generic;

namespace Utilities.Extensions
{
  public static class DictionaryExtensions
  {
    public static void AddSafe<TK, TV>(this IDictionary<TK, TV> dictionary, TK key, TV value)
    {
      // The boolean from TryAdd is dropped, so callers cannot tell whether the value was stored.
      TryAdd<TK, TV>(dictionary, key, value);
    }

    public static bool TryAdd<TK, TV>(this IDictionary<TK, TV> dictionary, TK key, TV value)
    {
      if (!dictionary.ContainsKey(key))
      {
        dictionary.Add(key, value);
        return true;
      }

      return false;
    }
  }
}
