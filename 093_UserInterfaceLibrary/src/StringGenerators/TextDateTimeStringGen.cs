/*
 * Builds strings made of the pre-text, a space, an invariant-culture timestamp and then the
 * post-text, and can later find that timestamp in such a string and reformat it. The static format
 * and the regex must describe the same shape. ChangeDateTimeFormat finds a candidate with the
 * regex and then requires it to parse exactly with the format.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace UserInterfaceLibrary.StringGenerators
{
    public class TextDateTimeStringGen
    {
        private static string s_DateTimeFormat = "dd-MMM-yyyy HH-mm-ss";
        /// <summary>
        /// Three arbitrary characters stand in for the month abbreviation; TryParseExact below
        /// rejects anything that is not a real month.
        /// </summary>
        private static string s_DateTimeRegex = @"\d{2}-...-\d{4} \d{2}-\d{2}-\d{2}";

        public static string DateTimeFormat { get { return s_DateTimeFormat; } }

        private string m_PreText = "Scan";
        private string m_PostText = "";

        public TextDateTimeStringGen(string preText, string postText)
        {
            if (preText==null) throw new ArgumentNullException("preText");
            if (postText==null) throw new ArgumentNullException("postText");
            m_PreText = preText;
            m_PostText = postText;
        }

        public string GetComposedString()
        {
            return GetComposedString(System.DateTime.Now);
        }

        public string GetComposedString(DateTime time)
        {
            return m_PreText + " " + time.ToString(s_DateTimeFormat, CultureInfo.InvariantCulture) + m_PostText;
        }

        public static string ChangeDateTimeFormat(string composedString, string newFormat)
        {
            string result = composedString;

            // Any exception, such as one from a null input or an invalid new format, is swallowed
            // and the input is returned unchanged.
            try
            {
                Regex regex = new Regex(s_DateTimeRegex);
                Match match = regex.Match(composedString);

                if (match.Success)
                {
                    DateTime date;

                    // Only the first match is replaced, and the new text is formatted with the
                    // current culture rather than the invariant one used when composing.
                    if (DateTime.TryParseExact(match.Value, s_DateTimeFormat, CultureInfo.InvariantCulture,
                                               DateTimeStyles.None, out date))
                        result = composedString.Substring(0, match.Index) + date.ToString(newFormat) +
                                 composedString.Substring(match.Index + match.Length);
                }
            }
            catch
            {
            }

            return result;
        }
    }
}
