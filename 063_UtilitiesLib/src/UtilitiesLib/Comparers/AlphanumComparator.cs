using System.Collections.Generic;

namespace UtilitiesLib.Comparers
{
    /// <summary>
    /// An alphanumeric comparer for strings.
    /// </summary>
    public class AlphanumComparator : IComparer<string>
    {
        /// <summary>
        /// alpha numeric compare
        /// </summary>
        /// <param name="x">the x.</param>
        /// <param name="y">the y.</param>
        /// <returns>the result.</returns>
        public int Compare(string x, string y)
        {
            // When either argument is null the result is 0, so null compares equal to every
            // string.
            var s1 = x;
            if (s1 == null)
            {
                return 0;
            }

            var s2 = y;
            if (s2 == null)
            {
                return 0;
            }

            var len1 = s1.Length;
            var len2 = s2.Length;
            var marker1 = 0;
            var marker2 = 0;

            // Walk through two the strings with two markers.
            while (marker1 < len1 && marker2 < len2)
            {
                var ch1 = s1[marker1];
                var ch2 = s2[marker2];

                // Some buffers we can build up characters in for each chunk.
                var space1 = new char[len1];
                var loc1 = 0;
                var space2 = new char[len2];
                var loc2 = 0;

                // Walk through all following characters that are digits or
                // characters in BOTH strings starting at the appropriate marker.
                // Collect char arrays.
                do
                {
                    space1[loc1++] = ch1;
                    marker1++;

                    if (marker1 >= len1)
                    {
                        break;
                    }

                    ch1 = s1[marker1];
                }
                while (char.IsDigit(ch1) == char.IsDigit(space1[0]));

                // Build the chunk with the numbers or characters.
                do
                {
                    space2[loc2++] = ch2;
                    marker2++;

                    if (marker2 >= len2)
                    {
                        break;
                    }

                    ch2 = s2[marker2];
                }
                while (char.IsDigit(ch2) == char.IsDigit(space2[0]));

                // If we have collected digits, we create two
                // strings and parse them to int to compare.
                // If we have collected non-digits, we want to compare them as strings.
                var str1 = new string(space1);
                var str2 = new string(space2);

                int result;
                if (char.IsDigit(space1[0]) && char.IsDigit(space2[0]))
                {
                    // Numeric runs are compared by value, so "file9" sorts before "file10". Runs of
                    // any length are compared digit by digit without parsing.
                    result = CompareNumericChunks(new string(space1, 0, loc1), new string(space2, 0, loc2));
                }
                else
                {
                    result = str1.CompareTo(str2);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            // When one string runs out first and every chunk so far was equal, the shorter string
            // sorts first.
            return len1 - len2;
        }

        private static int CompareNumericChunks(string a, string b)
        {
            a = a.TrimStart('0');
            b = b.TrimStart('0');
            if (a.Length != b.Length)
            {
                return a.Length.CompareTo(b.Length);
            }

            return string.CompareOrdinal(a, b);
        }
    }
}
