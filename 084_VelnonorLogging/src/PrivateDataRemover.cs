namespace Velnonor.Logging
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Supports in the removal of any personal identifiable data
    /// </summary>
    public static class PrivateDataRemover
    {
        /// <summary>
        /// Removes any personal identifiable data from the supplied text
        /// </summary>
        /// <param name="text">A string to be purged of any personal identifiable data</param>
        /// <returns>The string with any detected private data replaced with the characters '&lt;user&gt;'</returns>
        public static string RemovePrivacyData(string text)
        {
            // The user name is read on every call, so a change of identity within the process is
            // picked up.
            var environmentUsername = Environment.UserName;
            // Regex.Escape makes a name such as "a.b" match only literally, and IgnoreCase also
            // masks "A.B". Each match becomes "<user>".
            return Regex.Replace(text, Regex.Escape(environmentUsername), "<user>", RegexOptions.IgnoreCase);
        }
    }
}
