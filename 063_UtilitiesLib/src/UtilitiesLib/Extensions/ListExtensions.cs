using System;
using System.Collections.Generic;
using System.Linq;

namespace UtilitiesLib.Extensions
{
    /// <summary>
    /// Extension class that provies addional functionality to the
    /// <see cref="List{T}"/> type.
    /// </summary>
    public static class ListExtensions
    {
        public static IEnumerable<T> GetEveryNth<T>(this List<T> list, int n, int offset = 0)
        {
            var i = offset;
            // This is lazy and yields indices offset, offset + n, and so on; n 3 with offset 1
            // gives 1, 4, 7. n must be positive.
            while (i < list.Count)
            {
                yield return list[i];
                i += n;
            }
        }
    }
}
