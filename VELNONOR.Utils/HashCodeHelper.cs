using System.Collections.Generic;

namespace VELNONOR.Utils
{
    /// <summary>
    /// Builds one hash code out of several values, for GetHashCode overrides.
    /// </summary>
    public static class HashCodeHelper
    {
        /// <summary>
        /// Combines the hash codes of the values in order; a null value counts as 0.
        /// </summary>
        public static int CombineHashCodes(IEnumerable<object> values)
        {
            unchecked
            {
                var hash = 17;
                foreach (var value in values)
                {
                    hash = (hash * 23) + (value?.GetHashCode() ?? 0);
                }

                return hash;
            }
        }
    }
}
